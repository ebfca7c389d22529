/*
 * Holds app-wide settings as static fields: identity strings, window size, the current menu, user
 * session values and the base addresses of the remote services. The user fields are read through
 * Utils.UserInfo.GetSettingString once, when the APP type is first used, so they are a snapshot
 * that other code must reassign after the stored values change. WebView2Action reads Menu to
 * choose the page to return to when the daily quota runs out.
 */
using System;
using static System.Net.Mime.MediaTypeNames;
using NAudio.Wave;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace welmetix.Common
{
    public class APP
    {

        public static string AppName = "WelmeTix";
        public static string WebSite = "https://www.slides-site.example/";
        public static string appid = "WelmeTix"; 
        public static string AppId = "winppt";
        /// <summary>
        /// Menu is compared as a string in WebView2Action, where "4" returns to the outline page
        /// and "7" to the works page; a value with no branch there leaves the page unchanged.
        /// </summary>
        public static string Menu = "1";
        public static double Width = 0;
        public static double Height = 0;
        public static string AdvertiseCode = string.Empty;
        public static string Coupon = "";

        public static string CompanyName = "oblarel";

        public static string CompanyZhName = "示例科技";

        public static string TxRecordKey = "YOUR_TX_RECORD_KEY";
        public static string TxRecordID = "YOUR_TX_RECORD_ID";

        public static string MachineId = Utils.UserInfo.GetSettingString("machineId");

        public static string Df = "win";

        public static string Market = "win";
        /// <summary>
        /// CurrentVersion and WinKeyPreFix are const, so their values are copied into calling code
        /// at compile time, while Version below is a separate static field that can change at run
        /// time.
        /// </summary>
        public const string CurrentVersion = "1.1.0";
        public const string WinKeyPreFix = "winp";

        public static string WXAppId = "YOUR_WX_APP_ID";
        public static string WXAppSecret = "YOUR_WX_APP_SECRET";
        public static string WXLoginUrl = "www.slides-site.example";

        public static string UserId = Utils.UserInfo.GetSettingString("userid");
        public static string UserName = Utils.UserInfo.GetSettingString("userName");
        public static string UserImage = Utils.UserInfo.GetSettingString("userImage");
        public static string SId = Utils.UserInfo.GetSettingString("sid");
        public static string Telephone = Utils.UserInfo.GetSettingString("telephone");
        public static string VipStatus = Utils.UserInfo.GetSettingString("vipStatus");
        public static string SvipStatus = Utils.UserInfo.GetSettingString("isinsvip");
        public static string VipEndTime = Utils.UserInfo.GetSettingString("vipendtime");
        public static string SvipEndTime = Utils.UserInfo.GetSettingString("svipendtime");
        public static string Version = "4.0";
        /// <summary>
        /// Computed once at type initialization as whole milliseconds since the Unix epoch in UTC,
        /// so every read returns the same value until something reassigns it.
        /// </summary>
        public static string TimeStamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();


        public static string BaseUrl_data = ServiceUrl("https://biz.writer-api.example/ppt");

        public static string BaseUrl_mainData = ServiceUrl("https://ser.voice-api.example/wintts/tts");
        public static string Share_mainData = ServiceUrl("https://ser.voice-api.example/share/share");


        //广告
        public static string BaseUrl_advertisement = ServiceUrl("https://ser.voice-api.example/bizad/ad/winpyeEvent");
        public static string BaseUrl_advertisement_360 = ServiceUrl("https://ser.voice-api.example/bizad/ad/webDjsx/adEvent");



        //AI助手
        public static string ChatUrl_ = ServiceUrl("https://ser.writer-api.example/chat/api/");
        public static string ChatUrl = ServiceUrl("https://ser.writer-api.example/welmetix/api/");

        //文件格式转换
        public static string FormatConvertUrl = ServiceUrl("https://ser.writer-api.example/chat/api6/");
        public static string PptTool = ServiceUrl("http://203.0.113.10:8006/api6/");

        public static string PptWebUrl = ServiceUrl("https://www.slides-site.example/newwinppt/");

        public static string BaseUrl_appLogin = ServiceUrl(@"http://biz.writer-api.example/ppt/api.php");
        public static string PptWebUrl_ = "http://www.slides-site.example/";
        public static string PptWebUrl_download = "http://www.slides-site.example/downloads";

        public static string ActivityTitle = "ActivityTitle";

        /// <summary>
        /// _reader is the only instance member; every other value here is shared through the type.
        /// </summary>
        public NAudio.Wave.MediaFoundationReader _reader;

        /// <summary>
        /// With the ServiceHost setting of the exe's .config (plain text, e.g. http://localhost:5080),
        /// a service address keeps its path and takes that scheme and host; without it, it stays.
        /// </summary>
        internal static string ServiceUrl(string url)
        {
            string host = System.Configuration.ConfigurationManager.AppSettings["ServiceHost"];
            return string.IsNullOrEmpty(host) ? url : host.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        public static string WebViewRuntimeUrl = "https://go.microsoft.com/fwlink/p/?LinkId=2124703";
    }
}
