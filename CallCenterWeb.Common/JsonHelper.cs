/*
 * Builds JSON-like text by hand from strings, string lists, DataTables and DataSets, and parses a
 * simple single-table JSON shape back into a DataTable. SerializeString escaping is shared by the
 * DataTable writer. DataTableToJson emits single-quoted keys and string values, so it is meant for
 * consumers that accept that form, such as JavaScript evaluation. The ToJson overloads wrap values
 * in a {"Value":[...]} object and HTML-encode them; JsonToDataTable splits on plain commas and
 * colons rather than using a real parser.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;

namespace CallCenterWeb.Common
{
    /// <summary>
    /// Summary description for JsonHelper.
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// 转json特殊处理
        /// </summary>
        /// <param name="aString">要特殊处理的字符串</param>
        /// <returns></returns>
        public static string SerializeString(string aString)
        {
            StringBuilder json = new StringBuilder();
            char[] charArray = aString.ToCharArray();
            for (int i = 0; i < charArray.Length; i++)
            {
                char c = charArray[i];
                if (c == '\'')
                {
                    json.Append("\\u0027");
                }
                else if (c == '"')
                {
                    json.Append("\\\"");
                }
                else if (c == '\\')
                {
                    json.Append("\\\\");
                }
                else if (c == '\b')
                {
                    json.Append("\\b");
                }
                else if (c == '\f')
                {
                    json.Append("\\f");
                }
                else if (c == '\n')
                {
                    json.Append("\\n");
                }
                else if (c == '\r')
                {
                    json.Append("\\r");
                }
                else if (c == '\t')
                {
                    json.Append("\\t");
                }
                else
                {
                    // All other characters, including other control characters and non-ASCII text,
                    // are copied as they are.
                    json.Append(c);
                }
            }
            return json.ToString();
        }

        /// <summary>
        /// 转json特殊处理,并加上前后的引号
        /// </summary>
        /// <param name="aString">要特殊处理的字符串</param>
        /// <returns></returns>
        public static string SerializeQuoteString(string aString)
        {
            return "\"" + SerializeString(aString) + "\"";
        }

        /// <summary>
        /// 把DataTable转换成Json对象
        /// 加上规整json格式[]:适用于js
        /// 不加[]：适用于.net中的json数据绑定
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <returns></returns>
        public static StringBuilder DataTableToJson(DataTable dt)
        {
            // Disposes dt after conversion; use the two-argument overload to keep it.
            return DataTableToJson(dt, true);
        }
        /// <summary>
        /// 把DataTable转换成Json对象
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <param name="dt_dispose">转换后是否释放掉dt</param>
        /// <returns></returns>
        public static StringBuilder DataTableToJson(DataTable dt, bool dt_dispose)
        {

            StringBuilder sbJson = new StringBuilder();
            string[] columnNames = new string[dt.Columns.Count];

            sbJson.Append("[");

            int i = 0;
            // A composite format string is built once per table; literal braces are doubled, e.g.
            // Id Int32 and Name String give "{{'id':{0},'name':'{1}'}},".
            string format = "{{";
            string typeName = "";
            foreach (DataColumn dc in dt.Columns)
            {
                // Keys are the lower-cased, trimmed captions, which are also used to look up each
                // row's values below.
                columnNames[i] = dc.Caption.ToLower().Trim();
                format += "'" + dc.Caption.ToLower().Trim() + "':";
                typeName = dc.DataType.ToString().Trim().ToLower();
                // Matching uses IndexOf > 0 on the full type name such as "system.int32", so
                // numeric and boolean types are written unquoted; others, e.g. "system.single",
                // stay quoted.
                if (typeName.IndexOf("int") > 0 || typeName.IndexOf("deci") > 0 || typeName.IndexOf("floa") > 0 || typeName.IndexOf("doub") > 0 || typeName.IndexOf("bool") > 0)
                {
                    format += "{" + i + "}";
                }
                else
                {
                    format += "'{" + i + "}'";
                }
                format += ",";
                i++;
            }
            // Drops the comma after the last column so the object has no trailing separator.
            if (format.EndsWith(",")) format = format.Substring(0, format.Length - 1);
            format += "}},";
            i = 0;
            object[] values = new object[columnNames.Length];
            foreach (DataRow dr in dt.Rows)
            {
                foreach (string columnName in columnNames)
                {
                    // Each value is trimmed and escaped before being placed into the format; i
                    // indexes columns and is reset after each row.
                    values[i] = SerializeString(dr[columnNames[i]].ToString().Trim());

                    // Non-string columns map "True"/"False" to JSON true/false and an empty value
                    // such as DBNull to null; string columns keep the text.
                    switch (values[i].ToString())
                    {
                        case "True":
                            if (dt.Columns[columnName].DataType.ToString().Trim().ToLower().IndexOf("string") == -1)
                                values[i] = "true";
                            break;
                        case "False":
                            if (dt.Columns[columnName].DataType.ToString().Trim().ToLower().IndexOf("string") == -1)
                                values[i] = "false";
                            break;
                        case "":
                            if (dt.Columns[columnName].DataType.ToString().Trim().ToLower().IndexOf("string") == -1)
                            {
                                values[i] = "null";
                            }

                            break;
                    }
                    i++;
                }
                i = 0;
                sbJson.Append(string.Format(format, values));
            }
            // Removes the comma after the last row object; an empty table gives "[]".
            if (sbJson.ToString().EndsWith(",")) sbJson.Remove(sbJson.Length - 1, 1);
            if (dt_dispose) dt.Dispose();
            return sbJson.Append("]");
        }

        /// <summary>
        /// 把DataSet转换成Json对象
        /// 不用重新定义对象
        /// </summary>
        /// <param name="ds">DataSet</param>
        /// <param name="dispose">转换后是否释放掉dt</param>
        /// <returns></returns>
        public static StringBuilder DataSetToJson(DataSet ds, bool dispose = true)
        {
            // Produces an array of the per-table arrays, e.g. two tables give "[[...],[...]]".
            StringBuilder json = new StringBuilder();
            json.Append("[");
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                if (i > 0)
                    json.Append(",");

                // Tables are not disposed one by one; the dispose flag below disposes the whole
                // DataSet instead.
                json.Append(DataTableToJson(ds.Tables[i], false));

            }
            json.Append("]");

            if (dispose) ds.Dispose();
            return json;
        }


        /// <summary>
        /// 将json转成stringbuilder格式
        /// 需要传入的参数 Souce:Json
        /// </summary>
        /// <param name="Souce"></param>
        /// <returns></returns>
        public static StringBuilder StringToJson(String Souce)
        {
            // Turns "a:1,b:2" into [{"a":"1","b":"2"}]; keys and values are not escaped.
            StringBuilder json = new StringBuilder();
            json.Append("[{");
            String[] pairs = Souce.Split(',');
            for (int i = 0; i < pairs.Length; i++)
            {
                // Splits on the first colon only, so "t:12:30" keeps "12:30" as the value; a pair
                // without a colon has no second element and throws.
                String[] pair = pairs[i].Split(new char[] { ':' }, 2);                  //将json拆分
                json.Append("\"" + pair[0] + "\"");
                json.Append(":");
                json.Append("\"" + pair[1] + "\"");
                if (i != pairs.Length - 1)
                {
                    json.Append(",");
                }
            }
            json.Append("}]");


            return json;
        }

        /// <summary>
        /// 拼带json,用于ajax返回数组
        /// </summary>
        /// <param name="JsonStr"></param>
        /// <returns></returns>
        public static StringBuilder JsonSplice(string[] JsonStr)
        {
            // Joins fragments into one array; nested brackets are flattened one level, e.g.
            // "[[x]]" becomes "[x]".
            StringBuilder sbJson = new StringBuilder();
            sbJson.Append("[");
            for (int i = 0; i < JsonStr.Length; i++)
            {
                if (i > 0)
                    sbJson.Append(",");
                // These replacements overwrite the caller's array elements.
                JsonStr[i] = JsonStr[i].Replace("[[", "[");
                JsonStr[i] = JsonStr[i].Replace("]]", "]");
                sbJson.Append(JsonStr[i]);
            }
            sbJson.Append("]");
            return sbJson;
        }

        /// <summary>
        /// 拼带json,用于ajax返回数组
        /// </summary>
        /// <param name="JsonStr1"></param>
        /// <param name="JsonStr2"></param>
        /// <returns></returns>
        public static StringBuilder JsonSplice(string JsonStr1, string JsonStr2)
        {
            string[] key = { JsonStr1, JsonStr2 };
            return JsonSplice(key);
        }

        /// <summary>
        /// 字符串转换为Json格式
        /// </summary>
        /// <param name="strJson">字符串</param>
        /// <returns>json</returns>
        public static string ToJson(string strJson)
        {
            // Wraps one string as {"Value":["..."]}.
            StringBuilder sbJson = new StringBuilder();
            sbJson.Append("{\"Value\":[");
            //字符串
            sbJson.Append("\"");
            sbJson.Append(strJson.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("[", "\\u005B").Replace("]", "\\u005D").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
            sbJson.Append("\"");
            sbJson.Append("]}");
            return sbJson.ToString();
        }

        /// <summary>
        /// 字符串数组转换为Json格式
        /// </summary>
        /// <param name="aliJson">字符串数组</param>
        /// <returns>json</returns>
        public static string ToJson(ArrayList aliJson)
        {
            // Same encoding per element as the string overload; a.ToString() of a null element
            // throws.
            StringBuilder sbJson = new StringBuilder();
            sbJson.Append("{\"Value\":[");
            //字符串
            for (int i = 0; i < aliJson.Count; i++)
            {
                sbJson.Append("\"");
                sbJson.Append(aliJson[i].ToString().Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("[", "\\u005B").Replace("]", "\\u005D").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
                sbJson.Append("\",");
            }
            if (aliJson.Count > 0)
            {
                // Removes the comma after the last element; an empty list gives {"Value":[]}.
                sbJson.Remove(sbJson.Length - 1, 1);
            }
            sbJson.Append("]}");
            return sbJson.ToString();
        }

        /// <summary>
        /// 将Json格式字符串解析为DataTable
        /// </summary>
        /// <param name="strJson">Json字符串</param>
        /// <returns>转换后的DataTable</returns>
        public static DataTable JsonToDataTable(string strJson)
        {
            // Takes the text between "{" and ":[" as the table name, e.g. {"T":[{"a":"1"}]} yields
            // "\"T\"" with its quotes kept.
            Regex regex = new Regex("(?<={)[^:]+(?=:\\[)", RegexOptions.IgnoreCase);

            string strName = regex.Match(strJson).Value;
            DataTable tb = null;
            //去除表名
            strJson = strJson.Substring(strJson.IndexOf("[") + 1);
            strJson = strJson.Substring(0, strJson.IndexOf("]"));

            //获取数据
            regex = new Regex("(?<={)[^}]+(?=})");
            // Each {...} group is one row; values holding "}" or "," break the split.
            MatchCollection mc = regex.Matches(strJson);
            for (int i = 0; i < mc.Count; i++)
            {
                string strRow = mc[i].Value;
                string[] strRows = strRow.Split(',');

                //创建表
                if (tb == null)
                {
                    tb = new DataTable();
                    tb.TableName = strName;
                    foreach (string str in strRows)
                    {
                        DataColumn dc = new DataColumn();
                        string[] strCell = str.Split(':');
                        dc.ColumnName = strCell[0].Trim().Replace("\"", "");
                        tb.Columns.Add(dc);
                    }
                    tb.AcceptChanges();
                }

                //增加内容
                DataRow dr = tb.NewRow();
                for (int r = 0; r < strRows.Length; r++)
                {
                    // Only the text after the first colon is kept, e.g. "t":"12:30" gives "12";
                    // full-width commas and colons in the value become ASCII ones.
                    dr[r] = strRows[r].Split(':')[1].Trim().Replace("，", ",").Replace("：", ":").Replace("\"", "");
                }
                tb.Rows.Add(dr);
                tb.AcceptChanges();
            }

            // Returns null when no row objects are found.
            return tb;
        }
    }
}
