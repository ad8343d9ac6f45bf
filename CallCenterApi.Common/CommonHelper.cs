using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Web;
using Microsoft.JScript;
using CallCenter.Utility;
using System.Text.RegularExpressions;

namespace CallCenterApi.Common
{
    /// <summary>
    /// 常用函数
    /// </summary>
    public class CommonHelper
    {
        #region AES 加、解密
        /// <summary>
        /// AES 加密
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string EncryptAES(string data, string key)
        {
            return CallCenter.Utility.EncryptHelper.EncryptAES(data, key);
        }
        /// <summary>
        /// AES 解密
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string DecryptAES(string data, string key)
        {
            if ((data ?? "") == "")
                return "";
            return CallCenter.Utility.EncryptHelper.DecryptAES(data.Replace(" ", "+"), key);
        }
        #endregion

        #region MD5编码
        public static string MD5(string str)
        {
            byte[] b = System.Text.Encoding.UTF8.GetBytes(str);
            b = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(b); 
            string ret = "";
            for (int i = 0; i < b.Length; i++)
                ret += b[i].ToString("x").PadLeft(2, '0');
            return ret;
        }
        #endregion

        #region 字符转换常用函数
        public static string escape(string value)
        {
            if (value == null)
                return "";
            return GlobalObject.escape(value);
        }
        public static string unescape(string value)
        {
            if (value == null)
                return "";
            return GlobalObject.unescape(value);
        }
        public static string toString(object value)
        {
            if (value == null)
            {
                return "";
            }
            else
            {
                return value.ToString();
            }
        }
        public static int ToInt32(object value)
        {
            string result = toString(value);
            int o = 0;
            if (!int.TryParse(result, out o))
            {
                o = 0;
            }
            return o;
        }
        public static long ToInt64(object value)
        {
            string result = toString(value);
            long o = 0;
            if (!long.TryParse(result, out o))
            {
                o = 0;
            }
            return o;
        }

        #endregion

        #region 是否登陆
        /// <summary>
        /// 验证登录
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="PassToken"></param>
        /// <returns></returns>
        public static bool IsLogin(string Uid, string PassToken)
        {
            if (string.IsNullOrEmpty(Uid) || string.IsNullOrEmpty(PassToken) || Uid == "0" || PassToken == "0")
            {
                return false;
            }
            if (PassToken.Length <= 37)
            {
                return false;
            }
            string strSalt = PassToken.Substring(32);
            if (MD5(Uid + strSalt + new SysConfigHelper.SysConfigPara().LoginSecretKey) == PassToken.Substring(0, 32))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static bool IsLogin()
        {
            string Uid = HttpContext.Current.Request["uid"];
            string PassToken = HttpContext.Current.Request["PassToken"];
            return IsLogin(Uid, PassToken);
        }
        #endregion

        #region 获取IP
        /// <summary>
        /// 获取公网IP地址
        /// </summary>
        /// <returns></returns>
        public static string getSourceIP()
        {
            string SourceIP = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(SourceIP))
            {
                SourceIP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            }
            if (SourceIP != null)
            {
                if (SourceIP.IndexOf(";") != -1)
                {
                    SourceIP = SourceIP.Split(new char[] { ';' })[0];
                }
                if (SourceIP.IndexOf(",") != -1)
                {
                    SourceIP = SourceIP.Split(new char[] { ',' })[0];
                }
                SourceIP = SourceIP.Trim();
            }
            return SourceIP;
        }
        #endregion

