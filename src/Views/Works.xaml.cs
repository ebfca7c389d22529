/*
 * Shows the signed-in user's generated presentations as a list and lets the user rename, delete or
 * open each one. Works_Loaded checks the login and a 15-second throttle, then SearchWorks fetches
 * all records and binds them to the list. Rename and delete both post to RequestApi.editPptInfo
 * and then re-run SearchWorks. PPTDetails opens a record in the embedded web view and stores its
 * name in the static pptName, which WebView_WebMessageReceived later passes along with each
 * message from the page. The three panels empty, worksLists and PPTResult are switched so that one
 * of them is visible at a time.
 */
#pragma warning disable CS8600
#pragma warning disable CS8602
#pragma warning disable CS8604

using welmetix.Api;
using welmetix.Common;
using welmetix.Models;
using welmetix.Utils;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace welmetix.Views
{
    public partial class Works : UserControl
    {
        /// <summary>
        /// Found once, when the control is created, by scanning the open windows for the first
        /// MainWindow. It is null if none is open yet, and every loading call below would then
        /// throw.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Holds the record whose rename popup is open, so ConfirmReName knows which id to send
        /// after the popup has closed.
        /// </summary>
        private WorksModel reNameWorks;
        public Works()
        {
            InitializeComponent();
            this.Loaded += Works_Loaded;
            // Subscribed once here, so every message the page posts during any later navigation
            // goes through WebView_WebMessageReceived.
            webView.WebMessageReceived += WebView_WebMessageReceived;
        }
        private async void Works_Loaded(object sender, RoutedEventArgs e)
        {
            // An empty user id means no one is signed in, so the empty panel is shown and no
            // request is made.
            if (UserInfo.GetSettingString("userid") == "") //未登录
            {
                empty.Visibility = Visibility.Visible;
                worksLists.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Collapsed;
                _mainWindow.CloseLoading();
                return;
            }
            // 判断频率：15秒一次
            string searchWorksSecondsRecord = UserInfo.GetSettingString("searchWorksSecondsRecord");
            // The stored value is the Unix time in seconds of the last search started from Loaded.
            // Example: stored 100 and now 110 gives 10, which is under 15, so the list is not
            // refreshed and the stored time stays 100. At 115 or later the stored time is replaced
            // and a search runs.
            if (searchWorksSecondsRecord != "" && searchWorksSecondsRecord != null)
            {
                long newSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                if (newSeconds - long.Parse(searchWorksSecondsRecord) < 15)
                {
                    _mainWindow.CloseLoading();
                    return;
                }
                else
                {
                    // The time is recorded before the search runs, so a search that fails still
                    // starts a new 15-second window.
                    UserInfo.UpdateSettingString("searchWorksSecondsRecord", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
                }
            }
            else
            {
                UserInfo.UpdateSettingString("searchWorksSecondsRecord", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
            }
            // Only loading is throttled. Rename, delete and Back call SearchWorks directly.
            SearchWorks();
        }
        public async void SearchWorks() //查询作品记录
        {
            try
            {
                JObject paramJson = new JObject();
                paramJson.Add("pageNo", 1);
                // Page 1 with a size of 10000 fetches every record in a single request, so the
                // list has no paging.
                paramJson.Add("pageSize", 10000);
                paramJson.Add("taskId", "");
                _mainWindow.ShowWebView2Loading();
                // 调用接口
                JObject resultJson = await RequestApi.pptGenerateFile(paramJson);
                // Code 400 is treated as signed out and shows the empty panel without a message.
                // Any other code that is not 200 also shows the server's message text.
                if (resultJson["code"].ToString() == "400") // 未登录
                {
                    empty.Visibility = Visibility.Visible;
                    worksLists.Visibility = Visibility.Collapsed;
                    PPTResult.Visibility = Visibility.Collapsed;
                    _mainWindow.CloseWebView2Loading();
                    return;
                }
                if (resultJson["code"].ToString() != "200")
                {
                    empty.Visibility = Visibility.Visible;
                    worksLists.Visibility = Visibility.Collapsed;
                    PPTResult.Visibility = Visibility.Collapsed;
                    _mainWindow.CloseWebView2Loading();
                    MessageBox.Show(resultJson["message"].ToString());
                    return;
                }
                JArray record = (JArray)resultJson["data"]["record"];
                Console.WriteLine(worksLists.ToString());
                // A successful reply with no records shows the same empty panel as the signed-out
                // case.
                if (record.Count == 0) // 空记录
                {
                    empty.Visibility = Visibility.Visible;
                    worksLists.Visibility = Visibility.Collapsed;
                    PPTResult.Visibility = Visibility.Collapsed;
                    _mainWindow.CloseWebView2Loading();
                    return;
                }
                JObject data = (JObject)resultJson["data"];
                // prefixUrl is shared by the whole reply, so it is read once and passed to each
                // WorksModel.
                string prefixUrl = data["prefixUrl"].ToString();
                JArray record1 = (JArray)data["record"];
                List<WorksModel> worksList = new List<WorksModel>();
                foreach (JObject workJson in record1)
                {
                    string photoLink = "";
                    // Records without a new cover get a placeholder image from the app's own
                    // assets.
                    if (workJson["newCoverLink"].ToString() == "")
                    {
                        photoLink = "/Assets/Images/Works/empty.png";
                    }
                    else
                    {
                        photoLink = workJson["newCoverLink"].ToString();
                    }
                    Console.WriteLine(photoLink);
                    worksList.Add(new WorksModel(workJson["id"].ToString(), //作品 ID
                                              workJson["userId"].ToString(),
                                              workJson["traceId"].ToString(),
                                              workJson["templateId"].ToString(),
                                              workJson["taskId"].ToString(),//任务 ID
                                              workJson["createTime"].ToString(),
                                              workJson["updateTime"].ToString(),
                                              workJson["fileUrl"].ToString(),
                                              workJson["jsonFileUrl"].ToString(),
                                              workJson["coverLink"].ToString(),
                                              workJson["status"].ToString(),
                                              workJson["delFlag"].ToString(),
                                              workJson["outlineId"].ToString(),
                                              workJson["pptName"].ToString(),
                                              workJson["filePath"].ToString(),
                                              workJson["fileName"].ToString(),
                                              workJson["jsonFilePath"].ToString(),
                                              workJson["ossUrl"].ToString(),
                                              workJson["type"].ToString(),
                                              photoLink,
                                              workJson["appid"].ToString(),
                                              workJson["mainIdea"].ToString(),
                                              workJson["cover"].ToString(),
                                              prefixUrl
                                              ));
                }
                // Setting a new list replaces the bound items in one step, so a refresh after a
                // rename or delete redraws the whole list.
                works.ItemsSource = worksList;
                empty.Visibility = Visibility.Collapsed;
                worksLists.Visibility = Visibility.Visible;
                PPTResult.Visibility = Visibility.Collapsed;
                _mainWindow.CloseWebView2Loading();
            }
            catch (Exception err)
            {
                // Any exception, including a missing JSON field that makes ToString throw, closes
                // the loading overlay and shows the exception message.
                Console.WriteLine(err.Message);
                _mainWindow.CloseWebView2Loading();
                System.Windows.MessageBox.Show(err.Message);
            }
        }
        /// <summary>
        /// Static, so it holds the name of the presentation opened most recently from any Works
        /// instance. WebView_WebMessageReceived reads it.
        /// </summary>
        public static String pptName = "";
        // 重命名弹窗
        private void ReNamePPT(object sender, MouseButtonEventArgs e)
        {
            showReNamePopup.IsOpen = false;
            // The clicked element's DataContext is the WorksModel bound to that list item.
            WorksModel work = (sender as FrameworkElement).DataContext as WorksModel;
            reNameWorks = work;
            showReNamePopup.IsOpen = true;
            // The text box starts with the current name, so confirming without an edit sends that
            // same name back.
            reName.Text = reNameWorks.pptName;
        }
        // 确定重命名弹窗
        private async void ConfirmReName(object sender, MouseButtonEventArgs e)
        {
            // A name made only of spaces is rejected. The accepted text is sent untrimmed.
            if (reName.Text.Trim() == "")
            {
                showReNamePopup.IsOpen = false;
                MessageBox.Show("名称不能为空！");
                return;
            }
            showReNamePopup.IsOpen = false;
            JObject paramJson = new JObject();
            paramJson.Add("id", reNameWorks.id);
            // delFlag 0 makes this call a rename. DeletePPT uses the same call with delFlag 1.
            paramJson.Add("delFlag", 0);
            paramJson.Add("pptName", reName.Text);
            JObject resultJson = await RequestApi.editPptInfo(paramJson);
            if (resultJson["code"].ToString() == "200")
            {
                // On success the list is fetched again, so the new name comes from the server and
                // not from the text box.
                SearchWorks();
            }
            else
            {
                MessageBox.Show("重命名失败，请重试！");
                _mainWindow.CloseLoading();
            }
        }
        // 取消重命名弹窗
        private void CancleReName(object sender, MouseButtonEventArgs e)
        {
            showReNamePopup.IsOpen = false;
            _mainWindow.CloseLoading();
        }
        // 删除 PPT记录
        private async void DeletePPT(object sender, MouseButtonEventArgs e)
        {
            // Only an explicit Cancel, or closing the dialog, which reports Cancel, aborts the
            // delete.
            if (System.Windows.Forms.MessageBox.Show("是否删除？", "确认框", System.Windows.Forms.MessageBoxButtons.OKCancel,
                   System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            WorksModel work = (sender as FrameworkElement).DataContext as WorksModel;
            if (work == null)
            {
                return;
            }
            JObject paramJson = new JObject();
            paramJson.Add("id", work.id);
            // Delete goes through the edit call with delFlag 1, and the current name is sent
            // unchanged.
            paramJson.Add("delFlag", 1);
            paramJson.Add("pptName", work.pptName);
            JObject resultJson = await RequestApi.editPptInfo(paramJson);
            if (resultJson["code"].ToString() == "200")
            {
                SearchWorks();
            }
            else
            {
                MessageBox.Show("删除失败，请重试！");
            }
        }
        // 查看PPT详情
        private void PPTDetails(object sender, MouseButtonEventArgs e)
        {
            // 查看PPT详情
            try
            {
                WorksModel work = (sender as FrameworkElement).DataContext as WorksModel;
                // Stored in the static field before navigating, so messages from the page opened
                // here carry this record's name.
                pptName = work.pptName;

                JObject paramJson = new JObject();
                paramJson.Add("taskId", work.taskId);
                paramJson.Add("outlineId", work.outlineId);
                paramJson.Add("pptName", pptName);
                paramJson.Add("intensity", 0);
                paramJson.Add("isNewFormat", false);
                paramJson.Add("isSecProduce", false);
                // Param.requestParamPPT wraps the record parameters into the JSON that is
                // encrypted and passed to the page.
                JObject paramUserJson = Param.requestParamPPT("pptRecordJson", paramJson, "0");

                // 加密+URL编码
                string plaintext = paramUserJson.ToString(); //明文
                string key = "YOUR_KEY"; //密钥
                // The encrypted text is URL-encoded with UTF-8 in the next step, so it can travel
                // as one query value.
                string rctext = DesUtil.Encrypt(plaintext, key); //密文
                string escapedRctext = System.Web.HttpUtility.UrlEncode(rctext, Encoding.UTF8);
                string url = APP.PptWebUrl;
                string str2 = "?newUserinfo=" + escapedRctext;
                string str3 = "&appid=" + APP.AppId;
                string str4 = "&platform=win";
                // 记录会员状态
                string str5 = "&vipStatus=" + UserInfo.GetSettingString("vipStatus");
                string str6 = "&type=1";
                String newUrl = url + str2 + str3 + str4 + str5 + str6;
                Console.WriteLine("url：" + newUrl);
                // The query carries the encrypted user info, app id, platform, member status and
                // type=1. Navigation starts here, and the list is then swapped for the PPTResult
                // panel.
                webView.CoreWebView2.Navigate(newUrl);
                empty.Visibility = Visibility.Collapsed;
                worksLists.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Visible;
                // The main window's JBImage is hidden while a presentation is shown. Back does not
                // restore it.
                _mainWindow.JBImage.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // For any failure, Download.WebViewRuntimeMissing decides which path runs. If the
                // runtime is present, only the error is shown. Otherwise the user can start
                // downloading the installer from APP.WebViewRuntimeUrl.
                if (!Download.WebViewRuntimeMissing())
                {
                    System.Windows.MessageBox.Show(ex.Message);
                    return;
                }
                MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show("WebView缺少运行时环境，去下载MicrosoftEdgeWebview2Setup.exe安装文件", "提示", MessageBoxButton.OKCancel);
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    Download.DownloadWebViewRuntime(APP.WebViewRuntimeUrl);
                }
            }
        }
        // 接收 h5 消息
        private void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // 获取接收到的消息
            string message = e.TryGetWebMessageAsString();
            // 执行具体操作
            WebView2Action.action(message, pptName, 5);
        }
        // 返回
        public void Back()
        {
            // Back returns from the web view to the list and re-queries at once, skipping the
            // 15-second throttle.
            empty.Visibility = Visibility.Collapsed;
            worksLists.Visibility = Visibility.Visible;
            PPTResult.Visibility = Visibility.Collapsed;
            SearchWorks();
        }
    }
}
