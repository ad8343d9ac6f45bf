/*
 * Wraps the current HTTP request for cookies, IP lookup and login checks, and adds e-mail,
 * hashing, logging, XML loading and time conversion helpers. Cookie writers run values through
 * escape and GetCookie reverses them with unescape, so values must be read back through GetCookie.
 * IsLogin and CheckLogin build a signed URL with UrlHelper.BuildUrl, fetch it through xmlToTable,
 * and treat a first cell of "1" as logged in. Most members read HttpContext.Current, so they work
 * only inside a web request.
 */
using System;
using System.IO;
using System.Data;
using System.Net.Mail;
using Microsoft.JScript;
using System.Xml;
using System.Web.Caching;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using CallCenter.Utility;
using System.Web;
using System.Text;

namespace CallCenterWeb.Common
{
    /// <summary>
    /// Summary description for CommonHelper.
    /// </summary>
    /// 
    public class CommonHelper
    {
        /// <summary>
        /// Reuses the request's cookie object when present, so subkeys it already carries stay in
        /// the response; no expiry is set, which makes it a session cookie.
        /// </summary>
        public static void WriteCookie(string strName, string strValue)
        {
            HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies[strName];
            if (cookie == null)
            {
                cookie = new HttpCookie(strName);
            }
            cookie.Value = escape(strValue);
            System.Web.HttpContext.Current.Response.AppendCookie(cookie);
        }

        /// <summary>
        /// Same as WriteCookie but scoped to the parent domain; expires is a day count, 0 leaves a
        /// session cookie and a negative count makes the browser drop it.
        /// </summary>
        public static void WriteDomainCookie(string strName, string strValue, int expires = 0)
        {
            HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies[strName];
            if (cookie == null)
            {
                cookie = new HttpCookie(strName);
            }
            cookie.Value = escape(strValue);
            // The domain is the last two host labels, e.g. host "a.b.c" gives "b.c"; a
            // single-label host keeps the default host-only scope.
            var host = System.Web.HttpContext.Current.Request.Url.Host.Split('.');
            if (host.Length > 1)
                cookie.Domain = host[host.Length - 2] + "." + host[host.Length - 1];
            if (expires != 0)
                cookie.Expires = DateTime.Now.AddDays(expires);
            System.Web.HttpContext.Current.Response.AppendCookie(cookie);
        }

        /// <summary>
        /// Writes one subkey of a multi-value cookie, keeping the other subkeys of the request's
        /// cookie.
        /// </summary>
        public static void WriteCookie(string strName, string key, string strValue)
        {
            HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies[strName];
            if (cookie == null)
            {
                cookie = new HttpCookie(strName);
            }

            cookie[key] = escape(strValue);
            System.Web.HttpContext.Current.Response.AppendCookie(cookie);

        }

        /// <summary>
        /// Expiry is measured in days from the server's local time; fractions are allowed, e.g. 0.5
        /// gives twelve hours.
        /// </summary>
        public static void WriteCookie(string strName, string strValue, double expires)
        {
            HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies[strName];
            if (cookie == null)
            {
                cookie = new HttpCookie(strName);
            }
            cookie.Value = escape(strValue);
            cookie.Expires = DateTime.Now.AddDays(expires);
            System.Web.HttpContext.Current.Response.AppendCookie(cookie);
        }

        /// <summary>
        /// Returns "" rather than null when the cookie is missing, so callers can test Length
        /// directly.
        /// </summary>
        public static string GetCookie(string strName)
        {
            if (System.Web.HttpContext.Current.Request.Cookies != null && System.Web.HttpContext.Current.Request.Cookies[strName] != null)
                return unescape( System.Web.HttpContext.Current.Request.Cookies[strName].Value);
            return "";
        }

        /// <summary>
        /// Reads one subkey written by the three-argument WriteCookie; a missing cookie or key also
        /// gives "".
        /// </summary>
        public static string GetCookie(string strName, string key)
        {
            if (System.Web.HttpContext.Current.Request.Cookies != null && System.Web.HttpContext.Current.Request.Cookies[strName] != null && System.Web.HttpContext.Current.Request.Cookies[strName][key] != null)
                return unescape(System.Web.HttpContext.Current.Request.Cookies[strName][key]);
            return "";
        }

