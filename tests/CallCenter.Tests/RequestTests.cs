using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using Xunit;
using CallCenter.Example;
using Api = CallCenterApi.Common;
using Web = CallCenterWeb.Common;

namespace CallCenter.Tests
{
    /// <summary>
    /// The jobs that run inside a request, each on a request made as the site's host would.
    /// </summary>
    [Collection("Request")]
    public class RequestTests
    {
        private static readonly string Root = AppDomain.CurrentDomain.BaseDirectory;

        public static string Token(string uid, string salt)
        {
            return Api.CommonHelper.MD5(uid + salt + "YOUR_LOGIN_SECRET") + salt;
        }

        [Fact]
        public void ApiLoginTokenCheck()
        {
            SiteRequest.Begin("");
            Assert.True(Api.CommonHelper.IsLogin("7", Token("7", "salt01")));
            Assert.False(Api.CommonHelper.IsLogin("8", Token("7", "salt01")));
            Assert.False(Api.CommonHelper.IsLogin("7", Token("7", "salt1")));
            Assert.False(Api.CommonHelper.IsLogin("0", "0"));

            SiteRequest.Begin("uid=7&PassToken=" + Token("7", "salt01"));
            Assert.True(Api.CommonHelper.IsLogin());
            SiteRequest.Begin("uid=7&PassToken=" + Token("7", "salt02").Replace('a', 'b'));
            Assert.False(Api.CommonHelper.IsLogin());

            string config = Path.Combine(Root, "Content", "Config", "ConfigPara.config");
            string settings = File.ReadAllText(config);
            File.WriteAllText(config, settings.Replace("YOUR_LOGIN_SECRET", "site secret"));
            try
            {
                Assert.True(Api.CommonHelper.IsLogin("7", Api.CommonHelper.MD5("7salt01site secret") + "salt01"));
                Assert.False(Api.CommonHelper.IsLogin("7", Token("7", "salt01")));
            }
            finally
            {
                File.WriteAllText(config, settings);
            }
        }

        [Fact]
        public void ClientIpIsTheFirstForwardedAddress()
        {
            HttpContext context = SiteRequest.Begin("", forwardedFor: "203.0.113.7, 198.51.100.2");
            Assert.Equal("203.0.113.7", Api.CommonHelper.getSourceIP());
            Assert.Equal("203.0.113.7", Web.CommonHelper.GetSourceIP());
            Assert.Equal("203.0.113.7", Web.CommonHelper.GetSourceIP(context.Request));

            context = SiteRequest.Begin("");
            string remote = context.Request.ServerVariables["REMOTE_ADDR"];
            Assert.False(string.IsNullOrEmpty(remote));
            Assert.Equal(remote, Api.CommonHelper.getSourceIP());
            Assert.Equal(remote, Web.CommonHelper.GetSourceIP());
        }

        [Fact]
        public void LogsAreAppended()
        {
            SiteRequest.Begin("");
            string day = DateTime.Now.ToString("yyyyMMdd") + ".txt";
            string mark = Guid.NewGuid().ToString("N");
            Api.CommonHelper.InsertLog("api " + mark);
            Api.CommonHelper.InsertCacheLog("cache " + mark);
            Api.CommonHelper.WriteLog("log " + mark);
            string apiLog = File.ReadAllText(Path.Combine(Root, "Apilog", day));
            Assert.Contains("api " + mark, apiLog);
            Assert.Contains("cache " + mark, apiLog);
            Assert.Contains("log " + mark, File.ReadAllText(Path.Combine(Root, "log", day)));

            string webLog = Path.Combine(Root, "ApiLog");
            if (Directory.Exists(webLog))
                Directory.Delete(webLog, true);
            Web.CommonHelper.InsertLog("/UCenter/" + mark);
            Assert.Contains("URL：/UCenter/" + mark + "；", File.ReadAllText(Path.Combine(webLog, day)));
        }

        [Fact]
        public void DirtyWordsAreReplaced()
        {
            HttpContext context = SiteRequest.Begin("");
            context.Cache.Remove("dirtywords");
            Assert.Equal("a * and * here", Api.CommonHelper.DirtyFilter("a BadWord and spamword here"));
            context.Cache.Remove("dirtywords");
            Assert.Equal("a * here", Web.CommonHelper.DirtyFilter("a cheat here"));
            Assert.Equal("buy ** now", Api.CommonHelper.DirtyFilterBroadCast("buy lottery now"));
            Assert.Equal("", Web.CommonHelper.DirtyFilter(null));
        }

        [Fact]
        public void ApiSettings()
        {
            SiteRequest.Begin("");
            Api.SysConfigHelper.DemoKeys byId = new Api.SysConfigHelper.DemoKeys("1002");
            Assert.Equal("demo2.callcenter.example", byId.Domain);
            Assert.Equal("demo2key00000002", byId.Keys);
            Api.SysConfigHelper.DemoKeys byDomain = new Api.SysConfigHelper.DemoKeys("Demo1.CallCenter.example");
            Assert.Equal("1001", byDomain.ID);
            Assert.Equal("Demo One", byDomain.Name);
            Assert.Null(new Api.SysConfigHelper.DemoKeys("9999").ID);

            Api.SysConfigHelper.SysConfigPara para = new Api.SysConfigHelper.SysConfigPara();
            Assert.Equal(30, para.ApiTimeOut);
            Assert.Equal("YOUR_LOGIN_SECRET", para.LoginSecretKey);
            Assert.Equal("callcenter", para.InterfaceUsername);
        }