        #region 中奖概率算法
        public static Random ranNumber = new Random();
        public static decimal[] ToDecimalArray(string[] strArray)
        {
            decimal[] decArray = new decimal[strArray.Length];
            for (int i = 0; i < strArray.Length; i++)
            {
                decArray[i] = System.Convert.ToDecimal(strArray[i]);
            }
            return decArray;
        }
        /// <summary>
        /// 奖池扣奖法
        /// 随机选取一个赔率，奖池金额足够支付时，按赔率配置表的中奖率随机判断是否中奖。
        /// </summary>
        /// <param name="decPrice">消费费用</param>
        /// <param name="decBonus">定制奖金</param>
        /// <param name="decOddsList">赔率表</param>
        /// <param name="decPrizeRatioList">赔率配置表</param>
        public static decimal[] PrizeOdds(decimal decPrice, decimal decBonus, decimal[] decOddsList, decimal[] decPrizeRatioList)
        {
            decimal[] decOdds = new decimal[3];    //返回三个结果：对应的概率位置，倍率，  生成的随机数
            decimal winOdds = 0;   //倍率
            int index;
            lock (ranNumber) index = ranNumber.Next(0, decOddsList.Length);
            decOdds[0] = index;
            if (decBonus >= decPrice * decOddsList[index])   //如果奖池里的奖金。大于我中奖后的奖金，才会去随机取中奖率
            {
                int intSoloProba = System.Convert.ToInt32(decPrizeRatioList[index] * 1000);  //扩大一千倍，才能取到中奖率
                int randomOdds;
                lock (ranNumber) randomOdds = ranNumber.Next(0, 1000) + 1;    //生成一千内的随机数
                decOdds[2] = randomOdds;          //写到日志中去          
                if (randomOdds <= intSoloProba)
                {
                    winOdds = decOddsList[index];  //如果不大于中奖率，返回中奖倍率
                }
            }
            //decOdds[1] 是本级的赔率
            decOdds[1] = winOdds;
            return decOdds;
        }

        #endregion

        #region 记录日志
        //插入日志
        public static void InsertLog(string Content)
        {
            lock (lockobj)
            {
                File.AppendAllText(HttpContext.Current.Server.MapPath("~/Apilog/" + DateTime.Now.ToString("yyyyMMdd") + ".txt"), Content, Encoding.UTF8);
            }
        }
        //报存缓存，缓存服务
        public static void InsertCacheLog(string Content)
        {
            lock (lockobj)
            {
                File.AppendAllText(HttpContext.Current.Server.MapPath("~/Apilog/" + DateTime.Now.ToString("yyyyMMdd") + ".txt"), Content, Encoding.UTF8);
            }
        }
        private static object lockobj = new object();
        //插入日志
        public static void WriteLog(string content)
        {
            lock (thisLock)
            {
                File.AppendAllText(HttpContext.Current.Server.MapPath("~/log/"+ DateTime.Now.ToString("yyyyMMdd") + ".txt"), content, Encoding.UTF8);
            }
        }
        public static object thisLock = new object();
        #endregion
        #region 文本敏感词过滤
        public static string DirtyFilter(string text)
        {
            if (text == null) return "";
            string words = "";
            //获取不允许出现的词语
            if (HttpContext.Current.Cache["dirtywords"] == null)
            {
                string path = HttpContext.Current.Server.MapPath("/Content/Txt/dirtywords.txt");
                if (File.Exists(path))
                    words = File.ReadAllText(path, Encoding.UTF8);
                HttpContext.Current.Cache.Add("dirtywords", words, null, DateTime.Now.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.High, null);
            }
            words = HttpContext.Current.Cache["dirtywords"]
                .ToString();
            words = words.Trim(new char[] { '\r', '\n', ' ' });
            if (words != "")
            {
                text = Regex.Replace(text, words, "*", RegexOptions.IgnoreCase);
            }
            return text;
        }
        #endregion

        #region IHS 自定义的过滤词组
        /// <summary>
        /// 文本敏感词过滤
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string DirtyFilterBroadCast(string text)
        {
            if (text == null) return "";
            string words = "";

            //获取不允许出现的词语
            string path = HttpContext.Current.Server.MapPath("/Content/Txt/boradcast.txt");
            if (File.Exists(path))
                words = File.ReadAllText(path, Encoding.UTF8);
            if (words != "")
            {
                text = Regex.Replace(text, words, "**", RegexOptions.IgnoreCase);
            }
            return text;
        }
        #endregion 

        #region 时间戳
        /// <summary>
        /// 字符型时间转换
        /// </summary>
        /// <param name="DT"></param>
        /// <returns></returns>
        public static string GetTimeString(DateTime DT)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); // 当地时区     
            string timeStamp = DateTime.Parse(DT.ToString()).Subtract(startTime).Ticks.ToString();
            timeStamp = timeStamp.Substring(0, timeStamp.Length - 7);
            return timeStamp;
        }
        /// <summary>
        /// 获取时间
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public static DateTime GetStringTime(string Str)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            long lTime = long.Parse(Str + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return startTime.Add(toNow);
        }

        #endregion
    }
}
