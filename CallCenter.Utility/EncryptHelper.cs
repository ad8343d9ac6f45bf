using System;
using System.Security.Cryptography;
using System.Text;

namespace CallCenter.Utility
{
    /// <summary>
    /// 加密解密辅助类
    /// </summary>
    public class EncryptHelper
    {
        /// <summary>
        /// AES 加密（ECB，PKCS7，密钥为 16、24 或 32 个字符），返回 Base64
        /// </summary>
        /// <param name="data">待加密字符串</param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public static string EncryptAES(string data, string key)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            using (ICryptoTransform transform = CreateAES(key).CreateEncryptor())
            {
                return Convert.ToBase64String(transform.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// AES 解密，输入为 Base64
        /// </summary>
        /// <param name="data">待解密字符串</param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public static string DecryptAES(string data, string key)
        {
            byte[] bytes = Convert.FromBase64String(data);
            using (ICryptoTransform transform = CreateAES(key).CreateDecryptor())
            {
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static RijndaelManaged CreateAES(string key)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }
    }
}
