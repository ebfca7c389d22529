/*
 * Shows the WeChat web QR login page in an embedded browser, and once a page loads whose address
 * carries a code query value, closes the window and passes that code to Login.GetOpenid.
 */
using welmetix.Common;
using welmetix.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace welmetix.UserComponent
{
    /// <summary>
    /// WxLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WxLogin : Window
    {
        public WxLogin()
        {
            InitializeComponent();
            var overlay = new WebBrowserOverlay(BdBrowser);
            var wb = overlay.WebBrowser;
            string requestUrl = "https://open.weixin.qq.com/connect/qrconnect?appid=" + APP.WXAppId + "&redirect_uri=http%3a%2f%2f" + APP.WXLoginUrl + "&response_type=code&scope=snsapi_login&state=123456#wechat_redirect";
            wb.Navigate(new Uri(requestUrl));
            wb.Navigated += (S, E) => {
                Login.SuppressScriptErrors(wb, true);
            };
            wb.LoadCompleted += delegate (object sender, NavigationEventArgs args)
            {
                string path = wb.Source.ToString();
                string code = DrarozoTools.GetQueryString("code", path);
                // Every completed load is checked, so the window stays open until an address
                // yields a non-empty code.
                if (code != string.Empty)
                {
                    this.Close();
                    Login.GetOpenid(code);
                }
            };
        }
    }
}
