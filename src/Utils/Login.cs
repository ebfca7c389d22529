/*
 * WeChat OAuth login helpers. GetOpenid exchanges an authorization code for an access token and
 * openid, and getUserName fetches the profile JSON with them. ThirdLogin stores the nickname and
 * avatar in settings and forwards the profile to the backend's thirdPartyLogin. GetUserInfo
 * queries payment info from the backend, and SuppressScriptErrors silences script error dialogs in
 * a WPF WebBrowser through reflection.
 */
using welmetix.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace welmetix.Utils
{
    //微信登录
    internal class Login
    {
        /// <summary>
        /// Looked up once, when Login's static fields are first initialised, so it is null if no
        /// MainWindow is open at that moment.
        /// </summary>
        private static MainWindow mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow)
            as MainWindow;

        public static async Task<JObject> GetOpenid(string code)
        {
            using var httpClient = new HttpClient();

            var url = "https://api.weixin.qq.com/sns/oauth2/access_token?appid=" + Common.APP.WXAppId + "&secret=" + Common.APP.WXAppSecret + "&code=" + code + "&grant_type=authorization_code";

            HttpResponseMessage httpResponseMessage = await httpClient.GetAsync(url);
            // The status code is not checked, so an error body is parsed and returned like a
            // success; callers must check the fields they need.
            var responseBody = httpResponseMessage.Content.ReadAsStringAsync().Result;

            JObject results = JObject.Parse(responseBody);
            return results;
        }

        public static async Task<string> getUserName(string openid, string access_token)
        {
            using var httpClient = new HttpClient();

            var url = "https://api.weixin.qq.com/sns/userinfo?access_token=" + access_token + "&openid=" + openid;

            HttpResponseMessage httpResponseMessage = await httpClient.GetAsync(url);
            var responseBody = httpResponseMessage.Content.ReadAsStringAsync().Result;
            // Returns the raw profile JSON text, not just the name; this text is the input
            // ThirdLogin parses.
            return responseBody;
        }

        /// <summary>
        /// 第三方发送登录
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public async static Task<JObject> ThirdLogin(string result)
        {
            // Every field read below must be present. A missing field makes the indexer return
            // null and ToString throw, possibly after some settings were already written.
            JObject jObject = JObject.Parse(result);
            UserInfo.UpdateSettingString("userName", jObject["nickname"].ToString());
            UserInfo.UpdateSettingString("userImage", jObject["headimgurl"].ToString());
            UserInfo.UpdateSettingString("localUserImage", jObject["headimgurl"].ToString());
            JObject jObject1 = new JObject();
            jObject1.Add("name", jObject["nickname"].ToString());
            jObject1.Add("photo", jObject["headimgurl"].ToString());
            jObject1.Add("sex", jObject["sex"].ToString());
            jObject1.Add("authtype", "weixin");
            jObject1.Add("city", jObject["city"].ToString());
            jObject1.Add("province", jObject["province"].ToString());
            jObject1.Add("authunionid", jObject["unionid"].ToString());
            jObject1.Add("area", jObject["country"].ToString());
            // unionid serves as both authunionid and authpassword, and country is sent as area.
            jObject1.Add("authpassword", jObject["unionid"].ToString());
            jObject1.Add("authname", jObject["nickname"].ToString());

            JObject req = await RequestApi.thirdPartyLogin(jObject1);
            return req;
        }

        public async static Task<JObject> GetUserInfo()
        {
            JObject req = await RequestApi.getPaymentInfo(null);
            return req;
        }

        public static void SuppressScriptErrors(WebBrowser wb, bool Hide)
        {
            // The WPF WebBrowser keeps its ActiveX object in the private field _axIWebBrowser2. If
            // that field is absent, or the browser has not created the object yet, the method does
            // nothing.
            System.Reflection.FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
                return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null)
                return;
            // Setting Silent on the COM object to true suppresses script error dialogs; false
            // shows them again.
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }


    }
}
