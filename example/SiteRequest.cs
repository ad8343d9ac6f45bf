// The ASP.NET host's part, done in-process (Debian's xsp4 does not start with this Mono): the
// program's own output folder becomes the site's application root, and one request is made the
// current HttpContext, as a page of the site would see it.
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace CallCenter.Example
{
    public class SiteRequest : SimpleWorkerRequest
    {
        private string host;
        private string cookie;
        private string forwardedFor;

        private SiteRequest(string query, string host, string cookie, string forwardedFor, TextWriter output)
            : base("default.aspx", query, output)
        {
            this.host = host;
            this.cookie = cookie;
            this.forwardedFor = forwardedFor;
        }

        /// <summary>
        /// Makes a request on http://host/default.aspx?query with the Cookie and X-Forwarded-For
        /// headers given (null for none) the current one; its response text reaches output on
        /// Response.Flush().
        /// </summary>
        public static HttpContext Begin(string query, string cookie = null, string forwardedFor = null, TextWriter output = null, string host = "www.callcenter.example")
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new SiteRequest(query, host, cookie, forwardedFor, output ?? new StringWriter()));
            return HttpContext.Current;
        }

        public override string GetServerName()
        {
            return host;
        }

        public override string GetKnownRequestHeader(int index)
        {
            if (index == HeaderHost)
                return host;
            if (index == HeaderCookie)
                return cookie;
            return base.GetKnownRequestHeader(index);
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            if (forwardedFor == null)
                return base.GetUnknownRequestHeaders();
            return new[] { new[] { "X-Forwarded-For", forwardedFor } };
        }
    }
}
