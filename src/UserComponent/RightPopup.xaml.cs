/*
 * Side panel whose mouse-over handlers open and close four WPF popups, while two click handlers
 * ask the MainWindow to show the rights popup and the feedback popup. Each popup has its own show
 * handler and close handler, and the popups share no state with each other.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace welmetix.UserComponent
{
    public partial class RightPopup : UserControl
    {
        /// <summary>
        /// Looked up once when the control is constructed; the two click handlers depend on it.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public RightPopup()
        {
            InitializeComponent();
        }
        //显示公众号弹窗
        private void ShowWechatPublicAccountPopup(object sender, MouseEventArgs e)
        {
            // Closing before opening makes an already open popup close and open again, where
            // setting true alone would change nothing. The other show handlers repeat this
            // pattern.
            showWechatPublicAccountPopup.IsOpen = false;
            showWechatPublicAccountPopup.IsOpen = true;
        }
        //关闭公众号弹窗
        private void CloseShowWechatPublicAccountPopup(object sender, MouseEventArgs e)
        {
            showWechatPublicAccountPopup.IsOpen = false;
        }
        //显示服务电话号码
        private void ShowServePhoneNumberPopup(object sender, MouseEventArgs e)
        {
            showServePhoneNumberPopup.IsOpen = false;
            showServePhoneNumberPopup.IsOpen = true;
        }
        //关闭服务电话号码弹窗
        private void CloseShowServePhoneNumberPopup(object sender, MouseEventArgs e)
        {
            showServePhoneNumberPopup.IsOpen = false;
        }
        //显示服务微信弹窗
        private void ShowServeWechatPopup(object sender, MouseEventArgs e)
        {
            showServeWechatPopup.IsOpen = false;
            showServeWechatPopup.IsOpen = true;
        }
        //关闭服务微信弹窗
        private void CloseShowServeWechatPopup(object sender, MouseEventArgs e)
        {
            showServeWechatPopup.IsOpen = false;
        }
        //显示手机APP
        private void ShowServeMobileAppPopup(object sender, MouseEventArgs e)
        {
            showServeMobileAppPopup.IsOpen = false;
            showServeMobileAppPopup.IsOpen = true;
        }
        //关闭手机APP
        private void CloseShowServeMobileAppPopup(object sender, MouseEventArgs e)
        {
            showServeMobileAppPopup.IsOpen = false;
        }

        //打开版权和隐私声明
        private void ShowRightsPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.ShowRightsPopup();
        }


        /// <summary>
        /// Delegates to MainWindow, like the rights handler above.
        /// </summary>
        private void ShowReportPopup(object sender, MouseButtonEventArgs e)
        {
            //打开反馈窗
            _mainWindow.ShowReportPopup();
        }
    }
}
