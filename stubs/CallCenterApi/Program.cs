// Stand-in for the API site's sign-in check, which is not part of this code: it listens at the
// ApiDomain of SysConfig/Services.config until stopped, and answers /UCenter/CheckUserLogin with
// result:1 when CallCenterApi.Common.CommonHelper.IsLogin(Uid, Token) holds for the request's Uid
// and Token (query string or posted form), else result:0. Nothing more. IsLogin reads the sign-in
// secret from the site's settings, so the check runs inside a request on this program's folder.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using CallCenter.Utility;
using CallCenter.Example;
using CallCenterApi.Common;

namespace CallCenterApi
{
    public class Program
    {
        public static void Main()
        {
            XmlHelper xml = new XmlHelper();
            xml.LoadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SysConfig", "Services.config"));
            string prefix = "http://" + xml.GetValue("ApiDomain").ToLower().Replace("http://", "").TrimEnd('/') + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Listening at " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                if (context.Request.Url.AbsolutePath != "/UCenter/CheckUserLogin")
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }
                NameValueCollection query = HttpUtility.ParseQueryString(context.Request.Url.Query);
                SiteRequest.Begin("");
                NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                bool login = CommonHelper.IsLogin(query["Uid"] ?? form["Uid"], query["Token"] ?? form["Token"]);
                byte[] answer = Encoding.UTF8.GetBytes(XmlFormatHelper.StringToXml(login ? "result:1" : "result:0"));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
