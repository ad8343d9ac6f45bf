/*
 * Builds signed query strings for calls to the API service. Each URL gets a random 16-character
 * view value, a keys value that AES-encrypts the view together with the current time under the
 * configured secret, and the caller's IP. The controller overload also adds uid and passtoken from
 * the cookies and prefixes the configured API domain; the parameterless overload forwards the
 * current request's query and form fields.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using CallCenter.Utility;

namespace CallCenterWeb.Common
{
    public class UrlHelper
    {
        public static string BuildUrl(bool CheckLogin=false)
        {
            string ParaList = "";
            //参数值保持编码，值中的 +、& 不被当作空格、分隔符
            NameValueCollection getList = HttpUtility.ParseQueryString("");
            getList.Add(HttpContext.Current.Request.QueryString);
            getList.Add(HttpContext.Current.Request.Form);
            // The collection's ToString gives an encoded "a=1&b=2" string; the leading "&" and the
            // fixes below normalize separators.
            string getStr = "&" + getList;
            getStr = getStr.Replace("&&", "&");
            string View = "";
            if (getStr.Substring(0, 1) != "&") getStr = "&" + getStr;
            if (getStr.Substring(getStr.Length - 1) == "&") getStr = getStr.Substring(0, getStr.Length - 1);

            // "&nbsp;" is parked as "|$|" so the following steps leave it alone, then restored
            // URL-encoded at the end.
            getStr = getStr.Replace("&nbsp;", "|$|");
            getStr = getStr.Replace("+", " ");
            if (getStr.Length > 0)
            {
                if (getStr.Substring(0, 1) == "&") getStr = getStr.Substring(1);
            }
            //获得密匙	
            View = RandString.GetRandomMixString(16);
            SysConfigHelper.Services services = new SysConfigHelper.Services();
            string Key = services.Keys;

            // keys = AES(AES(view) + "|URL|" + invariant-culture local time), both under the
            // configured Key, with the plain view sent beside it.
            ParaList = getStr + "&keys=" + EncryptAES(EncryptAES(View, Key) + "|URL|" + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture), Key) + "&view=" + View + "&ip=" + CommonHelper.GetSourceIP();


            ParaList = ParaList.Replace("|$|", System.Web.HttpUtility.UrlEncode("&nbsp;"));
            return ParaList;
        }



        public static string BuildUrl(string controller, string ParaList)
        {
            // Example: BuildUrl("X", "a=1&") becomes
            // "a=1&uid=0&passtoken=0&keys=...&view=...&ip=..." under the configured API domain.
            ParaList = ParaList.Replace("&&", "&");
            string View = "";
            if (!ParaList.StartsWith("&")) ParaList = "&" + ParaList;
            if (ParaList.Substring(ParaList.Length - 1) == "&") ParaList = ParaList.Substring(0, ParaList.Length - 1);
            // This unescape decodes the whole string once, which is why
            // CommonHelper.EncodeLoginParam encodes its values twice.
            ParaList = CommonHelper.unescape(ParaList);

            ParaList = ParaList.Replace("&nbsp;", "|$|");
            ParaList = ParaList.Replace("+", " ");
            string uid = CommonHelper.GetCookie("uid");    //用户唯一标识
            string passtoken = CommonHelper.GetCookie("passtoken");  //用户唯一密钥
            // The case-insensitive "&uid=" test also sees the first parameter, because a leading
            // "&" was ensured above; a caller-supplied uid is kept.
            if (ParaList.ToLower().IndexOf("&uid=") < 0)
            {
                // An empty cookie is sent as "0" so the parameter is always present.
                ParaList += (uid.Length <= 0) ? "&uid=0" : "&uid=" + Uri.EscapeDataString(uid);
            }
            if (ParaList.ToLower().IndexOf("&passtoken=") < 0)
            {
                ParaList += (passtoken.Length <= 0) ? "&passtoken=0" : "&passtoken=" + Uri.EscapeDataString(passtoken);
            }
            if (ParaList.Length > 0)
            {
                if (ParaList.Substring(0, 1) == "&") ParaList = ParaList.Substring(1);
            }
            //获得密匙	
            View = RandString.GetRandomMixString(16);
            SysConfigHelper.Services services = new SysConfigHelper.Services();
            string Key = services.Keys;

            ParaList = ParaList + "&keys=" + EncryptAES(EncryptAES(View, Key) + "|URL|" + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture), Key) + "&view=" + View + "&ip=" + CommonHelper.GetSourceIP();
            ParaList = ParaList.Replace("|$|", System.Web.HttpUtility.UrlEncode("&nbsp;"));
            ParaList = services.ApiDomain + "/" + controller + "?" + ParaList;
            return ParaList;
        }





        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="data">待加密字符串</param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public static string EncryptAES(string data, string key)
        {
            return EncryptHelper.EncryptAES(data, key);
        }
        public static string DecryptAES(string data, string key)
        {

            // Restores "+" characters that query-string decoding turns into spaces before the text
            // is decrypted.
            data = data.Replace(" ", "+");
            return EncryptHelper.DecryptAES(data, key);
        }

    }
}
