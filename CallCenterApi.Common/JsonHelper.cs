using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Runtime.Serialization.Json;
using System.IO;

namespace CallCenterApi.Common
{
    public class JsonHelper
    {
            //特殊字符处理
            public static string SerializeString(string aString)
            {
                StringBuilder s = new StringBuilder();
                char[] arrays = aString.ToCharArray();
                for (int i = 0; i < arrays.Length; i++)
                {
                    char c = arrays[i];
                    if (c == '\'')
                        s.Append(@"\u0027");
                    else if (c == '"')
                        s.Append("\\\"");
                    else if (c == '\\')
                        s.Append(@"\\");
                    else if (c == '\b')
                        s.Append(@"\b");
                    else if (c == '\f')
                        s.Append(@"\f");
                    else if (c == '\n')
                        s.Append(@"\n");
                    else if (c == '\r')
                        s.Append(@"\r");
                    else if (c == '\t')
                        s.Append(@"\t");
                    else	//直接复制字符
                        s.Append(c);
                }
                return s.ToString();
            }
            //为特殊字符串添加双引号
            public static string SerializeQuoteString(string aString)
            {
                return "\"" + SerializeString(aString) + "\"";
            }
            //DataTable转换为Json格式
            //dt_dispose: .Net 4.0 后DataTable似乎会自回收,表现为DataTable指向报错。
            //如果dt被释放则设置 dt_dispose=false。
            //IsToLower是是否将字段名转化为小写
            public static StringBuilder DataTableToJson(DataTable dt)
            {
                return DataTableToJson(dt, true, true);
            }

            public static StringBuilder DataTableToJson(DataTable dt, bool dt_dispose, bool IsToLower = true)
            {
                StringBuilder tableString = new StringBuilder();
                tableString.Append("[");
                string[] columnNames = new string[dt.Columns.Count];
                int i = 0;
                //拼字段
                string format_str = "{{";//拼字段列表, JSON字段
                string typeName = "";
                foreach (System.Data.DataColumn dc in dt.Columns)//字段
                {
                    if (IsToLower) columnNames[i] = dc.Caption.ToLower().Trim();
                    else columnNames[i] = dc.Caption.Trim();
                    if (IsToLower) format_str += "\"" + dc.Caption.ToLower().Trim() + "\":";
                    else format_str += "\"" + dc.Caption.Trim() + "\":";

                    typeName = dc.DataType.ToString().Trim().ToLower();
                    if (typeName.IndexOf("int") > 0 || typeName.IndexOf("deci") > 0 || typeName.IndexOf("floa") > 0 || typeName.IndexOf("doub") > 0 || typeName.IndexOf("bool") > 0)
                        format_str += "{" + i + "}";
                    else
                        format_str += "\"{" + i + "}\"";
                    format_str += ",";
                    i++;
                }
                if (format_str.EndsWith(",")) format_str = format_str.Substring(0, format_str.Length - 1);
                format_str += "}},";
                //处理每一行  
                i = 0;
                object[] objs = new object[columnNames.Length];
                foreach (System.Data.DataRow dr in dt.Rows)//数据行
                {
                    foreach (string columnName in columnNames)
                    {
                        objs[i] = SerializeString(dr[columnNames[i]].ToString().Trim());
                        switch (objs[i].ToString())
                        {
                            case "True":
                                if (dt.Columns[columnName].DataType.ToString().Trim().ToLower().IndexOf("string") == -1)
                                    objs[i] = "true";
                                break;
                            case "False":
                                if (dt.Columns[columnName].DataType.ToString().Trim().ToLower().IndexOf("string") == -1)
                                    objs[i] = "false";
                                break;
                            case "":
                                if (dt.Columns[columnName].DataType.ToString().Trim().ToLower().IndexOf("string") == -1)
                                {
                                    objs[i] = "null";
                                }
                                break;
                        }
                        i++;
                    }
                    i = 0;
                    tableString.Append(string.Format(format_str, objs));
                }
                if (tableString.ToString().EndsWith(",")) tableString.Remove(tableString.Length - 1, 1);
                if (dt_dispose)
                    dt.Dispose();
                return tableString.Append("]");
            }
            //DataSet转换为Json格式
            //一次查询，多个表格处理
            public static StringBuilder DataSetToJson(DataSet ds, bool dispose = true)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("[");
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    if (i > 0)
                        sb.Append(",");
                    sb.Append(DataTableToJson(ds.Tables[i], false));
                }
                sb.Append("]");
                if (dispose)
                    ds.Dispose();
                return sb;
            }

            /// <summary>
            /// 字符串转换为Json数据
            /// </summary>
            /// <param name="Souce"></param>
            /// <returns></returns>
            public static StringBuilder StringToJson(string Souce)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("[{");
                string[] strs = Souce.Split(',');
                for (int i = 0; i < strs.Length; i++)
                {
                    string[] side = strs[i].Split(new char[] { ':' }, 2);
                    sb.Append("\"" + side[0] + "\"");
                    sb.Append(":");
                    sb.Append("\"" + side[1] + "\"");
                    if (i != strs.Length - 1)
                    {
                        sb.Append(",");
                    }
                }
                sb.Append("}]");
                return sb;
            }

            /// <summary>
            /// json拼接
            /// </summary>
            /// <param name="JsonStr"></param>
            /// <returns></returns>
            public static StringBuilder JsonSplice(string[] JsonStr)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("[");
                for (int i = 0; i < JsonStr.Length; i++)
                {
                    if (i > 0)
                        sb.Append(",");
                    JsonStr[i] = JsonStr[i].Replace("[[", "[");
                    JsonStr[i] = JsonStr[i].Replace("]]", "]");
                    sb.Append(JsonStr[i]);
                }
                sb.Append("]");
                return sb;
            }

            /// <summary>
            /// json拼接
            /// </summary>
            /// <param name="JsonStr1"></param>
            /// <param name="JsonStr2"></param>
            /// <returns></returns>
            public static StringBuilder JsonSplice(string JsonStr1, string JsonStr2)
            {
                string[] JsonStr = new string[] { JsonStr1, JsonStr2 };
                return JsonSplice(JsonStr);
            }


            
            /// <summary>
            /// 泛型转json
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="modellist"></param>
            /// <returns></returns>
             public string ListTOJson<T>(T modellist)
            {

                DataContractJsonSerializer serializer = new DataContractJsonSerializer(modellist.GetType());

                using (MemoryStream ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, modellist);
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
    }
}