        /// <summary>
        /// Expires the cookie in both scopes: first the parent-domain copy, then a host-only copy.
        /// </summary>
        public static void RemoveCookie(string strName)
        {
            WriteDomainCookie(strName, "", -1);
            // Removing the request cookie makes the next WriteCookie build a new HttpCookie;
            // otherwise it would reuse the object just given a Domain and re-send that one instead
            // of a host-only copy.
            System.Web.HttpContext.Current.Request.Cookies.Remove(strName);
            WriteCookie(strName, "", -1d);
        }

        #region  escape

        /// <summary>
        /// JScript-style escape from Microsoft.JScript; null becomes "" so cookie values are never
        /// null.
        /// </summary>
        public static string escape(string value)
        {
            if (value == null) return "";
            return GlobalObject.escape(value);
        }

        public static string unescape(string value)
        {
            if (value == null) return "";
            return GlobalObject.unescape(value);
        }

        #endregion

        #region DirtyFilter(敏感词过滤)

        /// <summary>
        /// Masks text with a pattern read from /dirtywords.txt, cached for one day under the key
        /// "dirtywords".
        /// </summary>
        public static string DirtyFilter(string text)
        {
            if (text == null)
                return "";
            string dirtywords = "";
            // A missing file caches "" too, so filtering stays off until the cache entry expires,
            // not until the file appears.
            if (System.Web.HttpContext.Current.Cache["dirtywords"] == null)
            {
                string strfilepath = System.Web.HttpContext.Current.Server.MapPath("/dirtywords.txt");
                if (File.Exists(strfilepath))
                    dirtywords = File.ReadAllText(strfilepath, System.Text.Encoding.UTF8);
                System.Web.HttpContext.Current.Cache.Add("dirtywords", dirtywords, null, System.DateTime.Now.AddDays(1), TimeSpan.Zero, System.Web.Caching.CacheItemPriority.High, null);
            }
            dirtywords = System.Web.HttpContext.Current.Cache["dirtywords"].ToString();
            // Surrounding line breaks and spaces are trimmed so a trailing newline in the file
            // does not become part of the pattern.
            dirtywords = dirtywords.Trim(new char[] { '\r', '\n', ' ' });
            if (dirtywords != "")
            {

                // The whole file is one regular expression, e.g. content "foo|bar" turns "Foo bar"
                // into "* *"; each match becomes a single asterisk whatever its length.
                text = Regex.Replace(text, dirtywords, "*", RegexOptions.IgnoreCase);
            }
            return text;
        }

        #endregion

        #region IsValidEmail

        public static bool IsValidEmail(string strEmail)
        {
            return Regex.IsMatch(strEmail, @"^[\w\.]+([-]\w+)*@[A-Za-z0-9-_]+[\.][A-Za-z0-9-_]");
        }


        #endregion

        #region SendEmail

        /// <summary>
        /// Sends one HTML, UTF-8 message with the given SMTP login and returns false instead of
        /// throwing when sending fails.
        /// </summary>
        public static bool SendEmail(string strTo, string strSubject, string strBody, string strFrom, string strDisplayName, string strUserName, string strPwd, string strServer)
        {
            MailMessage mail = new MailMessage();

            mail.From = new MailAddress(strFrom, strDisplayName, System.Text.Encoding.UTF8);
            // The recipient's display name is the text before "@"; an address without "@" makes
            // Substring throw here, before the try, so that case raises instead of returning
            // false.
            mail.To.Add(new MailAddress(strTo, strTo.Substring(0, strTo.IndexOf("@")), System.Text.Encoding.UTF8));
            mail.Subject = strSubject;
            mail.Body = strBody;
            mail.IsBodyHtml = true;//是否支持HTML
            mail.BodyEncoding = System.Text.Encoding.UTF8;

            SmtpClient client = new SmtpClient();
            client.Credentials = new System.Net.NetworkCredential(strUserName, strPwd);

            client.Host = strServer;
            // Message and client are disposed in finally whether Send succeeds or fails.
            try
            {
                client.Send(mail);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                mail.Dispose();
                client.Dispose();
            }

        }

        #endregion

        #region 信息加密
        /// <summary>
        /// 信息加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MD5(String str)
        {
            // Hashes the UTF-8 bytes and writes lowercase hex, 32 characters for the 16-byte
            // digest.
            byte[] hashBytes = System.Text.Encoding.UTF8.GetBytes(str);
            hashBytes = new MD5CryptoServiceProvider().ComputeHash(hashBytes);

            string hashPassWord = "";
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // PadLeft keeps two digits per byte, e.g. byte 10 gives "a" then "0a"; without it
                // the string length would vary.
                hashPassWord += hashBytes[i].ToString("x").PadLeft(2, '0');
            }
            return hashPassWord;
        }
        #endregion

