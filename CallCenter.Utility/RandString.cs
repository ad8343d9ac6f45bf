using System;
using System.Text;

namespace CallCenter.Utility
{
    /// <summary>
    /// 随机字符串辅助类
    /// </summary>
    public class RandString
    {
        private const string MixChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private static Random random = new Random();

        /// <summary>
        /// 生成指定长度的字母数字混合随机字符串
        /// </summary>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public static string GetRandomMixString(int length)
        {
            StringBuilder sb = new StringBuilder();
            lock (random)
            {
                for (int i = 0; i < length; i++)
                    sb.Append(MixChars[random.Next(MixChars.Length)]);
            }
            return sb.ToString();
        }
    }
}
