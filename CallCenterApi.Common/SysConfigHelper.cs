using System;
using System.Web;
using CallCenter.Utility;
using System.Data;
using System.IO;
using System.Xml;

namespace CallCenterApi.Common
{
    /// <summary>
    /// 系统配置操作辅助类
    /// </summary>
    public class SysConfigHelper
    {
        private static string GetFilePath(string fileName)
        {
            // Needs HttpContext.Current, so this works only while a web request is being handled;
            // anywhere else it throws.
            return HttpContext.Current.Server.MapPath(fileName);
        }
        //用户微信配置数据类
        public class DemoKeys
        {
            public string ID;
            public string Domain;
            public string Name;
            public string Keys;

            public DemoKeys(string Key)
            {
                string xmlFile = GetFilePath("~/Content/Config/DemoKeys.config");
                XmlHelper xmlHelper = new XmlHelper();
                StringReader sr = new StringReader(xmlHelper.InnerXml(xmlFile));
                XmlTextReader xrt = new XmlTextReader(sr);
                // Clearing the resolver keeps the reader from fetching external DTDs or entities
                // named in the file.
                xrt.XmlResolver = null;
                DataSet ds = new DataSet();
                ds.ReadXml(xrt);
                // Only the first table is read. With no table, or no matching row, every field
                // stays null.
                System.Data.DataTable DT = ds.Tables.Count > 0 ? ds.Tables[0] : null;
                //读取配置信息
                if (DT != null)
                {
                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        // Matches case-insensitively on either ID or Domain, and the first
                        // matching row wins. A null Key throws.
                        if (Key.ToLower() == DT.Rows[i]["ID"].ToString().ToLower() || Key.ToLower() == DT.Rows[i]["Domain"].ToString().ToLower())
                        {
                            ID = DT.Rows[i]["ID"].ToString();
                            Domain = DT.Rows[i]["Domain"].ToString();
                            Name = DT.Rows[i]["Name"].ToString();
                            Keys = DT.Rows[i]["Keys"].ToString();
                            break;
                        }
                    }
                }
            }
        }
        //系统配置参数类
        public class SysConfigPara
        {
            public int ApiTimeOut;
            public string InterfaceUsername;
            public string InterfacePassword;
            public string LoginSecretKey;
            public string BoardcastUrl;

            public SysConfigPara()
            {
                string xmlFile = GetFilePath("~/Content/Config/ConfigPara.config");
                XmlHelper xmlHelper = new XmlHelper();
                xmlHelper.LoadXml(xmlFile);
                // A null value becomes 0, and non-numeric text throws FormatException.
                ApiTimeOut = Convert.ToInt32(xmlHelper.GetValue("ApiTimeOut"));
                InterfaceUsername = xmlHelper.GetValue("InterfaceUsername");
                InterfacePassword = xmlHelper.GetValue("InterfacePassword");
                LoginSecretKey = xmlHelper.GetValue("LoginSecretKey");
                BoardcastUrl = xmlHelper.GetValue("BoardcastUrl");
            }
        }
    }
}