        [Fact]
        public void Cookies()
        {
            HttpContext context = SiteRequest.Begin("", "uid=7; nick=%u5F20%20san; prefs=lang=zh&tz=8");
            Assert.Equal("张 san", Web.CommonHelper.GetCookie("nick"));
            Assert.Equal("zh", Web.CommonHelper.GetCookie("prefs", "lang"));
            Assert.Equal("", Web.CommonHelper.GetCookie("missing"));

            Web.CommonHelper.WriteCookie("name", "李 四");
            Assert.Equal("%u674E%20%u56DB", context.Response.Cookies["name"].Value);
            Web.CommonHelper.WriteCookie("bag", "k", "v 1");
            Assert.Equal("v%201", context.Response.Cookies["bag"]["k"]);
            Web.CommonHelper.WriteCookie("week", "w", 7d);
            Assert.True(context.Response.Cookies["week"].Expires > DateTime.Now.AddDays(6));
            Web.CommonHelper.WriteDomainCookie("site", "s", 1);
            Assert.Equal("callcenter.example", context.Response.Cookies["site"].Domain);

            Web.CommonHelper.RemoveCookie("uid");
            HttpCookie[] removed = Enumerable.Range(0, context.Response.Cookies.Count).Select(i => context.Response.Cookies[i]).Where(c => c.Name == "uid").ToArray();
            Assert.Equal(new[] { "callcenter.example", null }, removed.Select(c => c.Domain));
            Assert.All(removed, c => Assert.True(c.Value == "" && c.Expires < DateTime.Now));

            context = SiteRequest.Begin("", "uid=7", host: "localhost");
            Web.CommonHelper.RemoveCookie("uid");
            Assert.Null(context.Response.Cookies["uid"].Domain);
        }

        [Fact]
        public void ServiceSettings()
        {
            SiteRequest.Begin("");
            Web.SysConfigHelper.Services services = new Web.SysConfigHelper.Services();
            Assert.Equal("http://127.0.0.1:8090", services.ApiDomain);
            Assert.Equal(16, services.Keys.Length);
            Assert.Equal("http://img.callcenter.example", services.ImgDomain);
            Assert.Equal("http://img.callcenter.example/Upload", services.ImgUpUrl);
            Assert.Equal("http://img.callcenter.example/Manage", services.ImgManageUrl);
            Assert.Equal("http://img.callcenter.example/Get", services.GetImgUrl);
        }

        private static string Param(string query, string name)
        {
            string pair = query.Split('&').First(p => p.StartsWith(name + "="));
            return pair.Substring(name.Length + 1);
        }

        private static void AssertSigned(string query)
        {
            string key = new Web.SysConfigHelper.Services().Keys;
            string view = Param(query, "view");
            Assert.Equal(16, view.Length);
            string[] keys = Web.UrlHelper.DecryptAES(Param(query, "keys"), key).Split(new[] { "|URL|" }, StringSplitOptions.None);
            Assert.Equal(Web.UrlHelper.EncryptAES(view, key), keys[0]);
            TimeSpan age = DateTime.Now - DateTime.Parse(keys[1], System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(age.TotalSeconds, -1, 60);
        }

        [Fact]
        public void SignedApiUrls()
        {
            SiteRequest.Begin("a=1&name=x%20y&sum=1%2B1%262", "uid=7; passtoken=tok123", "203.0.113.7");
            string own = Web.UrlHelper.BuildUrl();
            Assert.StartsWith("a=1&name=x y&sum=", own);
            Assert.Equal("1+1&2", HttpUtility.ParseQueryString(own)["sum"]);
            Assert.EndsWith("&ip=203.0.113.7", own);
            AssertSigned(own);

            string url = Web.UrlHelper.BuildUrl("UCenter/CheckUserLogin", "datatype=xml&x=1");
            Assert.StartsWith("http://127.0.0.1:8090/UCenter/CheckUserLogin?datatype=xml&x=1&uid=7&passtoken=tok123&keys=", url);
            AssertSigned(url.Substring(url.IndexOf('?') + 1));
            Assert.StartsWith("http://127.0.0.1:8090/UCenter/CheckUserLogin?uid=7&passtoken=tok123&keys=", Web.UrlHelper.BuildUrl("UCenter/CheckUserLogin", ""));
        }

        [Fact]
        public void EmailReachesTheSmtpServer()
        {
            Process smtp = Process.Start(new ProcessStartInfo("python3", "-u -m smtpd -n -c DebuggingServer 127.0.0.1:25")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            StringWriter received = new StringWriter();
            smtp.OutputDataReceived += (s, e) => { lock (received) received.WriteLine(e.Data); };
            smtp.BeginOutputReadLine();
            try
            {
                WaitForPort(25);
                Assert.True(Web.CommonHelper.SendEmail("first@callcenter.example", "Subject one", "body one", "service@callcenter.example", "Service", "service", "pwd", "127.0.0.1"));
                Web.CommonHelper.SendEmail("second@callcenter.example", "body two", "Service", "service@callcenter.example", "pwd", "127.0.0.1");
                WaitFor(() => { lock (received) return received.ToString().Contains("second@callcenter.example"); });
                string text = received.ToString();
                Assert.Contains("To: \"first\" <first@callcenter.example>", text);
                Assert.Contains("Subject: Subject one", text);
                Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("body one")), text);
                Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("body two")), text);
            }
            finally
            {
                smtp.Kill();
            }
        }

        internal static void WaitForPort(int port)
        {
            WaitFor(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } });
        }

        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(100);
        }
    }
}
