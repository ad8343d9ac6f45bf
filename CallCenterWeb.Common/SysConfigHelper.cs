using CallCenter.Utility;
using System;
using System.Web;

namespace CallCenterWeb.Common
{
    /// <summary>
    /// SysConfigHelper
    /// </summary>
    public class SysConfigHelper
    {
        private static string GetFilePath(string fileName)
        {
            // MapPath needs a live request, so configuration can only be read during a request.
            return HttpContext.Current.Server.MapPath(fileName);
        }

        #region Services 服务配置
        public class Services
        {
            /// <summary>
            /// 接口 域名 http://
            /// </summary>
            public string ApiDomain = null;
            /// <summary>
            /// 密匙
            /// </summary>
            public string Keys = null;

            /// <summary>
            /// 图片 域名 http://
            /// </summary>
            public string ImgDomain = null;
            /// <summary>
            /// 图片 上传 接口
            /// </summary>
            public string ImgUpUrl = null;
            /// <summary>
            /// 图片管理 域名
            /// </summary>
            public string ImgManageUrl = null;
            /// <summary>
            /// 获取图片 接口
            /// </summary>
            public string GetImgUrl = null;

            public Services()
            {
                // Read via XmlHelper on every construction; nothing here caches the values.
                string strFilePath = GetFilePath("~/SysConfig/Services.config");
                XmlHelper xml = new XmlHelper();
                xml.LoadXml(strFilePath);
                //接口
                ApiDomain = "http://" + xml.GetValue("ApiDomain").ToLower().Replace("http://", "");
                // The shared secret UrlHelper uses to build the keys parameter.
                Keys = xml.GetValue("Keys").Trim();
                //图片
                ImgDomain = "http://" + xml.GetValue("ImgDomain").ToLower().Replace("http://", "");
                ImgUpUrl = xml.GetValue("ImgUpUrl");
                ImgManageUrl = xml.GetValue("ImgManageUrl");
                GetImgUrl = xml.GetValue("GetImgUrl");
            }
        }
        #endregion

    }
}