        #region InsertLog 插入日志
        /// <summary>
        /// 插入日志
        /// </summary>
        /// <param name="Content">URL</param>
        private static object lockobj = new object();
        public static void InsertLog(string Content)
        {
            // The lock serializes appends from concurrent requests in this process so entries do
            // not interleave.
            lock (lockobj)
            {
                // One file per day under /ApiLog, named by yyyyMMdd of the server's local date;
                // each entry ends with a blank line.
                string path = HttpContext.Current.Server.MapPath("/ApiLog/" + string.Format("{0:yyyyMMdd}", DateTime.Now) + ".txt");
                DirFileHelper.CreateDirectory(HttpContext.Current.Server.MapPath("/ApiLog/"));
                DirFileHelper.CreateFile(path);
                DirFileHelper.AppendText(path, "日期：" + DateTime.Now.ToString() + "；URL：" + Content + "；\r\n\r\n");
            }
        }
        #endregion

        #region xml转table方法

        /// <summary>
        /// Fetches xmlUrl and loads the XML into a DataSet with table layout inferred by ReadXml;
        /// an empty response gives null.
        /// </summary>
        public static DataSet xmlToTable(String xmlUrl)
        {
            string str = HttpWebHelper.GetHtmlByHttpWebRequest(xmlUrl);

            // A fetch error comes back from HttpWebHelper as non-empty "Error:" text, not as an
            // empty string, so it reaches ReadXml.
            if (!string.IsNullOrEmpty(str))
            {
                StringReader stream = null;
                XmlTextReader reader = null;
                try
                {
                    DataSet ds = new DataSet();
                    stream = new StringReader(str);
                    reader = new XmlTextReader(stream);
                    // With no resolver, DTDs and external entities referenced by the fetched
                    // document are not loaded.
                    reader.XmlResolver = null;
                    ds.ReadXml(reader);
                    return ds;
                }
                catch (Exception ex)
                {
                    throw (ex);
                }
                finally
                {
                    if (reader != null) reader.Close();
                }

            }
            return null;


        }

        /// <summary>
        /// Same loading as xmlToTable, but from XML text already in hand; a null argument throws
        /// from the StringReader constructor.
        /// </summary>
        public static DataSet xmlstringToTable(String xmlData)
        {
            {
                StringReader stream = null;
                XmlTextReader reader = null;
                try
                {
                    DataSet ds = new DataSet();
                    stream = new StringReader(xmlData);
                    reader = new XmlTextReader(stream);
                    reader.XmlResolver = null;
                    ds.ReadXml(reader);
                    return ds;
                }
                catch (Exception ex)
                {
                    throw (ex);
                }
                finally
                {
                    if (reader != null) reader.Close();
                }

            }



        }

        #endregion


        /// <summary>
        /// 得到用户真实IP
        /// </summary>
        /// <returns>用户真实IP</returns>
        public static string GetSourceIP(HttpRequest Request)
        {
            // X-Forwarded-For wins over the socket address when the proxy header is present and
            // non-empty.
            string ip = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = Request.ServerVariables["REMOTE_ADDR"];
            }
            if (ip != null)
                ip = ip.Split(';')[0].Split(',')[0].Trim();

