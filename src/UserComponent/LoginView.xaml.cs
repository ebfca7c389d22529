/*
 * Runs a login panel with three routes: a WeChat QR code that is polled by its ticket, an app-scan
 * QR code drawn locally from a server scene id, and a phone number with an SMS code. Each QR route
 * pairs a 4-second polling timer with a 60-second expiry timer. Expiry shows an overlay and stops
 * both timers, and the refresh handlers fetch a new code and restart them. Each Loaded event
 * fetches a new WeChat code and rebuilds the app-scan code. A successful poll or SMS login stores
 * session values through UserInfo, fetches the profile and asks MainWindow to update its login
 * state and hide the loading overlay.
 */
using Aliyun.OSS;
using welmetix.Api;
using welmetix.Common;
using welmetix.Utils;
using Newtonsoft.Json.Linq;
using QRCoder;
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static System.Net.WebRequestMethods;

namespace welmetix.UserComponent
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Image address of the current WeChat code. An empty string means no code is cached, and
        /// the 60-second expiry tick resets it to empty.
        /// </summary>
        private string url_wxLogin = "";

        /// <summary>
        /// Cached app-scan QR image. Null makes appLogin_Loaded request a new scene instead of
        /// reusing this image.
        /// </summary>
        ImageSource qrImage_appLogin = null;

        /// <summary>
        /// Scene id from the last sceneCreate call, which the app-scan polling tick sends with
        /// every status query.
        /// </summary>
        private string scene_id = "";

        /// <summary>
        /// First open MainWindow found when this control is constructed, or null if none is open
        /// then. Every login step shows and hides overlays through it.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Server reply that holds ticket and senceid. The WeChat polling tick returns at once
        /// while this is null.
        /// </summary>
        private JObject wxLoginQrcode;
        /// <summary>
        /// timer and timer_appLogin poll their scan result every 4 s. timer_60 and
        /// timer_60_appLogin end their code's life after 60 s.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer;
        private System.Windows.Threading.DispatcherTimer timer_appLogin;
        private System.Windows.Threading.DispatcherTimer timer_60;
        private System.Windows.Threading.DispatcherTimer timer_60_appLogin;

        public LoginView()
        {
            InitializeComponent();
            string userId = UserInfo.GetSettingString("userid");
            // Loaded can fire each time the control enters the visual tree, so every showing of
            // the panel runs the QR setup again.
            Loaded += Login_Loaded;
            
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(4000);
            timer.Tick += async (s, ee) =>
            {
                System.Console.WriteLine(11111);
                if(wxLoginQrcode == null)
                {
                    return;
                }
                var loginInfo=await GetWxLoginInfo(wxLoginQrcode["ticket"].ToString(), wxLoginQrcode["senceid"].ToString());
                string openid = loginInfo["openid"].ToString();
                string unionid = loginInfo["unionid"].ToString();
                // Each tick awaits a request, so a reply can arrive after the timer was stopped by
                // expiry, closing or another login. An earlier tick may also already have
                // succeeded. Checking IsEnabled keeps such late replies from logging in a second
                // time.
                if (loginInfo["openid"].ToString()!="" && timer.IsEnabled)
                {
                    this._mainWindow.ShowLoadingLogin();
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (timer !=null)
                        {
                            // Stopped before logging in so no further poll starts during the login
                            // request.
                            timer.Stop();
                        }
                        thirdPartyLogin2(loginInfo["openid"].ToString(), loginInfo["unionid"].ToString());

                    }));
                }
            };
            
            timer_appLogin = new System.Windows.Threading.DispatcherTimer();
            timer_appLogin.Interval = TimeSpan.FromMilliseconds(4000);
            timer_appLogin.Tick += async (s, ee) =>
            {
                JObject param = new JObject();
                param.Add("type", "searchUserInfo");
                param.Add("scene_id", scene_id);
                Console.WriteLine("param" + param.ToString());
                var appLoginResult = await RequestApi.ScanLogin(param);
                string status = appLoginResult["status"].ToString();
                // A status of "0" is taken as a confirmed scan. The IsEnabled check drops replies
                // that arrive after the timer was stopped, as in the WeChat tick.
                if (status == "0" && timer_appLogin.IsEnabled)
                {
                    this._mainWindow.ShowLoadingLogin();
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (timer_appLogin != null)
                        {
                            timer_appLogin.Stop();
                        }
                        // Written under "userId". GetUserInfo later writes the profile id under
                        // "userid", which is the key clickGetCode reads.
                        UserInfo.UpdateSettingString("userId", appLoginResult["data"]["userid"].ToString());
                        GetUserInfo();
                    }));
                }   
            };

            timer_60 = new System.Windows.Threading.DispatcherTimer();
            timer_60.Interval = TimeSpan.FromMilliseconds(60000);
            // After 60 s the code is treated as expired. Clearing url_wxLogin makes the next fetch
            // start from scratch, and stopping polling ends scan checks until a refresh.
            timer_60.Tick += async (s, ee) =>
            {
                loginUrl_expire.Visibility = Visibility.Visible;
                url_wxLogin = "";
                Timer_AllStop();
            };

            timer_60_appLogin = new System.Windows.Threading.DispatcherTimer();
            timer_60_appLogin.Interval = TimeSpan.FromMilliseconds(60000);
            // Same expiry handling for the app-scan code. Dropping the cached image forces a new
            // scene on the next appLogin_Loaded.
            timer_60_appLogin.Tick += async (s, ee) =>
            {
                loginUrl_expire_app.Visibility = Visibility.Visible;
                Clear_appLoginQrcode();
                Timer_AllStop_APP();
            };
        }

        private async void Login_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing first leaves url_wxLogin empty, so each load requests a new ticket.
            Clear_wxLoginQrcode();
            loading.Visibility = Visibility.Visible;
            if (url_wxLogin == "" || loginUrl_expire.Visibility == Visibility.Visible)
            {
                loginUrl_expire.Visibility = Visibility.Hidden;
                wxLoginQrcode = await GetWxLoginQrcode();
                // The QR image comes from WeChat's showqrcode page, addressed by the ticket just
                // received.
                string url = "https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=" + wxLoginQrcode["ticket"].ToString();
                System.Diagnostics.Trace.WriteLine("url-------------" + url);
                loginUrl.Source = new BitmapImage(new Uri(url));
                url_wxLogin = url;
                timer_60.Start();
                loginUrl_expire.Visibility = Visibility.Hidden;
            }
            else
            {
                loginUrl.Source= new BitmapImage(new Uri(url_wxLogin));
                loginUrl_expire.Visibility = Visibility.Hidden;
            }
            loading.Visibility = Visibility.Hidden;
            // Polling starts only after wxLoginQrcode is set, so the tick has a ticket to send.
            timer.Start();
            // The app-scan code is rebuilt on every load, whichever tab is selected.
            refreshAppLoginUrl(null, null);
        }

        /// <summary>
        /// Creates or reuses the app-scan code. A new code comes from a sceneCreate request, whose
        /// scene_id is drawn into a local QR image and cached. It is reused when a cached image
        /// exists and the expiry overlay is hidden. It is called from refreshAppLoginUrl and when
        /// the app-scan tab is selected.
        /// </summary>
        private async void appLogin_Loaded(object sender, RoutedEventArgs e)
        {
            loading_app.Visibility = Visibility.Visible;
            if (qrImage_appLogin == null || loginUrl_expire_app.Visibility == Visibility.Visible)
            {
                loginUrl_expire_app.Visibility = Visibility.Hidden;
                JObject param = new JObject();
                param.Add("type", "sceneCreate");
                var appLogin = await RequestApi.ScanLogin(param);
                // This local shadows the field, and the next line copies it into the field for the
                // polling tick.
                var scene_id = appLogin["data"]["scene_id"].ToString();
                this.scene_id = scene_id;
                // The QR encodes the bare scene id text, not an address.
                var source = GetQRCodeImage(scene_id);
                loginUrl_app.Source = source;
                qrImage_appLogin = source;
                timer_60_appLogin.Start();
                loginUrl_expire_app.Visibility = Visibility.Hidden;
            }
            else
            {
                loginUrl_app.Source = qrImage_appLogin;
                loginUrl_expire_app.Visibility = Visibility.Hidden;
            }
            loading_app.Visibility = Visibility.Hidden;
            loginUrl_app.Visibility = Visibility.Visible;
            timer_appLogin.Start();
        }

        /// <summary>
        /// Draws a QR code with error correction level Q at 100 pixels per module. For example, a
        /// version-1 code (21 modules plus a 4-module quiet zone each side) is 2900 pixels square.
        /// GetHbitmap allocates a GDI object that garbage collection does not free, so the handle
        /// goes to CreateEr.DeleteObject before returning.
        /// </summary>
        public ImageSource GetQRCodeImage(string url)
        {
            using (var qrGenerator = new QRCodeGenerator())
            using (var qrCodeData = qrGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q))
            using (var qrCode = new QRCode(qrCodeData))
            using (Bitmap bitmap = qrCode.GetGraphic(100))
            {
                IntPtr ptr = bitmap.GetHbitmap();
                var result = Imaging.CreateBitmapSourceFromHBitmap(ptr, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                CreateEr.DeleteObject(ptr);
                return result;
            }
        }

        /// <summary>
        /// Requests a new WeChat login ticket. The reply must carry "ticket" and "senceid", which
        /// the polling tick reads.
        /// </summary>
        private async System.Threading.Tasks.Task<JObject> GetWxLoginQrcode()
        {
            JObject param = new JObject();
            param.Add("wxappid", "winppt");
            var result = await RequestApi.WxLoginQrcode(param);
            return result;
        }
        /// <summary>
        /// Polled every 4 s. The tick treats an empty openid in the reply as "not scanned yet".
        /// </summary>
        private async System.Threading.Tasks.Task<JObject> GetWxLoginInfo(string ticket,string senceid)
        {
            JObject param = new JObject();
            param.Add("ticket", ticket);
            param.Add("senceid", senceid);
            param.Add("wxappid", "winppt");
            var info = await RequestApi.GetWxLoginInfo(param);
            return info;
        }

        /// <summary>
        /// Completes a WeChat login. openid is sent as the password and unionid as the union id. A
        /// status other than "0" hides the loading overlay and shows descinfo. Otherwise sid and
        /// userId are stored before GetUserInfo runs.
        /// </summary>
        private async void thirdPartyLogin2(string openid, string unionid)
        {
            this._mainWindow.CloseLogin();
            JObject param = new JObject();
            param.Add("authtype", "weixin");
            param.Add("authname", "微信用户");
            param.Add("authpassword", openid);
            param.Add("authunionid", unionid);
            var result = await RequestApi.thirdPartyLogin2(param);
            if (result["status"].ToString() !="0")
            {
                this._mainWindow.CloseLoadingLogin();
                MessageBox.Show(result["descinfo"].ToString());
                return;
            }
            UserInfo.UpdateSettingString("sid", result["sid"].ToString());
            UserInfo.UpdateSettingString("userId", result["userid"].ToString());
            GetUserInfo();
            // Errors from the first-login advertisement are swallowed so they cannot stop a
            // completed login.
            try
            {
                Advertisement.AdFirstLogin(result["isFirstLogin"].ToString());
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs after session values are stored. On status "0" it copies userid, vipendtime and
        /// vipStatus into settings and refreshes MainWindow's login state. The loading overlay
        /// closes whatever the status.
        /// </summary>
        private async void GetUserInfo()
        {
            this._mainWindow.CloseLogin();
            var res = await Login.GetUserInfo();
            string status = res["status"].ToString();
            if (status.Equals("0"))
            {
                UserInfo.UpdateSettingString("userid", res["userid"].ToString());
                UserInfo.UpdateSettingString("vipendtime", res["vipendtime"].ToString());
                UserInfo.UpdateSettingString("vipStatus", res["vipStatus"].ToString());
                this._mainWindow.ChangeLoginStatus();
            }
            this._mainWindow.CloseLoadingLogin();
        }
        //获取手机验证码
        private async void clickGetCode(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Only the trimmed length is checked, so any 11 characters pass.
                if (phoneNumber.Text.Trim().Length == 11)
                {
                    string phone = phoneNumber.Text.Trim();
                    // The code is sent off the UI thread so the countdown starts at once. Errors
                    // are shown through the dispatcher because MessageBox needs the UI thread.
                    System.Threading.Thread sendCodeThread = new System.Threading.Thread(async () =>
                    {
                        try
                        {
                            JObject param = new JObject();
                            param.Add("telephone", phone);
                            param.Add("signname", APP.CompanyZhName);
                            await RequestApi.sendAuthCode(param);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() => MessageBox.Show(ex.Message));
                        }
                    });
                    sendCodeThread.Start();
                    int s = 60;
                    var btn = sender as TextBlock;
                    string btnText = btn.Text.ToString();
                    btn.IsEnabled = false;
                    // Counts down 60 steps of one second each, so the first label reads 59s and
                    // the last reads 0s. The loop ends early once "userid" is non-empty, which
                    // also happens at once if a user is already logged in. The button is then
                    // re-enabled with its original text.
                    for (int i = s - 1; i >= 0; i--)
                    {
                        btn.Text = "重新获取(" + i.ToString() + "s)";
                        if(UserInfo.GetSettingString("userid").Length > 0)
                        {
                            break;
                        }
                        await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    btn.IsEnabled = true;
                    btn.Text = btnText;
                }
                else
                {
                    MessageBox.Show("请输入正确的手机号", "");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private async void clickMobileLogin(object sender, RoutedEventArgs e)
        {
            if (phoneNumber.Text.Trim().Length != 11)
            {
                MessageBox.Show("请输入正确的手机号");
                return;
            }
            // 验证码由服务器在登录时校验
            if (captcha.Text.Trim().Length != 4)
            {
                MessageBox.Show("请输入正确的验证码");
                return;
            }
            // The login panel closes and the loading overlay shows before the request. Every
            // failure path below closes the overlay again.
            this._mainWindow.CloseLogin();
            this._mainWindow.ShowLoadingLogin();
            JObject param = new JObject();
            string phoneNumber_ = phoneNumber.Text.Trim();
            param.Add("name", phoneNumber_);
            param.Add("authname", phoneNumber_);
            param.Add("sex", 0);

            param.Add("authtype", "SMS");
            param.Add("telephone", phoneNumber_);
            param.Add("authpassword", captcha.Text.Trim());
            // The union id is the phone number joined with APP.CompanyName.
            param.Add("authunionid", phoneNumber_ + APP.CompanyName);
            var result = await RequestApi.thirdPartyLogin(param);
            if (result["status"].ToString() != "0")
            {
                this._mainWindow.CloseLoadingLogin();
                MessageBox.Show(result["descinfo"].ToString());
                return;
            }
            APP.UserId = result["userid"].ToString();
            UserInfo.UpdateSettingString("sid", result["sid"].ToString());
            UserInfo.UpdateSettingString("telephone", result["telephone"].ToString());
            // Sets a fixed default avatar address for phone logins.
            UserInfo.UpdateSettingString("userImage", "https://cdn.app.example/dyapp/image/touxiang2.png");
            UserInfo.UpdateSettingString("userId", result["userid"].ToString());
            try
            {
                Advertisement.AdFirstLogin(result["isFirstLogin"].ToString());
            }
            catch (Exception)
            {
            }
            string status = result["status"].ToString();
            if (status.Equals("0"))
            {
                UserInfo.UpdateSettingString("telephone", phoneNumber_);
                // Repeats GetUserInfo's profile fetch inline, without its CloseLogin call.
                var res = await Login.GetUserInfo();
                string status1 = res["status"].ToString();
                if (status1.Equals("0"))
                {
                    UserInfo.UpdateSettingString("userid", res["userid"].ToString());
                    UserInfo.UpdateSettingString("vipendtime", res["vipendtime"].ToString());
                    UserInfo.UpdateSettingString("vipStatus", res["vipStatus"].ToString());
                    this._mainWindow.ChangeLoginStatus();
                }
                this._mainWindow.CloseLoadingLogin();
                phoneNumber.Text = "";
                captcha.Text = "";
                // Stops only the WeChat polling and expiry timers.
                Timer_AllStop();
            }
            else
            {
                this._mainWindow.CloseLoadingLogin();
                MessageBox.Show("登录失败，请联系客服或稍后重试", "");
            }
        }

        /// <summary>
        /// Stops WeChat polling only. timer_60 and the app-scan timers keep running.
        /// </summary>
        private void CloseLogin(object sender, RoutedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }
            loading.Visibility= Visibility.Hidden;
            this._mainWindow.CloseLogin();
        }

        /// <summary>
        /// Stops both WeChat timers and hides the old image while a new ticket is fetched. It then
        /// shows the new code and restarts polling and the 60-second expiry.
        /// </summary>
        private async void refreshLoginUrl(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Timer_AllStop();
            loading.Visibility = Visibility.Visible;
            loginUrl.Visibility = Visibility.Hidden;
            loginUrl_expire.Visibility = Visibility.Hidden;
            wxLoginQrcode = await GetWxLoginQrcode();
            string url = "https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=" + wxLoginQrcode["ticket"].ToString();
            loginUrl.Source = new BitmapImage(new Uri(url));
            url_wxLogin = url;
            loading.Visibility = Visibility.Hidden; 
            loginUrl.Visibility = Visibility.Visible;
            loginUrl_expire.Visibility = Visibility.Hidden;
            timer.Start();
            timer_60.Start();
        }

        private async void refreshAppLoginUrl(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Dropping the cached image forces appLogin_Loaded to create a new scene. That call is
            // async void and is not awaited.
            Timer_AllStop_APP();
            qrImage_appLogin = null;
            appLogin_Loaded(null, null);
        }

        public void Timer_AllStop()
        {
            if (timer!=null)
            {
                timer.Stop();
            }
            if (timer_60 != null)
            {
                timer_60.Stop();
            }
        }
        public void Timer_AllStop_APP()
        {
            if (timer_appLogin != null)
            {
                timer_appLogin.Stop();
            }
            if (timer_60_appLogin != null)
            {
                timer_60_appLogin.Stop();
            }
        }

        /// <summary>
        /// Stops polling but leaves timer_60 running, so the expiry overlay can still appear later.
        /// </summary>
        public void Timer_Stop()
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }
        public void Clear_wxLoginQrcode()
        {
            // A null reply makes the WeChat polling tick return early until a new ticket is
            // fetched.
            wxLoginQrcode = null;
            url_wxLogin = "";
        }
        public void Clear_appLoginQrcode()
        {
            qrImage_appLogin = null;
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem tabItem = control.SelectedItem as TabItem;
            string name = tabItem.Header.ToString();
            // Tabs are matched by their header text. Selecting the app-scan tab shows a new or
            // cached code, and other tabs change nothing.
            if (name == "APP扫码")
            {
                appLogin_Loaded(null, null);
            }
        }
    }
}
