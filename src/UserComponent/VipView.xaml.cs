/*
 * Lets a user pick a membership plan, shows its price and fetches a payment QR code for that plan.
 * On load it reads the stored login and VIP settings through UserInfo to decide whether the
 * lifetime plan gets the newcomer deduction. It then selects the first plan and calls ClickPay,
 * which posts an order, passes the returned order fields to My360Util.LYSDK_Pay and hands the QR
 * text to ToPay for display. The chosen plan is kept in info and selectVipIndex, which the plan,
 * payment-method, refresh and finish handlers read before calling ClickPay or OrderFinish. A
 * one-second timer shows the time left until local midnight.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Web;
using System.IO;
using System.Windows.Threading;
using System.Security;
using System.Runtime.InteropServices;
using Rectangle = System.Windows.Shapes.Rectangle;
using Line = System.Windows.Shapes.Line;
using Brush = System.Windows.Media.Brush;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using RadioButton = System.Windows.Controls.RadioButton;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using welmetix.Utils;
using System.Media;
using System.Windows.Interop;
using welmetix.Models;
using welmetix.Common;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using NAudio.Wave;
using System.Runtime;
using System.Runtime.InteropServices.ComTypes;
using welmetix.Api;
using Microsoft.Win32;
using Image = System.Windows.Controls.Image;
using Application = System.Windows.Application;
using Aliyun.OSS;
using Newtonsoft.Json;

namespace welmetix.UserComponent
{
    /// <summary>
    /// VipView.xaml 的交互逻辑
    /// </summary>
    public partial class VipView : UserControl
    {
        /// <summary>
        /// Created and started in VipView_Loaded; each tick redraws the countdown text blocks.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Plan currently used for ordering: ClickPay reads its promotionPrice, productId and
        /// title, and OrderFinish stores its promotionPrice.
        /// </summary>
        public VipInfoModel info { get; set; }

        public VipViewModel model { get; set; }
        /// <summary>
        /// Copied from the chosen VipInfoModel.index; ClickVip uses it as a position in
        /// VipInfoModels to find the plan again.
        /// </summary>
        public int selectVipIndex { get; set; }

        /// <summary>
        /// Payment method picked by the user: ClickWxCharge sets 0 and ClickZhiCharge sets 1.
        /// </summary>
        public int isWxPay { get; set; }

        /// <summary>
        /// Coupon amount that ClickPay subtracts from the order fee; it is non-zero only for the
        /// lifetime plan when APP.Coupon is set and vipendtime is "0".
        /// </summary>
        public int papuo { get; set; }

        /// <summary>
        /// Counts ClickPay's order requests; only the answer to the latest one is shown.
        /// </summary>
        private int payRequest;

        /// <summary>
        /// Holds the value of Tools.GetTimeStamp(false) taken when the view is constructed.
        /// </summary>
        public int dseconds { get; set; }
        //窗口对象
        MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>()
                    .FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Fixed amount taken off the lifetime plan's displayed price for newcomers, so a
        /// promotionPrice of "199" is shown as 169.
        /// </summary>
        int promotePrice = 30;



        /// <summary>
        /// Only defaults are set here, with WeChat (isWxPay 0) as the initial method; work that
        /// needs settings or the bound model waits for Loaded.
        /// </summary>
        public VipView()
        {
            InitializeComponent();
            model = new VipViewModel();
            isWxPay = 0;
            papuo = 0;
            dseconds = Tools.GetTimeStamp(false);
            Loaded += VipView_Loaded;
        }

        private async void VipView_Loaded(object sender, RoutedEventArgs e)
        {
            // The lifetime plan is flagged as new-user eligible when nobody is logged in or
            // vipStatus is anything but "1"; later branches here and in RefreshVip may overwrite
            // this flag.
            if (UserInfo.GetSettingString("userid") == "" || UserInfo.GetSettingString("userid") == null)
            {
                model.VipLifeModels[0].isNew = "1";
            }
            else
            {
                if (UserInfo.GetSettingString("vipStatus") == "1")
                {
                    model.VipLifeModels[0].isNew = "0";
                }
                else
                {
                    model.VipLifeModels[0].isNew = "1";
                }
            }

            // DataContext is set before priceLife.ItemsSource is read below, and the cast there
            // requires ItemsSource to be an ObservableCollection<VipInfoModel>.
            this.DataContext = model;
            info = model.VipInfoModels[0];
            price.Text = model.VipInfoModels[selectVipIndex].promotionPrice;
            // At this point info still points at VipInfoModels[0], so lastFee is written from the
            // first plan.
            OrderFinish();
            vip.Visibility = Visibility.Visible;
            coupon.Visibility = Visibility.Collapsed;
            var collection = (ObservableCollection<VipInfoModel>)priceLife.ItemsSource;
            collection[0].isChecked = true;


            var data = collection[0];
            info = data;
            selectVipIndex = info.index;
            // Requests a QR for the first plan right away; ClickPay sends no order when no userid
            // is stored, so logged-out users keep the placeholder image.
            ClickPay();

            string ActivityTitle = UserInfo.GetSettingString(Common.APP.ActivityTitle);
            if (info.index == 0)
            {



                // The newcomer deduction applies when vipendtime is "0" or no user is logged in;
                // promotionPrice is parsed as a double and reduced by promotePrice.
                if (UserInfo.GetSettingString("vipendtime") == "0" || UserInfo.GetSettingString("userid") == "" || UserInfo.GetSettingString("userid") == null)
                {
                    price.Text = (double.Parse(model.VipLifeModels[0].promotionPrice) - promotePrice).ToString();
                    model.VipLifeModels[0].isNew = "1";
                }
                else
                {
                    price.Text = data.promotionPrice.ToString();
                    model.VipLifeModels[0].isNew = "0";
                }
            }
            else
            {
                price.Text = data.promotionPrice;
                model.VipLifeModels[0].isNew = "0";
            }



            // 倒计时
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            // Counts down to the next local midnight: at 21:15:30 the span is 2:44:30 and is shown
            // as 02, 44, 30 in both sets of text blocks. The span never exceeds one day, and at
            // exactly midnight it shows 00:00:00 because Days is not displayed.
            _timer.Tick += (s, ee) =>
            {

                DateTime now = DateTime.Now;
                DateTime tomorrow = now.Date.AddDays(1);
                TimeSpan remainingTime = tomorrow - now;

                string hours = remainingTime.Hours.ToString("00");
                string minutes = remainingTime.Minutes.ToString("00");
                string seconds = remainingTime.Seconds.ToString("00");
                hour.Text = hours;
                minute.Text = minutes;
                second.Text = seconds;
                hour2.Text = hours;
                minute2.Text = minutes;
                second2.Text = seconds;
            };
            _timer.Start();

            string userid = UserInfo.GetSettingString("userid");
            // Logged-out users get the newcomer price and activity text immediately, while
            // logged-in users get the same fields from RefreshVip after the server call.
            if (userid == "" || userid == null)
            {
                userName.Text = "您尚未登录";
                vipInfo.Text = "您还不是会员哦！";
                price.Text = (double.Parse(model.VipLifeModels[0].promotionPrice) - promotePrice).ToString();
                model.VipLifeModels[0].payPrice = price.Text;
                model.VipLifeModels[0].isNew = "1";
                chargeActivity.Text = ActivityTitle + "新人终身会员限时优惠" + info.discount + "+" + promotePrice.ToString() + "元";
            }
            else
            {
                RefreshVip();
            }
        }

        /// <summary>
        /// Fetches payment info, stores userid, vipendtime and vipStatus when the response status
        /// is "0", then redraws the name, VIP line, price and activity text from the stored
        /// settings. Callers cannot await this async void method, so it can overwrite the price
        /// after VipView_Loaded has set it.
        /// </summary>
        public async void RefreshVip()
        {

            string ActivityTitle = UserInfo.GetSettingString(Common.APP.ActivityTitle);
            JObject user;
            user = await RequestApi.getPaymentInfo();
            // A null response or a non-zero status leaves the stored settings unchanged, and the
            // display below is built from them.
            if (user != null)
            {
                string statu = user["status"].ToString();
                if (statu.Equals("0"))
                {
                    UserInfo.UpdateSettingString("userid", user["userid"].ToString());
                    UserInfo.UpdateSettingString("vipendtime", user["vipendtime"].ToString());
                    UserInfo.UpdateSettingString("vipStatus", user["vipStatus"].ToString());
                }
            }
            // Shows the first non-empty value among userName, telephone and userid (prefixed with
            // 用户), and otherwise the not-logged-in text.
            if (UserInfo.GetSettingString("userName").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("userName");
            }
            else
            {
                if (UserInfo.GetSettingString("telephone").Length > 0)
                {
                    userName.Text = UserInfo.GetSettingString("telephone");
                }
                else
                {
                    if (UserInfo.GetSettingString("userid").Length > 0)
                    {
                        userName.Text = "用户" + UserInfo.GetSettingString("userid");
                    }
                    else
                    {
                        userName.Text = "您尚未登录";
                    }
                }
            }

            if (UserInfo.GetSettingString("vipStatus") == "1")
            {
                model.VipLifeModels[0].isNew = "0";
                price.Text = model.VipLifeModels[0].promotionPrice.ToString();
                model.VipLifeModels[0].payPrice = price.Text;
                // vipendtime is read as a date whose year comes before the first '-'; a year part
                // above 2100, e.g. 2150, gets the lifetime label, and any other value is printed
                // as stored.
                string[] nums = UserInfo.GetSettingString("vipendtime").Split('-');
                int year = Convert.ToInt32(nums[0]);
                if (year > 2100)
                {
                    vipInfo.Text = "会员：终身会员";
                }
                else
                {
                    string endtime = UserInfo.GetSettingString("vipendtime").ToString();
                    vipInfo.Text = "会员：" + endtime;
                }
                chargeActivity.Text = ActivityTitle + "终身会员限时优惠" + model.VipLifeModels[0].discount + "元";
            }
            else
            {
                // Non-members get the same newcomer price as in VipView_Loaded: promotionPrice
                // minus promotePrice.
                vipInfo.Text = "您还不是会员哦！";
                price.Text = (double.Parse(model.VipLifeModels[0].promotionPrice) - promotePrice).ToString();
                model.VipLifeModels[0].payPrice = price.Text;
                model.VipLifeModels[0].isNew = "1";
                chargeActivity.Text = ActivityTitle + "新人终身会员限时优惠" + model.VipLifeModels[0].discount + "+" + promotePrice.ToString() + "元";
            }
            // With no userid there is nothing to order, so the placeholder image replaces the QR
            // area.
            if (UserInfo.GetSettingString("userid").Trim().Length == 0)
            {
                erImage.Source = new BitmapImage(new Uri("../Assets/Images/Vip/ercode.png", UriKind.Relative));
            }
        }

        private void ClickWechatPay(object sender, RoutedEventArgs e)
        {
        }

        private void ClickAliPay(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Brings the QR area in line with the login state: the placeholder image when no userid is
        /// stored, otherwise a new order QR through ClickPay.
        /// </summary>
        public void LoadUserInfo()
        {
            if (UserInfo.GetSettingString("userid") == "" || UserInfo.GetSettingString("userid") == null)
            {
                erImage.Source = new BitmapImage(new Uri("../Assets/images/Vip/ercode.png", UriKind.Relative));

            }
            else
            {
                ClickPay();
            }
        }

        /// <summary>
        /// Looks the plan up by position, so it relies on each plan's index matching its place in
        /// VipInfoModels.
        /// </summary>
        private void ClickVip(object sender, RoutedEventArgs e)
        {

            info = model.VipInfoModels[selectVipIndex];
            ClickPay();

        }


        /// <summary>
        /// The checked button's DataContext becomes info and a new order QR is requested. The
        /// displayed price then follows the same newcomer rule as VipView_Loaded, with 30 deducted
        /// from the lifetime plan for newcomers.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as FrameworkElement;
            var data = radioButton.DataContext as VipInfoModel;
            info = data;
            selectVipIndex = info.index;
            ClickPay();

            if (model.VipLifeModels.Contains(info))
            {
                if (UserInfo.GetSettingString("vipendtime") == "0" || UserInfo.GetSettingString("userid") == "" || UserInfo.GetSettingString("userid") == null)
                {
                    price.Text = (double.Parse(data.promotionPrice) - promotePrice).ToString();

                }
                else
                {
                    price.Text = data.promotionPrice.ToString();

                }
            }
            else
            {
                price.Text = data.promotionPrice.ToString();
            }

        }

        /// <summary>
        /// Records the fee and refreshes user info before asking the main window to close this
        /// view.
        /// </summary>
        private void ClickFinish(object sender, MouseButtonEventArgs e)
        {

            OrderFinish();
            _mainWindow.CloseVip();
        }

        /// <summary>
        /// Stores the current plan's promotionPrice as lastFee, then calls Login.GetUserInfo.
        /// </summary>
        public void OrderFinish()
        {
            UserInfo.UpdateSettingString("lastFee", info.promotionPrice.ToString());
            Login.GetUserInfo();
        }
        private void ClickRefresh(object sender, MouseButtonEventArgs e)
        {
            // Without a userid this closes the view and opens the login popup; otherwise it
            // requests a new QR for the current plan.
            if (UserInfo.GetSettingString("userid").Trim().Length == 0)
            {
                _mainWindow.CloseVip();
                _mainWindow.ShowLoginPopup(null, null);
            }
            else
            {
                ClickPay();
            }
        }

        private void ClickClose(object sender, MouseButtonEventArgs e)
        {
            // While vipendtime is "0", closing swaps to the coupon panel instead of leaving; in
            // both cases OrderFinish runs afterwards.
            if (UserInfo.GetSettingString("vipendtime") == "0")
            {
                vip.Visibility = Visibility.Collapsed;
                coupon.Visibility = Visibility.Visible;
            }
            else
            {
                _mainWindow.CloseVip();
            }

            OrderFinish();
        }

        private void ClickWxCharge(object sender, RoutedEventArgs e)
        {
            // Updates both selection icons and requests a new QR for the current plan.
            isWxPay = 0;
            wechatChecked.Source = new BitmapImage(new Uri("../Assets/Images/Vip/selected.png", UriKind.Relative));
            alipayChecked.Source = new BitmapImage(new Uri("../Assets/Images/Vip/unSelect.png", UriKind.Relative));
            ClickPay();
        }
        private void ClickZhiCharge(object sender, RoutedEventArgs e)
        {
            isWxPay = 1;
            wechatChecked.Source = new BitmapImage(new Uri("../Assets/Images/Vip/unSelect.png", UriKind.Relative));
            alipayChecked.Source = new BitmapImage(new Uri("../Assets/Images/Vip/selected.png", UriKind.Relative));
            ClickPay();
        }

        /// <summary>
        /// Builds an order for the current plan and requests a payment QR only when a userid is
        /// stored. The fee is the integer promotionPrice minus papuo: a lifetime plan at "199" with
        /// APP.Coupon "30" and vipendtime "0" gives 169, while the same plan for a user whose
        /// vipendtime is not "0" gives 199.
        /// </summary>
        private async void ClickPay()
        {
            if (APP.Coupon != "" && UserInfo.GetSettingString("vipendtime") == "0")
            {
                if (info.title == "终身会员")
                {
                    papuo = Tools.GetInt(APP.Coupon);
                }
                else
                {
                    papuo = 0;
                }
            }
            else
            {
                papuo = 0;
            }
            JObject jObject = new JObject();

            int fee = Tools.GetInt(info.promotionPrice) - papuo;
            jObject.Add("fee", fee.ToString());

            // The fee goes as a string, along with neednotifyadd set to 1 and productName carrying
            // the plan's productId.
            jObject.Add("neednotifyadd", 1);
            jObject.Add("productName", info.productId);

            if (UserInfo.GetSettingString("userid").Length > 0)
            {

                JObject orderRes;
                int request = ++payRequest;
                orderRes = await RequestApi.LianYunOrderPay(jObject);
                if (request != payRequest)
                {
                    // A later plan or payment method was chosen meanwhile: its answer is shown.
                    return;
                }
                if (orderRes != null)
                {
                    // Only a status of "0" goes on to LYSDK_Pay, with dwAmount parsed as uint, and
                    // a QR is shown only when nErrno is 0; otherwise the old QR, which belongs to
                    // the previous plan or method, is cleared and the failure is shown.
                    if (orderRes["status"].ToString().Equals("0"))
                    {
                        JObject data = (JObject)orderRes["data"];
                        string wszOrderId = data["wszOrderId"].ToString();
                        string dwAmount = data["dwAmount"].ToString();
                        string wszUserId = data["wszUserId"].ToString();
                        string wszProductId = data["wszProductId"].ToString();
                        string wszProductName = info.title;
                        My360Util.OderResponse2 LYSDK_Pay = My360Util.LYSDK_Pay(wszOrderId, uint.Parse(dwAmount), wszUserId, wszProductId, wszProductName);
                        if (LYSDK_Pay.nErrno == 0)
                        {
                            string code_url = LYSDK_Pay.wszQrCode;
                            ToPay(code_url);
                            return;
                        }

                    }
                }
                // A null response or a failed order is reported with a growl, and the old QR is
                // cleared.
                erImage.Source = null;
                HandyControl.Controls.Growl.Info("获取支付二维码失败", "");
            }
        }

        /// <summary>
        /// The old image is cleared first, so an old code never stays visible; code_url is rendered
        /// through CreateEr.Create only when a userid is stored, and if that throws, the image
        /// stays empty and the failure is shown.
        /// </summary>
        private void ToPay(string code_url)
        {
            erImage.Source = null;
            if (UserInfo.GetSettingString("userid").Length > 0)
            {
                try
                {
                    erImage.Source = CreateEr.Create(code_url);
                }
                catch (Exception)
                {
                    HandyControl.Controls.Growl.Info("获取支付二维码失败", "");
                }
            }
        }
        /// <summary>
        /// 显示权益对比界面
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mainWindow.ShowEquityPopup();
        }

        private void ShowVipRights(object sender, MouseButtonEventArgs e)
        {
            _mainWindow.ShowVipRight();
        }
        /// <summary>
        /// 关闭会员界面
        /// </summary>
        private void Close(object sender, MouseButtonEventArgs e)
        {
            _mainWindow.CloseVip();
        }
        /// <summary>
        /// 跳转到优惠券
        /// </summary>
        private void UserCoupon(object sender, MouseButtonEventArgs e)
        {
            // Hides the coupon panel that ClickClose shows and returns to the plan panel.
            vip.Visibility = Visibility.Visible;
            coupon.Visibility = Visibility.Collapsed;
        }

    }


    /// <summary>
    /// P/Invoke declarations for user32: ClientToScreen converts a point in hWnd's client area to
    /// screen coordinates in place, and MoveWindow sets a window's position and size.
    /// </summary>
    internal static class Win32
    {
        /// <summary>
        /// The sequential layout of two ints matches the native POINT struct, so it can be passed
        /// by ref.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }

            /// <summary>
            /// Converts WPF's double coordinates with Convert.ToInt32, which rounds halves to even:
            /// 2.5 becomes 2 and 3.5 becomes 4.
            /// </summary>
            public POINT(Point pt) : this(Convert.ToInt32(pt.X), Convert.ToInt32(pt.Y)) { }
        }

        [DllImport("user32.dll")]
        internal static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);
        [DllImport("user32.dll")]
        internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }
}
