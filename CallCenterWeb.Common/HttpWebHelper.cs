/*
 * Performs blocking HTTP GET and POST calls and returns the response body as a string, serving as
 * the transport behind CommonHelper.xmlToTable. Both methods send the same browser-like headers,
 * ask for gzip, wait at most five seconds, and decode the body as UTF-8. They differ on failure:
 * GET returns error text, POST returns "".
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace CallCenterWeb.Common
{
    /// <summary>
    /// Summary description for HttpWebHelper.
    /// </summary>
    public class HttpWebHelper
    {
        /// <summary>
        /// 利用HttpWebRequest封装的Http协议客户端的访问类,用于读取服务器端页面的源代码
        /// </summary>
        /// <param name="strUrl">要读取页面源代码页面的地址(完整的http绝对路径)</param>
        /// <returns>包含要读取页面源代码的字符串</returns>
        public static string GetHtmlByHttpWebRequest(string strUrl)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrl);

                request.Method = "GET";
                // Disabling Expect: 100-continue sends the request at once instead of waiting for
                // the server's interim reply.
                request.ServicePoint.Expect100Continue = false;
                request.UserAgent = "Mozilla/5.0 (Windows NT 5.2; rv:13.0) Gecko/20100101 Firefox/13.0.1";
                request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                request.Headers.Add("Accept-Language", "zh-cn,zh;q=0.8,en-us;q=0.5,en;q=0.3");
                // Because gzip is requested explicitly, the body is decompressed by hand below
                // rather than by the framework.
                request.Headers.Add("Accept-Encoding", "gzip");
                request.KeepAlive = false;
                request.Timeout = 5000;
                // Non-success status codes and timeouts surface as exceptions here and end in the
                // catch block.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                //取得一个流，并且将代码转化成UTF8编码的形式返回
                Stream stream = null;
                // Only an exact "gzip" Content-Encoding is decompressed; any other value is read
                // raw.
                if(response.ContentEncoding=="gzip")
                {
                    stream = new System.IO.Compression.GZipStream(response.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress);
                }
                else
                {
                    stream = response.GetResponseStream() ;
                }
                
                // The body is read as UTF-8 whatever charset the server declares.
                string strPageCode = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                response.Close();
                
                return strPageCode;
            }
            catch (Exception ex)
            {
                // Returns "Error:" plus the exception text instead of throwing, so callers must
                // check for that prefix to tell failure from content.
                return "Error:" + ex;
            }
        }

        /// <summary>
        /// 利用POST方法获取服务器上页面的HTML
        /// </summary>
        /// <param name="strUrl"></param>
        /// <param name="strPostData"></param>
        /// <returns></returns>
        public static string PostHtmlByHttpWebRequest(string strUrl, string strPostData)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrl);
                // Posts strPostData as a form-encoded body and returns the reply text, or "" on
                // any failure.
                request.Method = "POST";
                request.ServicePoint.Expect100Continue = false;
                request.UserAgent = "Mozilla/5.0 (Windows NT 5.2; rv:13.0) Gecko/20100101 Firefox/13.0.1";
                request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                request.Headers.Add("Accept-Language", "zh-cn,zh;q=0.8,en-us;q=0.5,en;q=0.3");
                request.Headers.Add("Accept-Encoding", "gzip");
                request.KeepAlive = false;
                //设置MIME类别
                request.ContentType = "application/x-www-form-urlencoded";
                //获得长度
                request.Headers.Add("ContentLength", strPostData.Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
                request.Timeout = 5000;
                // The body is encoded as UTF-8, so its byte count can exceed the character count
                // in the header above when it has non-ASCII text.
                byte[] reqBodyBytes = System.Text.Encoding.UTF8.GetBytes(strPostData);
                //获得请求流
                Stream stream = request.GetRequestStream();
                stream.Write(reqBodyBytes, 0, reqBodyBytes.Length);

                // Closing the request stream completes the body before GetResponse sends the
                // request.
                stream.Close();

                //取得一个流，并且将代码转化成UTF8编码的形式返回
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream responseStream = null;
                if (response.ContentEncoding == "gzip")
                {
                    responseStream = new System.IO.Compression.GZipStream(response.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress);
                }
                else
                {
                    responseStream = response.GetResponseStream();
                }
                string strPageCode = new StreamReader(responseStream, Encoding.UTF8).ReadToEnd();
                response.Close();
               
                return strPageCode;
            }
            catch
            {
                return "";
            }
        }
    }
}
