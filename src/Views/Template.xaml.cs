/*
 * Drives the template page: a user browses or searches PPT templates, downloads one under a
 * per-day limit, or picks one and generates a presentation from a topic. Generation runs in steps:
 * CreateOutLine sends the topic, and MyClass_MyEvent receives the streamed outline one message at
 * a time. CreatPptTask then turns the collected outline into markdown, saves it with
 * RequestApi.editOutline, and PPTDetails opens the result page in the WebView2. The fields
 * templateId, cover, outlineId and the static pptName_ carry state between these steps, so a
 * template must be selected and an outline generated before a task is created. Four panels stand
 * for the steps, and each transition shows exactly one of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using welmetix.Api;
using welmetix.Common;
using welmetix.Models;
using welmetix.Utils;
using Microsoft.Expression.Drawing.Core;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace welmetix.Views
{
    /// <summary>
    /// Template.xaml 的交互逻辑
    /// </summary>
    public partial class Template : UserControl
    {
        
        
        /// <summary>
        /// Holds the filtered templates that filtTemplateList_TextChanged binds to
        /// beFiltTemplateList; it is cleared and refilled on each non-empty search.
        /// </summary>
        public ObservableCollection<TemplateModel> searchTemplateDatas { get; set; } = new ObservableCollection<TemplateModel>();


        /// <summary>
        /// Looked up once, when the control is created, among the application's open windows; it is
        /// null if no MainWindow is open at that moment.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Static, so every Template instance shares it; CreateOutLine sets it from the topic box,
        /// and PPTDetails and WebView_WebMessageReceived read it later.
        /// </summary>
        public static string pptName_ = "";
        /// <summary>
        /// Outline lines in stream order, each a title plus a level from "1" to "4"; CreatPptTask
        /// converts them to markdown.
        /// </summary>
        private ObservableCollection<PptOutlineModel> pptOutlineModelList;
        private string templateId = "";
        private string mainIdea = "";
        private string outlineId = "";
        private string cover = "";
        private bool outlineResult = true;
        /// <summary>
        /// True while outline messages are still streaming; CreatPptTask and BackToTemplateSelected
        /// refuse to run while it is set.
        /// </summary>
        private bool pptOutlineCreating;

        public Template()
        {
            InitializeComponent();
            this.DataContext = new TemplateViewModle();
            pptOutlineModelList = new ObservableCollection<PptOutlineModel>();
            // Messages posted by the page loaded in PPTDetails arrive here.
            webView.WebMessageReceived += WebView_WebMessageReceived;
            // Streamed outline responses requested by CreateOutLine are delivered through this
            // event to MyClass_MyEvent.
            Request.MyEvent3 += MyClass_MyEvent;
            Trace.WriteLine("Template-------------------------");
        }
        //下载模板
        private async void DownloadTemplate(object sender, MouseButtonEventArgs e)
        {
            // An empty user id is treated as not logged in, and downloading also requires
            // vipStatus "1".
            if (UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (UserInfo.GetSettingString("vipStatus") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }

            string dateTime_now = System.DateTime.Now.ToString("d");
            // Stored as "shortDate|count|userid", where the date comes from ToString("d") and so
            // follows the current culture's short date format.
            string templateCount = UserInfo.GetSettingString("templateCount");

            // 切割字符串
            if (templateCount != null && templateCount != "")
            {
                string[] dateTime_old_list = templateCount.Split('|');
                // Blocks only when all three match: same day, at least 5 downloads, and the same
                // user. A new day or a different user lets the download through, and the counter
                // is reset after it succeeds.
                if (dateTime_old_list[0] == dateTime_now && Convert.ToInt32(dateTime_old_list[1]) >= 5 && dateTime_old_list[2] == UserInfo.GetSettingString("userid"))
                {
                    MessageBox.Show("每天限用5次，今日次数已用完！");
                    return;
                }
            }

            // 传递参数 值、字符串 静态数据、窗口
            TemplateModel downTemplate = (sender as FrameworkElement).DataContext as TemplateModel;

            string downloadUrl = downTemplate.downloadUrl;
                var setPath = new SaveFileDialog
                {
                    Title = "PPT下载",
                    OverwritePrompt = true,
                    AddExtension = true,
                    DefaultExt = "pptx",
                    Filter = "PPT文件|*.pptx",
                    FileName = downTemplate.fileName.Replace(".pptx", "") + ".pptx"
                };
                // ShowDialog returns false when the user cancels, and then nothing is downloaded
                // or counted.
                if (setPath.ShowDialog().Value == false)
                {
                    return;
                }
                _mainWindow.ShowLoading();
                // 指定下载地址和文件名称
                string filePath = setPath.FileName;
                string down = await Download.DownloadFile(downloadUrl, filePath);
                string result = down;

                // Download.DownloadFile reports success with "1"; the daily counter only moves on
                // success.
                if (result == "1")
                {
                    if (templateCount == null || templateCount == "")
                    {
                        UserInfo.UpdateSettingString("templateCount", System.DateTime.Now.ToString("d") + "|1|" + UserInfo.GetSettingString("userid").ToString());
                    }
                    else
                    {
                        string[] dateTime_old_list = templateCount.Split('|');
                        // A stored date other than today restarts the count at 1 for the current
                        // user.
                        if (dateTime_old_list[0] != dateTime_now)
                        {
                            // 完全清零
                            UserInfo.UpdateSettingString("templateCount", System.DateTime.Now.ToString("d") + "|1|" + UserInfo.GetSettingString("userid").ToString());
                        }
                        else if (dateTime_old_list[0] == dateTime_now)
                        {
                            if (UserInfo.GetSettingString("userid").ToString() != dateTime_old_list[2])
                            {
                                // 完全清零
                                UserInfo.UpdateSettingString("templateCount", System.DateTime.Now.ToString("d") + "|1|" + UserInfo.GetSettingString("userid").ToString());
                            }
                            else
                            {
                                // Same day and same user: the stored count goes up by one, so
                                // "today|3|u1" becomes "today|4|u1", and the next check blocks
                                // once it reaches 5.
                                string userDayTask = (Convert.ToInt32(UserInfo.GetSettingString("templateCount").Split('|')[1]) + 1).ToString();
                                UserInfo.UpdateSettingString("templateCount", System.DateTime.Now.ToString("d") + "|" + userDayTask + "|" + UserInfo.GetSettingString("userid").ToString());
                            }
                        }
                    }
                    MessageBox.Show("下载完成!");
                    _mainWindow.CloseLoading();
                }
                else
                {
                    MessageBox.Show("下载失败，请重试!");
                    _mainWindow.CloseLoading();
                }
        }
       //选择ppt模板
        private void SelectedTemplate(object sender, RoutedEventArgs e)
        {
            // The template comes from the data context of the clicked element. Its id and
            // coverLink are kept for PPTDetails, which sends them with the task.
            TemplateModel td = (sender as FrameworkElement).DataContext as TemplateModel;
            templateId = td.id;
            cover = td.coverLink;
            pptName.Text = td.fileName;
            pptCover.Source = new BitmapImage(new Uri(td.cover, UriKind.Relative));
        }
        //下一步
        private void Next(object sender, MouseButtonEventArgs e)
        {
            // The template step cannot be left until SelectedTemplate has stored an id.
            if (templateId == "")
            {
                MessageBox.Show("请选择模板");
                return;
            }
            pptTemplateList.Visibility = Visibility.Collapsed;
            editPptName.Visibility = Visibility.Visible;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;
        }
        //返回模板选择
        private void Back(object sender, MouseButtonEventArgs e)
        {
            pptTemplateList.Visibility = Visibility.Visible;
            editPptName.Visibility = Visibility.Collapsed;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;
        }

        //模板预览
        private void TemplateDetail(object sender, MouseButtonEventArgs e)
        {
            TemplateModel td = (sender as FrameworkElement).DataContext as TemplateModel;
        }

        //生成大纲
        private async void CreateOutLine(object sender, MouseButtonEventArgs e)
        {

            // The loading overlay is shown first, so every early return below must close it again.
            _mainWindow.ShowLoading();
            if (UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.CloseLoading();
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (text.Text.Trim() == "")
            {
                _mainWindow.CloseLoading();
                MessageBox.Show("请输入PPT主题！");
                return;
            }
            // Kept in the static field so the task request and web messages later use the same
            // name.
            pptName_ = text.Text;

            JObject requestParams = new JObject();
            requestParams.Add("coverLink", "");
            requestParams.Add("isDemo", false);
            requestParams.Add("mainIdea", text.Text);
            requestParams.Add("outlineId", "");
            requestParams.Add("recordId", 0);
            // Only the topic is sent here; the real template, cover and outline id are sent later
            // by PPTDetails.
            requestParams.Add("templateId", 0);

            // Clearing before the request makes sure the streamed lines of this run do not mix
            // with those of an earlier outline.
            pptOutlineModelList.Clear();

            // Awaiting this does not return the outline; its messages arrive through
            // MyClass_MyEvent.
            await RequestApi.getStreamOutline(requestParams, "3");
        }

        /// <summary>
        /// Called once per streamed message. Error codes 400 and 417, or anything other than 200,
        /// stop generation and show a message. Code 200 switches to the outline panel and handles
        /// the message by its type.
        /// </summary>
        private void MyClass_MyEvent(JObject result)
        {
            if (result["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();
                string msg2 = result["message"].ToString();
                // A 400 that says the usage count is exhausted leads a non-VIP user to the VIP
                // popup, while any other 400 just shows its message.
                if (msg2.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else
                {
                       MessageBox.Show(msg2);
                }
                    outlineResult = false;
                pptOutlineCreating = false;
                return;
            }
            //判断敏感词
            if (result["code"].ToString() == "417")
            {
                string illegalTexts = "";
                // Code 417 carries the rejected words in data.illegalTexts; they are joined with
                // two spaces for the message.
                JArray illegalTexts_JArray = (JArray)result["data"]["illegalTexts"];
                for (int i = 0; i < illegalTexts_JArray.Count; i++)
                {
                    illegalTexts += illegalTexts_JArray[i].ToString() + "  ";
                }
                MessageBox.Show("文本包含敏感词:" + illegalTexts);
                    _mainWindow.CloseLoading();
                    outlineResult = false;
                pptOutlineCreating = false;
                return;
            }

            if (result["code"].ToString() != "200")
            {
                _mainWindow.CloseLoading();
                pptOutlineCreating = false;
                outlineResult = false;
                string msg = result["message"].ToString();
                MessageBox.Show(msg);
                return;
            }

            try
            {
                // Set again on every successful message, so the flag stays true until a "tree"
                // message clears it.
                pptOutlineCreating = true;
                pptTemplateList.Visibility = Visibility.Collapsed;
                editPptName.Visibility = Visibility.Collapsed;
                PPTOutline.Visibility = Visibility.Visible;
                PPTResult.Visibility = Visibility.Collapsed;
                _mainWindow.CloseLoading();



                string type = result["type"].ToString();
                if (type == "id")
                {
                    // The "id" message carries the outline id that CreatPptTask and PPTDetails
                    // send back to the server.
                    outlineId = result["data"].ToString();
                }
                if (type == "stream")
                {
                    string outlineLevel = result["data"]["level"].ToString();
                    string outlineText = result["data"]["text"].ToString();
                    // Each "stream" message adds one outline line, and the view scrolls further
                    // down so the newest line stays in view.
                    pptOutlineModelList.Add(new PptOutlineModel(outlineText, outlineLevel));
                    PPTOutlineStreamList.ItemsSource = pptOutlineModelList;
                    PPTOutlineStreamScrollViewer.ScrollToVerticalOffset(PPTOutlineStreamScrollViewer.ActualHeight + PPTOutlineStreamScrollViewer.VerticalOffset);
                }

                if (type == "tree")
                {
                    // "tree" marks the end of the stream, which lets CreatPptTask and the back
                    // button run again.
                    pptOutlineCreating = false;
                }
            }
            catch (Exception ex)
            {
                _mainWindow.CloseLoading();
                MessageBox.Show(ex.Message);
            }
        }

        //创建任务
        private async void CreatPptTask(object sender, MouseButtonEventArgs e)
        {
            // Refuses while the outline is still streaming, because the list would be incomplete.
            if (pptOutlineCreating)
            {
                MessageBox.Show("生成中,请稍等...");
                return;
            }
            _mainWindow.ShowWebView2Loading();

            string markDownStr = "";

            // The flags record whether the most recent heading at each level had a title. A line
            // is only written when every ancestor level was written.
            bool level1 = true;
            bool level2 = true;
            bool level3 = true;
            foreach (PptOutlineModel x in pptOutlineModelList)
            {
                if (x.level.ToString() == "1")
                {
                    level1 = true;
                    if (x.title.Length > 0)
                    {
                        markDownStr += "# " + x.title + "\n";
                    }
                    else
                    {
                        // An empty level-1 title drops its whole subtree. For levels 1 "A", 2 "",
                        // 3 "x", 4 "y" the output is only "# A\n": level 3 is skipped because
                        // level2 is false, and level 4 needs all three flags.
                        level1 = false;
                    }
                }
                else if (x.level.ToString() == "2")
                {
                    level2 = true;
                    if (!level1)
                    {
                        // The flag is set before this check, so a later level-2 line still resets
                        // it even when its parent is skipped.
                        continue;
                    }
                    if (x.title.Length > 0)
                    {
                        markDownStr += "## " + x.title + "\n";
                    }
                    else
                    {
                        level2 = false;
                    }
                }
                else if (x.level.ToString() == "3")
                {
                    level3 = true;
                    if (!level1 || !level2)
                    {
                        continue;
                    }
                    if (x.title.Length > 0)
                    {
                        markDownStr += "### " + x.title + "\n";
                    }
                    else
                    {
                        level3 = false;
                    }
                }
                else if (x.level.ToString() == "4")
                {
                    // Level-4 lines become markdown bullets, but only under fully written level
                    // 1–3 headings.
                    if (level1 && level2 && level3 && x.title.Length > 0)
                    {
                        markDownStr += "- " + x.title + "\n";
                    }
                }
            }


            JObject editOutline = new JObject();
            editOutline.Add("markDownStr", markDownStr);
            editOutline.Add("outlineId", outlineId);

            // Saves the possibly edited outline under outlineId before the presentation task is
            // started.
            JObject editOutlineResult = await RequestApi.editOutline(editOutline);

            // The response codes are handled the same way as in MyClass_MyEvent: exhausted quota,
            // sensitive words, then any other non-200.
            if (editOutlineResult["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();
                string msg2 = editOutlineResult["message"].ToString();
                if (msg2.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else
                {
                    MessageBox.Show(msg2);
                }
                return;
            }
            //判断敏感词
            if (editOutlineResult["code"].ToString() == "417")
            {
                string illegalTexts = "";
                JArray illegalTexts_JArray = (JArray)editOutlineResult["data"]["illegalTexts"];
                for (int i = 0; i < illegalTexts_JArray.Count; i++)
                {
                    illegalTexts += illegalTexts_JArray[i].ToString() + "  ";
                }
                MessageBox.Show("文本包含敏感词:" + illegalTexts);
                _mainWindow.CloseLoading();
                return;
            }


            if (editOutlineResult["code"].ToString() != "200")
            {
                _mainWindow?.CloseLoading();
                MessageBox.Show(editOutlineResult["message"].ToString());
                return;
            }

            _mainWindow.CloseLoading();

            // Login is checked again after saving, before the loading overlay and navigation.
            if (UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }


            _mainWindow?.ShowLoading();

            PPTDetails();
        }

        /// <summary>
        /// Public entry that returns to the template list from outside this control, and also
        /// resets outlineResult.
        /// </summary>
        public void Back()
        {
            outlineResult = true;
            pptTemplateList.Visibility = Visibility.Visible;
            editPptName.Visibility = Visibility.Collapsed;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;
        }

        private void PPTDetails()
        {
            try
            {
                // The task parameters come from the earlier steps: the outline id from the stream,
                // the name from the topic box, and the cover and template id from
                // SelectedTemplate.
                JObject pptTaskStreamParam = new JObject();
                pptTaskStreamParam.Add("outlineId", outlineId);
                pptTaskStreamParam.Add("pptName", pptName_);
                pptTaskStreamParam.Add("coverLink", cover);
                pptTaskStreamParam.Add("templateId", templateId);

                JObject newUserInfoParam = Param.requestParamPPT("pptTaskStream", pptTaskStreamParam, "0");

                string key = "YOUR_KEY";
                // The serialized request is encrypted with DesUtil and then URL-encoded, so it can
                // travel as the newUserinfo query value.
                string encryptedData = DesUtil.Encrypt(newUserInfoParam.ToString(), key);
                string urlEncode = HttpUtility.UrlEncode(encryptedData, System.Text.Encoding.UTF8);
                string baseUrl = APP.PptWebUrl;
                string parameter1 = "?newUserinfo=" + urlEncode;
                string parameter2 = "&appid=" + APP.AppId;
                string parameter3 = "&platform=win";
                string parameter4 = "&vipStatus=" + UserInfo.GetSettingString("vipStatus");
                string parameter5 = "&type=" + "0";
                // The URL is the web base address plus the encrypted user info, the app id,
                // platform "win", the VIP status and type "0".
                string url = baseUrl + parameter1 + parameter2 + parameter3 + parameter4 + parameter5;
                Console.WriteLine("url：" + baseUrl);
                // The page then runs the task, and its replies come back through
                // WebView_WebMessageReceived.
                webView.CoreWebView2.Navigate(url);
                pptTemplateList.Visibility = Visibility.Collapsed;
                editPptName.Visibility = Visibility.Collapsed;
                PPTOutline.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Visible;
                _mainWindow.JBImage.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                _mainWindow.CloseLoading();
                // Any exception above ends up here. When Download.WebViewRuntimeMissing reports no
                // runtime, the user is offered the runtime download; otherwise the exception
                // message is shown.
                if (!Download.WebViewRuntimeMissing())
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                MessageBoxResult result = MessageBox.Show("WebView缺少运行时环境，去下载MicrosoftEdgeWebview2Setup.exe安装文件", "提示", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    Download.DownloadWebViewRuntime(APP.WebViewRuntimeUrl);
                }
            }
        }

        private void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            string webMessageAsString = e.TryGetWebMessageAsString();
            // Passes the page's string message, together with the shared presentation name, to
            // WebView2Action.action.
            WebView2Action.action(webMessageAsString, pptName_, 4);
        }

        /// <summary>
        /// Returns from the outline panel to the topic step, not to the template list, and is
        /// blocked while streaming.
        /// </summary>
        private void BackToTemplateSelected(object sender, MouseButtonEventArgs e)
        {
            if (pptOutlineCreating)
            {
                MessageBox.Show("生成中,请稍等...");
                return;
            }
            pptTemplateList.Visibility = Visibility.Collapsed;
            editPptName.Visibility = Visibility.Visible;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// A blank search restores the full categorized list and leaves searchTemplateDatas
        /// unchanged.
        /// </summary>
        private void filtTemplateList_TextChanged(object sender, TextChangedEventArgs e)
        {
            //搜索输入为空
            if ("" == filtTemplateList.Text.Trim())
            {
                //添加到总的模板列表
                templateOfType.Visibility = Visibility.Visible;
                searchTemplateList.Visibility = Visibility.Collapsed;
                return;
            }

            //每次查询清空搜索列表
            searchTemplateDatas.Clear();

            //获取 welmetix.Common.CommonDate.templateDatas的值
            string data = CommonDate.templateDatas;

            //JSON解析到JArray中
            JArray jsonArray = (JArray)JsonConvert.DeserializeObject(data);

            //解析的JArray转化为 templateDatas集合
            var allTemplates = jsonArray.ToObject<Collection<TemplateModel>>();

            // 使用 LINQ 查询筛选符合条件的项并添加到搜索后的集合中 IEnumerable
            List<TemplateModel> templateDatas = allTemplates.Where(a => a.fileName.Contains(filtTemplateList.Text.Trim().ToString())).ToList();
            // The cached template JSON is parsed again on every keystroke. The matching uses
            // string.Contains, so it is case-sensitive and ordinal on fileName.
            searchTemplateDatas.AddRange(templateDatas);

            //模板真实列表隐藏
            templateOfType.Visibility = Visibility.Collapsed;

            //搜索出来的模板列表显示
            searchTemplateList.Visibility = Visibility.Visible;

            //绑定搜索后的输出列表
            beFiltTemplateList.ItemsSource = searchTemplateDatas;

        }
    }
}
