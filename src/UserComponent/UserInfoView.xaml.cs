/*
 * A WPF account panel that shows the signed-in user's profile and VIP state, their consumption
 * records, an invoice view and a feedback form, one at a time under four radio-button tabs.
 * FlushUserInfo asks the server for payment info, writes the answer into stored settings through
 * UserInfo, and then initUserInfo reads those settings back into the text fields. Each tab handler
 * shows one content panel and collapses the others. Closing, logging out and the coupon button go
 * through the MainWindow found when the control is created, and PreInvoice saves the record it was
 * clicked on in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using welmetix.Api;
using welmetix.Models;
using welmetix.Utils;
using Newtonsoft.Json.Linq;

namespace welmetix.UserComponent
{
    /// <summary>
    /// UserInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoView : UserControl
    {
        /// <summary>
        /// Static, so the record chosen through PreInvoice is shared by every instance of this
        /// view.
        /// </summary>
        static RecordsOfConsumptionModle recordsOfConsumptionModle;
        List<RecordsOfConsumptionModle> recordsOfConsumptionList = new List<RecordsOfConsumptionModle>();

        /// <summary>
        /// Field initialisers run before the constructor body, so this lookup takes the first open
        /// MainWindow at creation time, or null if there is none.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public UserInfoView()
        {
            InitializeComponent();
            // Opens the profile tab at construction, which also starts a server refresh if userId
            // has no text yet.
            RadioButton1_Checked(null, null);
            this.Loaded += UserInfoView_Loaded;
        }

        private void UserInfoView_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void initUserInfo()
        {
            // The display name falls back in order: stored user name, then telephone, then the
            // fixed prefix followed by the user id.
            if (UserInfo.GetSettingString("userName").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("userName");
            }
            else if(UserInfo.GetSettingString("telephone").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("telephone");
            }
            else
            {
                userName.Text = "用户" + UserInfo.GetSettingString("userid");
            }
            // userId is only overwritten when an id is stored, so otherwise it keeps its current
            // text.
            if (UserInfo.GetSettingString("userid").Length>0)
            {
                userId.Text = UserInfo.GetSettingString("userid");
            }


            // The super-VIP flag is checked first and wins over the ordinary VIP status.
            if (UserInfo.GetSettingString("isinsvip") == "1")
            {
                vipInfo.Text = "超级会员：" + UserInfo.GetSettingString("svipendtime");
                vipSignImage.Visibility = Visibility.Visible;
            }
            else if(UserInfo.GetSettingString("vipStatus") == "1")
            {
                // The first four characters of vipendtime are read as a year; an end year 40 years
                // past the current one shows lifetime membership, while one 5 years ahead shows
                // the stored end time.
                if (Int32.Parse(UserInfo.GetSettingString("vipendtime").ToString().Substring(0, 4)) - DateTime.Now.Year > 30)
                {
                    vipInfo.Text = "会员日期：终身会员";
                }
                else
                {
                    vipInfo.Text = "会员日期：" + UserInfo.GetSettingString("vipendtime");
                }
                vipSignImage.Visibility = Visibility.Visible;
            }
            else
            {
                vipInfo.Text = "您还不是VIP会员，充值会员享特权";
                vipSignImage.Visibility = Visibility.Collapsed;
            }
           

        }

        /// <summary>
        /// Runs each time the consumption tab opens, so the list is fetched again rather than
        /// cached.
        /// </summary>
        public async void initRecordsOfConsumption()
        {
            JObject response = await RequestApi.getBills();

            // A new local list, which shadows the field; it is only stored in the field after the
            // grid has been pointed at it.
            List<RecordsOfConsumptionModle> recordsOfConsumptionList = new List<RecordsOfConsumptionModle>();
            // A history that is an empty string shows the placeholder panel instead of the record
            // list.
            if (response["history"].ToString() == "")
            {
                chooseOneOfTheConsumptionRecords.Visibility = Visibility.Visible;
                visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Each history entry becomes one model built from its six string fields, in the
                // constructor's argument order.
                foreach (JObject record in response["history"])
                {
                    RecordsOfConsumptionModle recordsOfConsumptionModle = new RecordsOfConsumptionModle(record["description"].ToString(), record["time"].ToString(),record["userid"].ToString(), record["fee"].ToString(), record["tradeno"].ToString(), record["type"].ToString());
                    recordsOfConsumptionList.Add(recordsOfConsumptionModle);
                }
                recordsOfConsumption.ItemsSource = recordsOfConsumptionList;

                // ItemsSource already points at the new list here, so clearing the old one does
                // not empty what is on screen.
                this.recordsOfConsumptionList.Clear();
                this.recordsOfConsumptionList = recordsOfConsumptionList;
                chooseOneOfTheConsumptionRecords.Visibility = Visibility.Collapsed;
                visibilityRecordsOfConsumption.Visibility = Visibility.Visible;
            }
         }

        #region 选项卡
        /// <summary>
        /// Each tab handler checks its own radio button, so calling it directly from code, as the
        /// constructor does, keeps the menu in step with the shown panel.
        /// </summary>
        public void RadioButton1_Checked(object sender, RoutedEventArgs e)
        {
            if (userId.Text == "")
            {
                FlushUserInfo();
            }
            userInfoMenu1.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Visible;
            visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Collapsed;
            visibilityInvoice.Visibility = Visibility.Collapsed;
            visibilityAboutUs.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 消费记录
        /// </summary>
        public void RadioButton2_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu2.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Collapsed;
            visibilityRecordsOfConsumption.Visibility = Visibility.Visible;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Collapsed;
            visibilityInvoice.Visibility = Visibility.Collapsed;
            visibilityAboutUs.Visibility = Visibility.Collapsed;
            // The panel becomes visible before the request finishes, and initRecordsOfConsumption
            // may swap it for the placeholder once the answer arrives.
            initRecordsOfConsumption();
        }
        /// <summary>
        /// 发票记录
        /// </summary>
        public void RadioButton3_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu3.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Collapsed;
            visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Collapsed;
            visibilityInvoice.Visibility = Visibility.Visible;
            visibilityAboutUs.Visibility = Visibility.Collapsed;
            currentVersion.Text = "1.1.0";
            
        }
        /// <summary>
        /// 意见反馈
        /// </summary>
        public void RadioButton4_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu4.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Collapsed;
            visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Collapsed;
            visibilityInvoice.Visibility = Visibility.Collapsed;
            visibilityAboutUs.Visibility = Visibility.Visible;
            

        }
        #endregion
        private void CloseShowUserInfoPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseUserInfo();
        }

        /// <summary>
        /// The panel is closed before the main window's logout runs.
        /// </summary>
        private void LoginOut(object sender, MouseButtonEventArgs e)
        {
            _mainWindow.CloseUserInfo();
            _mainWindow.LoginOut(null,null);
            
        }

        private void copyUserId(object sender, RoutedEventArgs e)
        {
            Clipboard.SetDataObject(userId.Text);
        }

        /// <summary>
        /// FlushUserInfo is async void and is not awaited, so the countdown starts at once while
        /// the request is still in flight.
        /// </summary>
        private async void FlushVipInfo(object sender, RoutedEventArgs e)
        {
            int secondsRemaining = 5;
            FlushUserInfo();
            // With secondsRemaining at 5, the label shows 4s, 3s, 2s, 1s, 0s at one-second steps,
            // about five seconds in all, and then gets its caption back.
            for (int i = secondsRemaining - 1; i >= 0; i--)
            {
                // 显示时修改为显示倒计时和剩余文本
                flushVip.Content = i.ToString() + "s";
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            flushVip.Content = "刷新会员";

        }
      
        public async void FlushUserInfo()
        {
            JObject response = await RequestApi.getPaymentInfo();
            string status = response["status"].ToString();
            // Only a status of "0" updates the stored values; any other status leaves them as they
            // were.
            if (status.Equals("0"))
            {
                UserInfo.UpdateSettingString("userid", response["userid"].ToString());
                UserInfo.UpdateSettingString("vipendtime", response["vipendtime"].ToString());
                UserInfo.UpdateSettingString("vipStatus", response["vipStatus"].ToString());


                // Any vipendtime other than "0" hides the main window's coupon button.
                if (response["vipendtime"].ToString() != "0")
                {
                    _mainWindow.couponBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _mainWindow.couponBtn.Visibility = Visibility.Visible;
                }


            }
            // Runs whatever the status was, so the fields always show the current stored settings.
            initUserInfo();
            _mainWindow.ChangeLoginStatus();
        }

        /// <summary>
        /// Opens the invoice panel the same way the third tab does, then remembers which
        /// consumption record was clicked.
        /// </summary>
        private void PreInvoice(object sender, RoutedEventArgs e)
        {
            userInfoMenu3.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Collapsed;
            visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Collapsed;
            visibilityInvoice.Visibility = Visibility.Visible;
            visibilityAboutUs.Visibility = Visibility.Collapsed;


            // The clicked element's DataContext is the record bound to that row; if it is another
            // type, the field is set to null.
            recordsOfConsumptionModle = (sender as FrameworkElement).DataContext as RecordsOfConsumptionModle;
            

        }

        /// <summary>
        /// Going back to the records tab also fetches the bill list again.
        /// </summary>
        private void OneOfTheConsumptionRecordsForInvoice(object sender, RoutedEventArgs e)
        {
            RadioButton2_Checked(null,null);
        }

        private async void SendAdvice(object sender, MouseButtonEventArgs e)
        {
            _mainWindow.ShowLoading();
            // The request body has five keys; the contact value is taken from the feedbackTitle
            // box.
            JObject json = new JObject();
            json.Add("title", "意见反馈");
            json.Add("type", "");
            json.Add("advice", feedbackContent.Text);
            json.Add("contact", feedbackTitle.Text);
            json.Add("url", "");
            JObject obj = await RequestApi.SendAdvice(json);
            // Only an "info" value of exactly "success" counts as sent; the loading overlay is
            // closed in both branches before the message box appears.
            if (obj["info"].ToString() == "success")
            {
                _mainWindow.CloseLoading();
                MessageBox.Show("反馈已提交！", "");
                // The inputs are cleared only on success, so a failed submission keeps the text
                // for another try.
                feedbackContent.Text = "";
                feedbackTitle.Text = "";
            }
            else
            {
                _mainWindow.CloseLoading();
                MessageBox.Show("反馈提交失败！", "");
            }
        }
    }
}
