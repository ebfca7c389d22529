using welmetix.Api;
using welmetix.Common;
using welmetix.Models;
using welmetix.UserComponent;
using welmetix.Utils;
using welmetix.Views;
using HandyControl.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ContentControl = System.Windows.Controls.ContentControl;
using Frame = System.Windows.Controls.Frame;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using RadioButton = System.Windows.Controls.RadioButton;
using Timer = System.Threading.Timer;
using Window = System.Windows.Window;

namespace welmetix
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private WorkSpace workSpace;
        private CreateDocument createDocument;
        private CreateText createText;
        private CreateOutline createOutline;
        private CreateTemplate createTemplate;
        private Template template;
        private Material material;
        private PptTools pptTools;
        private Works works;
        private YearEnd yearEnd;

        private UserInfoView userInfoView;
        private VipView vipView;
        private LoginView loginView;
        private PayRQCodePopup payRQCodePopup;
        private AdornerLayer adornerLayer;

        private OverlayAdorner adornerLogin;
        private OverlayAdorner adornerEquity;
        private OverlayAdorner adornerVip;
        private OverlayAdorner adornerLoading;
        private OverlayAdorner adornerLoadingLogin;
        private OverlayAdorner adornerLoadingUpload;
        private OverlayAdorner adornerLoadingSave;
        private OverlayAdorner adornerUserInfo;
        private OverlayAdorner adornerUpdateMandatory;
        private OverlayAdorner adornerRights;
        private OverlayAdorner adornerReport;
        private OverlayAdorner adornerPayRQCode;

        public ObservableCollection<TemplateModel> templateList { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateTypeModel> templateTypeList { get; set; } = new ObservableCollection<TemplateTypeModel>();
        public ObservableCollection<TemplateModel> templateType1List { get; set; } = new ObservableCollection<TemplateModel>();


        private VipRightView vipRight;
        private OverlayAdorner adornerVipRight;

        public static MainWindow Instance { get; private set; }
        public MainWindow()
        {
            InitializeComponent();
            Instance = this;
            GetControl();
            this.DataContext = new CommonViewModel();
            this.Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            My360Util.LYSDK_Init();
            workSpace = new WorkSpace();
            createDocument = new CreateDocument();
            createText = new CreateText();
            createOutline = new CreateOutline();
            createTemplate = new CreateTemplate();
            template = new Template();
            material = new Material();
            pptTools = new PptTools();
            works = new Works();
            yearEnd = new YearEnd();

            userInfoView = new UserInfoView();
            payRQCodePopup = new PayRQCodePopup();

            vipView = new VipView();
            loginView = new LoginView();

            adornerRights = new OverlayAdorner(root, new RightsPopup());
            adornerLayer = AdornerLayer.GetAdornerLayer(root);

            adornerPayRQCode = new OverlayAdorner(root, payRQCodePopup);
            adornerLogin = new OverlayAdorner(root, loginView);
            adornerEquity = new OverlayAdorner(root, new Equity());
            adornerVip = new OverlayAdorner(root, vipView);
            adornerLoadingLogin = new OverlayAdorner(root, new LoadingLogin());
            adornerLoadingUpload = new OverlayAdorner(root, new LoadingUpload());
            adornerLoadingSave = new OverlayAdorner(root, new LoadingSave());
            adornerLoading = new OverlayAdorner(root, new Loading());
            adornerUserInfo = new OverlayAdorner(root, userInfoView);
            adornerUpdateMandatory = new OverlayAdorner(root, new Update_Mandatory());
            adornerRights = new OverlayAdorner(root, new RightsPopup());
            adornerReport = new OverlayAdorner(root, new ReportPopup());
            vipRight = new VipRightView();
            adornerVipRight = new OverlayAdorner(root, vipRight);
            checkedMenu_1();

            userInfoView.FlushUserInfo();
            Console.WriteLine("Vipstatus:" + UserInfo.GetSettingString("vipStatus"));
            ChangeLoginStatus();

            this.JBImage.Visibility = Visibility.Visible;
            HomeTitle.Text = APP.AppName;
        }


        /// <summary>
        /// 删除老旧版本
        /// </summary>
        private async void GetControl()
        {
            //删除检测文件
            string curDir = Directory.GetCurrentDirectory();
            string oldFile = Path.Combine(curDir, APP.AppId + ".old");
            if (File.Exists(oldFile))
            {
                try
                {
                    File.Delete(oldFile);
                }
                catch(Exception)
                {
                    Log.log("删除" + oldFile + "失败!");
                }
            }
            var response = await RequestApi.GrayControl();
            UserInfo.UpdateSettingString(APP.ActivityTitle, response["ActivityTitle"].ToString());
        }

        #region 菜单事件
        private void checkedMenu(object sender, RoutedEventArgs e)
        {
            string menu = (sender as FrameworkElement).DataContext as string;
            string menunum = menu.Substring(menu.Length - 5, 1);
            APP.Menu = menunum;
            this.JBImage.Visibility = Visibility.Visible;
            switch (menunum)
            {
                case "1":
                    this.frame.NavigationService.Navigate(workSpace);
                    break;
                case "2":
                    this.frame.NavigationService.Navigate(createDocument);
                    break;
                case "3":
                    this.frame.NavigationService.Navigate(createText);
                    break;
                case "4":
                    this.frame.NavigationService.Navigate(createOutline);
                    break;
                case "5":
                    this.frame.NavigationService.Navigate(template);
                    break;
                case "6":
                    this.frame.NavigationService.Navigate(pptTools);
                    break;
                case "7":
                    this.frame.NavigationService.Navigate(works);
                    break;
                case "8":
                    this.frame.NavigationService.Navigate(yearEnd);
                    break;
                case "9":
                    this.frame.NavigationService.Navigate(material);
                    break;
            }
        }
        public void checkedMenu_1()
        {
            this.Menu1.IsChecked = true;
            this.frame.NavigationService.Navigate(workSpace);
        }

        public void checkedMenu_7()
        {
            this.Menu7.IsChecked = true;
            this.frame.NavigationService.Navigate(works);
            APP.Menu = "7";
            this.works.SearchWorks();
            HandyControl.Controls.Growl.Info("PPT后台生成中，请稍等2分钟后再次点击【我的作品】查看！");
        }

        #endregion


        /// <summary>
        /// 显示登录
        /// </summary>
        public void ShowLoginPopup(object sender, RoutedEventArgs e)
        {
            if (adornerLogin != null)
            {
                adornerLayer.Remove(adornerLogin);
            }
            adornerLayer.Add(adornerLogin);
            ChangeWebView2Status("1");
        }
        public void CloseLogin()
        {
            ChangeWebView2Status("0");
            adornerLayer.Remove(adornerLogin);
            loginView.Timer_Stop();
        }

        /// <summary>
        /// 显示VIP
        /// </summary>
        public async void ShowVipPopup(object sender, MouseButtonEventArgs e)
        {
            if (adornerLogin != null)
            {
                adornerLayer.Remove(adornerLogin);
            }
            adornerLayer.Remove(adornerVip);
            adornerLayer.Add(adornerVip);
            vipView.RefreshVip();
            ChangeWebView2Status("1");
            try
            {
                Advertisement.AdClickVip();
            }catch(Exception ex)
            {

            }
        }
        public void CloseVip()
        {
            ChangeWebView2Status("0");
            adornerLayer.Remove(adornerVip);
        }

        /// <summary>
        /// 动态变更登录状态
        /// </summary>
        public void ChangeLoginStatus()
        {
            if (UserInfo.GetSettingString("userid") != null && "" != UserInfo.GetSettingString("userid"))
            {
                loginBtnShow.Content = "Collapsed";
                loginBtnShow.Tag = "Visible";
                userName.Content = UserInfo.GetSettingString("userid");
                if ("1" == UserInfo.GetSettingString("vipStatus"))
                {
                    vipSignImage.Visibility = Visibility.Visible;
                    couponBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    vipSignImage.Visibility = Visibility.Collapsed;
                    couponBtn.Visibility = Visibility.Visible;
                }
            }
            else
            {
                loginBtnShow.Content = "Visible";
                loginBtnShow.Tag = "Collapsed";
                vipSignImage.Visibility = Visibility.Collapsed;
            }
            CloseLoading();
        }

        /// <summary>
        /// 登录过渡页
        /// </summary>

        public void ShowLoadingLogin()
        {
            adornerLayer.Add(adornerLoadingLogin);
        }

        public void CloseLoadingLogin()
        {
            adornerLayer.Remove(adornerLoadingLogin);
        }

        /// <summary>
        /// 上传过渡页
        /// </summary>

        public void ShowLoadingUpload()
        {
            adornerLayer.Add(adornerLoadingUpload);
        }

        public void CloseLoadingUpload()
        {
            adornerLayer.Remove(adornerLoadingUpload);
        }

        /// <summary>
        /// 保存过渡页
        /// </summary>

        public void ShowLoadingSave()
        {
            adornerLayer.Add(adornerLoadingSave);
        }

        public void CloseLoadingSave()
        {
            adornerLayer.Remove(adornerLoadingSave);
        }

        /// <summary>
        /// 个人中心
        /// </summary>
        /// <param name="menu">模块</param>
        public void ShowUserInfo(string menu = "")
        {
            ChangeWebView2Status("1");
            adornerLayer.Add(adornerUserInfo);
            if ("1" == menu)
            {
                userInfoView.RadioButton1_Checked(null, null);
                userInfoView.FlushUserInfo();
            }
            if ("2" == menu)
            {
                userInfoView.RadioButton2_Checked(null, null);
            }
            if ("3" == menu)
            {
                userInfoView.RadioButton3_Checked(null, null);
            }
            if ("4" == menu)
            {
                userInfoView.RadioButton4_Checked(null, null);
            }
        }
        public void CloseUserInfo()
        {
            ChangeWebView2Status("0");
            adornerLayer.Remove(adornerUserInfo);
        }

        /// <summary>
        /// 升级弹窗
        /// </summary>
        public void ShowUpdate_Mandatory()
        {
            adornerLayer.Add(adornerUpdateMandatory);
        }
        public void CloseUpdate_Mandatory()
        {
            adornerLayer.Remove(adornerUpdateMandatory);
        }
        /// <summary>
        /// 关闭当前界面
        /// </summary>
        public void CloseWindow()
        {
            this.Close();
        }
        public void ShowWindow()
        {
            this.Show();
        }
        /// <summary>
        /// 加载过渡
        /// </summary>
        public void ShowLoading()
        {
            adornerLayer.Add(adornerLoading);
        }

        public void CloseLoading()
        {
            adornerLayer.Remove(adornerLoading);
        }
        /// <summary>
        /// 加载过渡 WebView2专用
        /// </summary>
        public void ShowWebView2Loading()
        {
            ChangeWebView2Status("1");
            adornerLayer.Add(adornerLoading);
        }

        public void CloseWebView2Loading()
        {
            ChangeWebView2Status("0");
            adornerLayer.Remove(adornerLoading);
        }
        /// <summary>
        /// 常规问题弹窗
        /// </summary>
        public void ShowRightsPopup()
        {
            adornerLayer.Add(adornerRights);
        }
        public void CloseRightsPopup()
        {
            adornerLayer.Remove(adornerRights);
        }
        /// <summary>
        /// 意见反馈事件
        /// </summary>
        public void ShowReportPopup()
        {
            adornerLayer.Add(adornerReport);
        }
        public void CloseReportPopup()
        {
            adornerLayer.Remove(adornerReport);
        }

        /// <summary>
        /// 权益弹窗
        /// </summary>
        public void ShowEquityPopup()
        {
            adornerLayer.Add(adornerEquity);
        }
        public void CloseEquityPopup()
        {
            adornerLayer.Remove(adornerEquity);
        }
        /// <summary>
        /// 支付码弹窗
        /// </summary>
        public void ShowPayRQCodeLoadingPopup(string payWay,string status)
        {
            adornerLayer.Add(adornerPayRQCode);
            if(payWay == "0")
            {
                payRQCodePopup.dscText.Text = "请使用微信扫一扫支付";
            }
            else
            {
                payRQCodePopup.dscText.Text = "请使用支付宝扫一扫支付";
            }
            payRQCodePopup.erImage.Visibility = Visibility.Collapsed;
            payRQCodePopup.qrLoading.Visibility = Visibility.Visible;
        }

        public void ShowPayRQCodePopup(ImageSource rqCode)
        {
            payRQCodePopup.erImage.Source = rqCode;
            payRQCodePopup.erImage.Visibility = Visibility.Visible;
            payRQCodePopup.qrLoading.Visibility = Visibility.Collapsed;
        }
        public void ClosePayRQCodePopup() {
            adornerLayer.Remove(adornerPayRQCode);
        }


        public void vip_OrderFinish()
        {
            vipView.OrderFinish();
        }



        /// <summary>
        /// 返回
        /// </summary>
        public void BackToWorkSpace()
        {
            workSpace.Back();
            this.JBImage.Visibility = Visibility.Visible;
        }
        public void BackToCreateDocument()
        {
            createDocument.Back();
            this.JBImage.Visibility = Visibility.Visible;
        }
        public void BackToText()
        {
            createText.Back();
            this.JBImage.Visibility = Visibility.Visible;
        }
        public void BackToOutline()
        {
            createOutline.Back();
            this.JBImage.Visibility = Visibility.Visible;
        }
        public void BackToTemplate()
        {
            template.Back();
            this.JBImage.Visibility = Visibility.Visible;
        }
        public void BackToWorks()
        {
            works.Back();
            this.JBImage.Visibility = Visibility.Visible;
        }
        public void BackToYearEnd()
        {
            yearEnd.Back();
            this.JBImage.Visibility = Visibility.Visible;
        }

        private string imageUrl = "";
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="url"></param>
        public async void DownLoad(string url, string pptName)
        {
            pptName = Tools.MakeValidFileName(pptName);
            if (url == "")
            {
                return;
            }
            if (url.Substring(url.Length - 4, 4) == "pptx")
            {
                var saveDlg = new SaveFileDialog();
                saveDlg.Title = "PPT下载";
                saveDlg.OverwritePrompt = true;
                saveDlg.AddExtension = true;
                saveDlg.DefaultExt = "pptx";
                saveDlg.Filter = "PPT文件|*.pptx";
                saveDlg.FileName = pptName + ".pptx";

                if (!saveDlg.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
                var filename = saveDlg.FileName;
                var result = await Download.DownloadFile(url, filename);
                if (result == "1")
                {
                    MessageBox.Show("下载完成!");
                }
                else
                {
                    MessageBox.Show("下载失败，请重试!");
                }
            }
            else
            {
                string str = url;
                string extension;
                if (url.Contains("data:image/png;base64"))
                {
                    extension = "png";
                }
                else
                {
                    extension = "jpeg";
                }
                str = str.Replace("data:image/png;base64,", "").Replace("data:image/jgp;base64,", "").Replace("data:image/jpg;base64,", "").Replace("data:image/jpeg;base64,", "");  //将base64头部信息替换
                byte[] arr = Convert.FromBase64String(str);
                MemoryStream ms = new MemoryStream(arr);
                System.Drawing.Image bmp = System.Drawing.Image.FromStream(ms);

                Bitmap bmp1 = new Bitmap(bmp);
                MemoryStream ms1 = new MemoryStream();



                var saveDlg = new SaveFileDialog();
                saveDlg.Title = "PPT图片下载";
                saveDlg.OverwritePrompt = true;
                saveDlg.AddExtension = true;
                saveDlg.DefaultExt = extension;
                saveDlg.Filter = "PPT图片文件|*." + extension;
                saveDlg.FileName = pptName + "." + extension;

                if (!saveDlg.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
                var filename = saveDlg.FileName;
                bmp1.Save(filename, extension == "png" ? System.Drawing.Imaging.ImageFormat.Png : System.Drawing.Imaging.ImageFormat.Jpeg);
                MessageBox.Show("下载完成!");
            }
        }

        #region 个人信息


        private void ShowUserInfo1(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("1");
        }

        private void ShowUserInfo2(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("2");
        }

        private void ShowUserInfo3(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("3");
        }

        public void ShowUserInfo4(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("4");
        }

        public void LoginOut(object sender, RoutedEventArgs e)
        {
            UserInfo.UpdateSettingString("userid", "");
            UserInfo.UpdateSettingString("vipendtime", "");
            UserInfo.UpdateSettingString("vipStatus", "");

            UserInfo.UpdateSettingString("svipendtime", "");
            UserInfo.UpdateSettingString("isinsvip", "");
            UserInfo.UpdateSettingString("upsvipmonths", "");

            UserInfo.UpdateSettingString("viptextnum", "");
            UserInfo.UpdateSettingString("freetextnum", "");
            UserInfo.UpdateSettingString("viptextsize", "");
            UserInfo.UpdateSettingString("freetextsize", "");


            UserInfo.UpdateSettingString("userImage", "");
            UserInfo.UpdateSettingString("userName", "");
            UserInfo.UpdateSettingString("localUserImage", "");
            UserInfo.UpdateSettingString("telephone", "");
            ChangeLoginStatus();
            RequestApi.UserLogout();
        }

        #endregion 个人信息

        #region 标题栏按钮

        private void Window_Max(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Maximized;
        }

        private void Window_Min(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Window_Revert(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Normal;
        }

        private void Window_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.windowMax.Visibility = Visibility.Collapsed;
                this.windowRevert.Visibility = Visibility.Visible;
            }
            else
            {
                this.windowMax.Visibility = Visibility.Visible;
                this.windowRevert.Visibility = Visibility.Collapsed;
            }
        }
        private void CloseCouponBtn(object sender, MouseButtonEventArgs e)
        {
            this.couponBtn.Visibility = Visibility.Collapsed;
        }
        #endregion 标题栏按钮


        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            APP.Height = this.body.ActualHeight;
            APP.Width = this.body.ActualWidth;
        }

        #region 举报功能

        /// <summary>
        /// 显示举报界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowReport(object sender, MouseButtonEventArgs e)
        {
            reportPopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 隐藏举报界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HideReport(object sender, MouseButtonEventArgs e)
        {
            reportPopup.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 点击按钮发送提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ClickReport(object sender, RoutedEventArgs e)
        {
            JObject jsonobj = new JObject();
            if (report1.Text.Length == 0 || report2.Text.Length == 0)
            {
                Growl.Info("内容必填");
                return;
            }
            jsonobj.Add("advice", report1.Text);
            jsonobj.Add("contact", report2.Text);
            jsonobj.Add("title", "意见反馈");
            jsonobj.Add("type", "举报");
            jsonobj.Add("url", imageUrl);
            CreateButton.IsEnabled = false;
            var result = await RequestApi.SendAdvice(jsonobj);
            if (result != null)
            {
                Growl.Success("举报成功");
            }
            else
            {
                Growl.Info("举报失败，请稍后重试或联系客服");
            }
            CreateButton.IsEnabled = true;
            reportPopup.Visibility = Visibility.Collapsed;
        }

        #endregion 举报功能

        public void ShowVipRight()
        {
            adornerLayer.Add(adornerVipRight);
        }

        public void CloseVipRight()
        {
            adornerLayer.Remove(adornerVipRight);
        }



        #region 截图转文字
        private void ChooseImprotCopywritingOfImage(object sender, MouseButtonEventArgs e)
        {
            string imageUrl = Tools.UploadImage();
            if (!string.IsNullOrEmpty(imageUrl))
            {
                improtCopywritingOfImage_result.Visibility = Visibility.Collapsed;
                improtCopywritingOfImage_result2.Visibility = Visibility.Visible;
                this.imageUrl = imageUrl;
                ImageUpload.Source = new BitmapImage(new Uri(this.imageUrl));
            }
        }
        #endregion

        private void ChangeWebView2Status(string status)
        {
            if (status == "0")
            {
                workSpace.webView.Visibility = Visibility.Visible;
                createDocument.webView.Visibility = Visibility.Visible;
                createText.webView.Visibility = Visibility.Visible;
                createOutline.webView.Visibility = Visibility.Visible;
                template.webView.Visibility = Visibility.Visible;
                works.webView.Visibility = Visibility.Visible;
                yearEnd.webView.Visibility = Visibility.Visible;
            }
            else
            {
                workSpace.webView.Visibility = Visibility.Collapsed;
                createDocument.webView.Visibility = Visibility.Collapsed;
                createText.webView.Visibility = Visibility.Collapsed;
                createOutline.webView.Visibility = Visibility.Collapsed;
                template.webView.Visibility = Visibility.Collapsed;
                works.webView.Visibility = Visibility.Collapsed;
                yearEnd.webView.Visibility = Visibility.Collapsed;
            }
        }


        private async void initSampleTemplateDatas_()
        {
            JObject ppt = new JObject();
            ppt.Add("pageNo", 1);
            ppt.Add("pageSize", 10000);
            ppt.Add("taskId", "");
            var responseJson = await RequestApi.listPptTemplate(ppt);
            var dataJson = (JObject)responseJson["data"];
            var prefixUrl = responseJson["data"]["prefixUrl"].ToString();
            var data = (JArray)responseJson["data"]["record"];

            foreach (var e in data)
            {

                SaveImage("https://cdn.templates.example/ppt/templates/" + e["id"].ToString() + "/images/" + e["cover"].ToString());

                templateList.Add(new TemplateModel(
                    e["id"].ToString(),
                    e["fileName"].ToString(),
                    "/Assets/Images/Template/" + e["cover"].ToString(),
                    e["sizef"].ToString(),
                    e["md5"].ToString(),
                    e["sizey"].ToString(),
                    e["applyType"].ToString(),
                    e["coverLink"].ToString(),
                    e["status"].ToString(),
                    e["appid"].ToString(),
                    dataJson["prefixUrl"].ToString(),
                    prefixUrl + "templates/" + e["id"].ToString() + "/" + e["fileName"].ToString()
                    )
                );
            }
            UserInfo.UpdateSettingString("template", JsonConvert.SerializeObject(templateList));
            var templateJson = UserInfo.GetSettingString("template");
            var templateArray = (JArray)JsonConvert.DeserializeObject(templateJson);
        }

        #region 风格模板
        private async void initSampleTemplateTypes()
        {
            JObject ppt = new JObject();
            ppt.Add("pageNo", 1);
            ppt.Add("pageSize", 10000);
            ppt.Add("taskId", "");
            var responseJson = await RequestApi.listTemplateLabel(ppt);
            var dataJson = (JObject)responseJson["data"];
            var data = (JArray)responseJson["data"]["record"];
            foreach (var e in data)
            {
                templateTypeList.Add(new TemplateTypeModel(
                    e["id"].ToString(),
                    e["parentCode"].ToString(),
                    e["code"].ToString(),
                    e["power"].ToString(),
                    e["name"].ToString(),
                    e["status"].ToString(),
                    e["createTime"].ToString(),
                    e["updateTime"].ToString()
                    )
                );
            }
            UserInfo.UpdateSettingString("templateType", JsonConvert.SerializeObject(templateTypeList));
            var templateTypeJson = UserInfo.GetSettingString("templateType");
            var templateTypeArray = (JArray)JsonConvert.DeserializeObject(templateTypeJson);
        }
        #endregion
        #region 风格模板
        private async void initSampleTemplateTypesDatas()
        {
            JObject ppt = new JObject();
            ppt.Add("pageNo", 1);
            ppt.Add("pageSize", 10000);
            ppt.Add("classifyCode", 256);
            var responseJson = await RequestApi.listPptTemplateByClassify(ppt);
            var dataJson = (JObject)responseJson["data"];
            var prefixUrl = responseJson["data"]["prefixUrl"].ToString();
            var data = (JArray)responseJson["data"]["record"];
            templateList.Clear();
            foreach (var e in data)
            {

                templateList.Add(new TemplateModel(
                    e["id"].ToString(),
                    e["fileName"].ToString(),
                    "/Assets/Images/Template/" + e["cover"].ToString(),
                    e["sizef"].ToString(),
                    e["md5"].ToString(),
                    e["sizey"].ToString(),
                    e["applyType"].ToString(),
                    e["coverLink"].ToString(),
                    e["status"].ToString(),
                    e["appid"].ToString(),
                    dataJson["prefixUrl"].ToString(),
                    prefixUrl + "templates/" + e["id"].ToString() + "/" + e["fileName"].ToString()
                    )
                );
            }
            var templateJson = JsonConvert.SerializeObject(templateList);
        }
        #endregion
        
        public void SaveImage(string url)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    client.DownloadFile(url, "D:\\AAA\\" + System.IO.Path.GetFileName(url));  
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        #region 年终报告

        private void AnnualReportBtn(object sender, MouseButtonEventArgs e)
        {
            APP.Menu = "8";
            this.Menu8.IsChecked = true;
            this.frame.NavigationService.Navigate(yearEnd);
        }

        #endregion 年终报告
    }
}
