using System;
using System.Text;
using System.Data;
using System.Xml;
using System.Xml.Serialization;

namespace CallCenterApi.Common
{
    /// <summary>
    /// 生成各种格式的数据
    /// </summary>
    public static class XmlFormatHelper
    {
        /// <summary>
        /// 数据集进行XML格式化
        /// </summary>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public static string DataSetToXml(DataSet Ds)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";
            xml += "<NewDataSet>";
            for (int a = 0; a < Ds.Tables.Count; a++)
            {
                xml += GetTableSetXml("NewTable" + a, Ds.Tables[a]);
            }
            xml += "</NewDataSet>";
            return xml;
        }
        
        /// <summary>
        /// 数据集进行XML格式化
        /// </summary>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public static string DataSetToXmlTable(DataSet Ds)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";
            xml += "<NewDataSet>";
            for (int a = 0; a < Ds.Tables.Count; a++)
            {
                xml += GetTableSetXmlTable("NewTable" + a, Ds.Tables[a]);
            }
            xml += "</NewDataSet>";
            return xml;
        }
        /// <summary>
        /// 表格转换，没有数据生成 <tablerows>0</tablerows>
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string GetTableSetXmlTable(string tableName, DataTable table)
        {
            string xml = string.Empty;
            if (table.Rows.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    xml += "<" + tableName + ">";
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        string columnname = table.Columns[j].ColumnName;
                        xml += "<" + columnname + ">" + table.Rows[i][columnname] + "</" + columnname + ">";
                    }
                    xml += "</" + tableName + ">";
                }
            }
            else
            {
                xml += "<" + tableName + ">";
                xml += "<tablerows>0</tablerows>";
                xml += "</" + tableName + ">";
            }
            return xml;
        }

        /// <summary>
        /// 单个表格转换
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string GetTableSetXml(string tableName, DataTable table)
        {
            string xml = string.Empty;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                xml += "<" + tableName + ">";
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    string columnname = table.Columns[j].ColumnName;
                    xml += "<" + columnname + ">" + table.Rows[i][columnname] + "</" + columnname + ">";
                }
                xml += "</" + tableName + ">";
            }
            return xml;
        }

        /// <summary>
        /// 字符串转换为Xml数据
        /// </summary>
        /// <param name="Souce"></param>
        /// <returns></returns>
        public static string StringToXml(string Souce)
        {
            StringBuilder xml = new StringBuilder();
            xml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            xml.Append("<Root>\r\n");
            string[] strs = Souce.Split(',');
            for (int i = 0; i < strs.Length; i++)
            {
                string[] side = strs[i].Split(':');
                xml.Append("<" + side[0] + ">");
                xml.Append(side[1]);
                xml.Append("</" + side[0] + ">\r\n");
            }
            xml.Append("</Root>");
            return xml.ToString();
        }

        /// <summary>
        /// 泛型转Xml
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string ToXml<T>(T item)
        {
            XmlSerializer x = new XmlSerializer(item.GetType());
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                x.Serialize(writer, item);
                return sb.ToString();
            }
        }

         /// <summary>
        /// API获取用户推荐数据集进行XML格式化（兼容原有接口）
        /// </summary>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public static string ApiGetDataSetToXml(DataSet Ds)
        {
            string xml = string.Empty;
            xml += "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
            xml += "<document>";
            xml += "<site_name><![CDATA[示例秀场]]></site_name>";
            xml += "<site_url><![CDATA[http://www.showsite.example]]></site_url>";
            xml += "<site_logo><![CDATA[http://www.showsite.example/images/logosd.gif]]></site_logo>";
            xml += "<update_time><![CDATA[" + Ds.Tables[0].Rows[0]["update_time"] + "]]></update_time>";
            xml += "<items>";
            if (Ds.Tables.Count > 1)
            {
                DataTable dt = Ds.Tables[1];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    xml += "<item>";
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        string columnname = dt.Columns[j].ColumnName;
                        xml += "<" + columnname + "><![CDATA[" + dt.Rows[i][columnname] + "]]></" + columnname + ">";
                    }
                    xml += "</item>";
                }
            }
            xml += "</items>";
            xml += "</document>";
            return xml;
        }
    }
}
