using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Xunit;
using CallCenter.Example;
using CallCenterWeb.Common;

namespace CallCenter.Tests
{
    /// <summary>
    /// Starts the API stand-in (stubs/CallCenterApi) at Services.config's ApiDomain, and stops it.
    /// </summary>
    public class ApiStandIn : IDisposable
    {
        private Process process = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CallCenterApi.exe")) { UseShellExecute = false });

        public ApiStandIn()
        {
            RequestTests.WaitForPort(8090);
        }

        public void Dispose()
        {
            process.Kill();
        }
    }

    [Collection("Request")]
    public class ApiStandInTests : IClassFixture<ApiStandIn>
    {
        private const string CheckUrl = "http://127.0.0.1:8090/UCenter/CheckUserLogin";
        private static readonly string Valid = RequestTests.Token("7", "salt01");

        [Fact]
        public void LoginThroughTheApi()
        {
            SiteRequest.Begin("", "uid=7; passtoken=" + Valid);
            Assert.True(CommonHelper.CheckLogin("", ""));
            Assert.True(CommonHelper.CheckLogin("7", Valid));
            Assert.False(CommonHelper.CheckLogin("7", Valid + "x"));
            Assert.False(CommonHelper.CheckLogin("8", ""));

            StringWriter output = new StringWriter();
            HttpContext context = SiteRequest.Begin("", "uid=7; passtoken=" + Valid, output: output);
            CommonHelper.IsLogin();
            context.Response.Flush();
            Assert.Equal("", output.ToString());
            context = SiteRequest.Begin("", "uid=7; passtoken=" + Valid + "x", output: output);
            CommonHelper.IsLogin();
            context.Response.Flush();
            Assert.Equal("Notlogin", output.ToString());
        }

        [Fact]
        public void XmlFromUrlAndHttpClient()
        {
            DataSet ds = CommonHelper.xmlToTable(CheckUrl + "?Uid=7&Token=" + Valid);
            Assert.Equal("1", ds.Tables[0].Rows[0]["result"]);

            Assert.Contains("<result>1</result>", HttpWebHelper.GetHtmlByHttpWebRequest(CheckUrl + "?Uid=7&Token=" + Valid));
            Assert.Contains("<result>0</result>", HttpWebHelper.GetHtmlByHttpWebRequest(CheckUrl + "?Uid=8&Token=" + Valid));
            Assert.Contains("<result>1</result>", HttpWebHelper.PostHtmlByHttpWebRequest(CheckUrl, "Uid=7&Token=" + Valid));
            Assert.StartsWith("Error:", HttpWebHelper.GetHtmlByHttpWebRequest("http://127.0.0.1:8090/missing"));

            HttpListener slow = new HttpListener();
            slow.Prefixes.Add("http://127.0.0.1:8091/");
            slow.Start();
            slow.BeginGetContext(r =>
            {
                Thread.Sleep(1000);
                try { slow.EndGetContext(r).Response.Close(Encoding.UTF8.GetBytes("late"), false); } catch (Exception) { }
            }, null);
            try
            {
                Assert.Equal("late", HttpWebHelper.PostHtmlByHttpWebRequest("http://127.0.0.1:8091/", "a=1"));
            }
            finally
            {
                slow.Close();
            }
        }
    }
}
