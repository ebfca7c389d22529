/*
 * Collects a feedback report with text, contact details and up to three optional pictures, then
 * posts it through RequestApi.SendAdvice. Each picture slot lets the user pick a PNG or JPG,
 * uploads it to Aliyun OSS on a background task, previews the returned URL and stores it in the
 * matching Picture_N field. Report reads those three fields, joins the filled ones with CRLF, and
 * sends them with the text as one JSON object. The hosting MainWindow owns the loading indicator
 * and the popup's visibility, so this control calls back into it to show, hide and close.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using welmetix.Api;
using welmetix.Common;
using welmetix.Utils;

namespace welmetix.UserComponent
{
    public partial class ReportPopup : UserControl
    {
        /// <summary>
        /// Uploaded URL for each slot. An empty string means the slot has no picture, and that is
        /// exactly what Report tests for.
        /// </summary>
        private string Picture_1 = "";
        private string Picture_2 = "";
        private string Picture_3 = "";

        /// <summary>
        /// Resolved once at construction as the first open MainWindow; every handler here goes
        /// through it.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public ReportPopup()
        {
            InitializeComponent();
            this.Loaded += ReportPopup_Loaded;
        }

        /// <summary>
        /// Runs each time the control is loaded, so a reopened popup starts blank: the slots are
        /// cleared, the placeholder images are restored, and the main window's loading indicator is
        /// hidden.
        /// </summary>
        private void ReportPopup_Loaded(object sender, RoutedEventArgs e)
        {
            Picture_1 = "";
            Picture_2 = "";
            Picture_3 = "";
            reportContent.Text = "";
            contactInformation.Text = "";
            picture_1.Source = new BitmapImage(new Uri(@"../Assets/Images/Popup/+.png", UriKind.Relative));
            picture_2.Source = new BitmapImage(new Uri(@"../Assets/Images/Popup/+.png", UriKind.Relative));
            picture_3.Source = new BitmapImage(new Uri(@"../Assets/Images/Popup/+.png", UriKind.Relative));
            _mainWindow.CloseLoading();
        }

        //关闭
        private void CloseReportPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseReportPopup();
        }

        private async void SelectPicture_1(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Title = APP.AppName + "-选择图片";
            ofd.RestoreDirectory = true;
            ofd.Multiselect = false;
            ofd.Filter = "选择图片|*.png;*.jpg";

            bool? result = ofd.ShowDialog();
            if (result != true)
            {
                return;
            }

            string path = ofd.FileName;
            // The extension is the text after the last dot. For example, C:\img\cat.v2.jpg gives
            // the file name cat.v2.jpg and the extension jpg.
            string fileName = path.Substring(path.LastIndexOf("\\") + 1);
            string fileName_new = fileName.Split('.')[0];
            string fileEXT = fileName.Split('.').Last();
            var dt = DateTime.Now;
            Uri uri = null;
            // The upload runs off the UI thread. The await resumes on the UI thread, which is
            // needed before the preview image Source is set below.
            await Task.Run(() =>
            {
                // The object key is web2/music/year/month/day/ followed by the user id, the
                // current Unix milliseconds and the extension. Month and day are not zero-padded.
                uri = AliyunOssUtil.upload("web2/music/" + dt.Year + "/" + dt.Month + "/" + dt.Day + "/" + APP.UserId + DateTimeOffset.Now.ToUnixTimeMilliseconds() + "." + fileEXT, path);
            });
            picture_1.Source = new BitmapImage(uri);
            Picture_1 = uri.ToString();
        }

        private async void SelectPicture_2(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Title = APP.AppName + "-选择图片";
            ofd.RestoreDirectory = true;
            ofd.Multiselect = false;
            ofd.Filter = "选择图片|*.png;*.jpg";

            bool? result = ofd.ShowDialog();
            if (result != true)
            {
                return;
            }

            string path = ofd.FileName;
            string fileName = path.Substring(path.LastIndexOf("\\") + 1);
            string fileName_new = fileName.Split('.')[0];
            string fileEXT = fileName.Split('.').Last();
            var dt = DateTime.Now;
            Uri uri = null;
            await Task.Run(() =>
            {
                uri = AliyunOssUtil.upload("web2/music/" + dt.Year + "/" + dt.Month + "/" + dt.Day + "/" + APP.UserId + DateTimeOffset.Now.ToUnixTimeMilliseconds() + "." + fileEXT, path);
            });
            picture_2.Source = new BitmapImage(uri);
            Picture_2 = uri.ToString();
        }

        private async void SelectPicture_3(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Title = APP.AppName + "-选择图片";
            ofd.RestoreDirectory = true;
            ofd.Multiselect = false;
            ofd.Filter = "选择图片|*.png;*.jpg";

            bool? result = ofd.ShowDialog();
            if (result != true)
            {
                return;
            }

            string path = ofd.FileName;
            string fileName = path.Substring(path.LastIndexOf("\\") + 1);
            string fileName_new = fileName.Split('.')[0];
            string fileEXT = fileName.Split('.').Last();
            var dt = DateTime.Now;
            Uri uri = null;
            await Task.Run(() =>
            {
                uri = AliyunOssUtil.upload("web2/music/" + dt.Year + "/" + dt.Month + "/" + dt.Day + "/" + APP.UserId + DateTimeOffset.Now.ToUnixTimeMilliseconds() + "." + fileEXT, path);
            });
            picture_3.Source = new BitmapImage(uri);
            Picture_3 = uri.ToString();
        }

        private async void Report(object sender, RoutedEventArgs e)
        {
            // Both text boxes must hold non-whitespace text; otherwise a message is shown and
            // nothing is sent.
            if (reportContent.Text.Trim() == "") { MessageBox.Show("请输入反馈内容！"); return; }
            if (contactInformation.Text.Trim() == "") { MessageBox.Show("请留下您的联系方式！"); return; }
            _mainWindow.ShowLoading();
            string images = "";
            // Filled slots are joined with CRLF between them. Slots 1 and 2 give P1\r\nP2, slots 2
            // and 3 give P2\r\nP3, slots 1 and 3 give P1\r\nP3, and all three give P1\r\nP2\r\nP3.
            if (Picture_1 != "")
            {
                images = Picture_1 + "\r\n";
            }
            if (Picture_2 != "" && Picture_3 != "")
            {
                images += Picture_2 + "\r\n";
            }
            if (Picture_2 != "" && Picture_3 == "")
            {
                images += Picture_2;
            }
            if (Picture_3 != "")
            {
                images += Picture_3;
            }
            var jsonObject = new JObject();
            jsonObject.Add("title", "意见反馈");
            jsonObject.Add("type", "");
            jsonObject.Add("advice", reportContent.Text);
            jsonObject.Add("contact", contactInformation.Text);
            jsonObject.Add("url", images);
            var result = await RequestApi.SendAdvice(jsonObject);
            // Only an info value of exactly success counts as accepted. In that case the loading
            // indicator is hidden, a confirmation is shown and the popup is closed.
            if (result["info"].ToString() == "success")
            {
                _mainWindow.CloseLoading();
                MessageBox.Show("举报已提交！", "");
                _mainWindow.CloseReportPopup();
            }
            else
            {
                // On any other reply the popup stays open with the entered text kept, so the user
                // can resubmit.
                _mainWindow.CloseLoading();
                MessageBox.Show("举报提交失败！", "");
            }
        }

    }
}