            return ip;
        }



        public static string GetSourceIP()
        {
            return GetSourceIP(System.Web.HttpContext.Current.Request);
        }



        /// <summary>
        /// 返回Unix时间戳.
        /// </summary>
        public static double getUnixTimestamp()
        {
            DateTime dt1 = DateTime.UtcNow;
            DateTime dt2 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Whole seconds since the Unix epoch in UTC, rounded down, returned as a double.
            double timestamp = Math.Floor((dt1 - dt2).TotalSeconds);
            return timestamp;
        }

        /// <summary>
        /// 检测是否登陆，未登陆时输出Notlogin并结束响应
        /// </summary>
        public static void IsLogin()
        {
             string uid = GetCookie("uid");    //用户唯一标识
             string passtoken = GetCookie("passtoken");  //用户唯一密钥
            string paramsKeys = "datatype=xml&Uid=" + EncodeLoginParam(uid) + "&Token=" + EncodeLoginParam(passtoken);

            string urlKeys = UrlHelper.BuildUrl("UCenter/CheckUserLogin", paramsKeys);

            DataSet dsKeys = xmlToTable(urlKeys);
            // Response.End stops the request, so the row lookup below runs only when a table came
            // back.
            if (dsKeys == null || !(dsKeys.Tables.Count > 0))
            {
                System.Web.HttpContext.Current.Response.Write("Notlogin");
                System.Web.HttpContext.Current.Response.End();
            }

            // The login service answers with a table whose first cell is "1" for a logged-in user.
            if (dsKeys.Tables[0].Rows[0][0].ToString() != "1") //没有登陆
            {
                System.Web.HttpContext.Current.Response.Write("Notlogin");
                System.Web.HttpContext.Current.Response.End();
            }


        }

        /// <summary>
        /// 检测是否登陆，已经登陆返回True，未登陆返回False
        /// </summary>
        public static bool CheckLogin(string uid, string passtoken)
        {
            // Only empty strings fall back to the cookies; a null uid or passtoken is sent as-is
            // and EncodeLoginParam turns it into "".
            if(uid=="")
                uid = GetCookie("uid");    //用户唯一标识
            if(passtoken=="")
                passtoken = GetCookie("passtoken");  //用户唯一密钥
            string paramsKeys = "datatype=xml&Uid=" + EncodeLoginParam(uid) + "&Token=" + EncodeLoginParam(passtoken);

            bool islogin = false;

            string urlKeys = UrlHelper.BuildUrl("UCenter/CheckUserLogin", paramsKeys);

            // Any missing result counts as not logged in, so this method returns false where
            // IsLogin would end the response.
            DataSet dsKeys = CommonHelper.xmlToTable(urlKeys);
            if (dsKeys != null && dsKeys.Tables.Count > 0)
            {
                if (dsKeys.Tables[0].Rows[0][0].ToString() == "1")
                {
                    islogin = true;
                }
            }
            return islogin;
        }

        /// <summary>
        /// 编码登录校验参数值；UrlHelper.BuildUrl 会对整个参数串解码一次，因此这里编码两次
        /// </summary>
        private static string EncodeLoginParam(string value)
        {
            // Example: "a&b" becomes "a%2526b" here; BuildUrl's unescape turns it into "a%26b",
            // which still reads as one value.
            return Uri.EscapeDataString(Uri.EscapeDataString(value ?? ""));
        }



        /// <summary>
        /// 发送邮件
        /// </summary>
        public static void SendEmail(string email, string content, string nickname, string addressor, string password, string host)
        {
            // Sends a fixed-subject HTML message and copies the sender, with delivery notification
            // requested on success; failures propagate to the caller.
            MailMessage mail = new MailMessage();
            mail.Subject = "亲爱的用户，请确认您在HaoMM的邮箱绑定，方便以后取回密码";
            mail.From = new MailAddress(addressor, nickname, Encoding.UTF8);
            mail.To.Add(email);
            mail.CC.Add(new MailAddress(addressor, nickname));
            mail.Body = content;            //邮件内容设置
            mail.BodyEncoding = Encoding.UTF8;
            mail.IsBodyHtml = true; //IsBodyHtml支持html格式
            mail.Priority = MailPriority.Normal;
            mail.DeliveryNotificationOptions = DeliveryNotificationOptions.OnSuccess;
            SmtpClient client = new System.Net.Mail.SmtpClient();

            client.Host = host;
            client.UseDefaultCredentials = false;
            client.Credentials = new System.Net.NetworkCredential(addressor, password);
            client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;

            try
            {
                client.Send(mail);
            }
            finally
            {
                mail.Dispose();
                client.Dispose();
            }
        }
        /// <summary>时间戳转为C#格式时间
        /// </summary>
        /// <param name="Str">long时间格式</param>
        /// <returns></returns>
        public static DateTime GetStringTime(string Str)
        {
            // The Unix epoch converted to server local time, so results are local times.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Appending seven zeros turns seconds into 100-nanosecond ticks, e.g. "60" becomes
            // 600000000 ticks, i.e. 60 seconds; non-numeric input throws from long.Parse.
            long lTime = long.Parse(Str + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }
        /// <summary>时间转换为时间戳
        /// </summary>
        /// <param name="DT">C#时间格式</param>
        /// <returns></returns>
        public static string GetTimeString(DateTime DT)
        {
            DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // The ToString/Parse round trip drops sub-second precision before ticks are taken
            // relative to the local epoch.
            string date = DateTime.Parse(DT.ToString()).Subtract(dt).Ticks.ToString();
            // Dropping the last seven digits turns ticks into whole seconds, e.g. "905000000"
            // gives "90"; the difference must be at least one second, or Substring gets a negative
            // length.
            date = date.Substring(0, date.Length - 7);
            return date;
        }
    }
}
