using System.IO;
using System.Text;

namespace CallCenter.Utility
{
    /// <summary>
    /// 目录、文件操作辅助类
    /// </summary>
    public class DirFileHelper
    {
        /// <summary>
        /// 创建目录（不存在时）
        /// </summary>
        /// <param name="dir">目录路径</param>
        public static void CreateDirectory(string dir)
        {
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// 创建文件（不存在时）
        /// </summary>
        /// <param name="path">文件路径</param>
        public static void CreateFile(string path)
        {
            if (!File.Exists(path))
                File.Create(path).Dispose();
        }

        /// <summary>
        /// 向文件追加 UTF-8 文本
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="text">内容</param>
        public static void AppendText(string path, string text)
        {
            File.AppendAllText(path, text, Encoding.UTF8);
        }
    }
}
