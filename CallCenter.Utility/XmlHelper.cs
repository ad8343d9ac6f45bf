using System.Xml;

namespace CallCenter.Utility
{
    /// <summary>
    /// XML 配置文件读取辅助类
    /// </summary>
    public class XmlHelper
    {
        private XmlDocument doc = new XmlDocument();

        /// <summary>
        /// 读取文件的 XML 文本
        /// </summary>
        /// <param name="file">文件路径</param>
        /// <returns></returns>
        public string InnerXml(string file)
        {
            LoadXml(file);
            return doc.InnerXml;
        }

        /// <summary>
        /// 加载 XML 文件
        /// </summary>
        /// <param name="file">文件路径</param>
        public void LoadXml(string file)
        {
            doc.XmlResolver = null;
            doc.Load(file);
        }

        /// <summary>
        /// 获取根节点下指定子节点的值
        /// </summary>
        /// <param name="name">节点名</param>
        /// <returns></returns>
        public string GetValue(string name)
        {
            XmlNode node = doc.DocumentElement[name];
            return node == null ? null : node.InnerText;
        }
    }
}
