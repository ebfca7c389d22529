/*
 * Drives a four-panel control that turns pasted long text into a presentation. The text is sent to
 * an outline request, and outline lines that arrive through the Request.MyEvent7 handler are
 * collected into the shared pptOutlineModelList and shown as they come. The user-edited list is
 * then flattened into Markdown and saved with editOutline, and after a template is picked, the
 * outline id, template id, cover and title are encrypted into a query string that the embedded
 * WebView2 navigates to. The panels preSelect, PPTOutline, PPTTemplate and PPTResult are switched
 * by setting all four visibilities together. pptOutlineCreating is raised by each successful
 * message and cleared by a "tree" message or an error code, and while it is set the back, template
 * and create actions refuse to run.
 */
using welmetix.Api;
using welmetix.Common;
using welmetix.Models;
using welmetix.Utils;
using Microsoft.Expression.Drawing.Core;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace welmetix.Views
{
    /// <summary>
    /// CreateOutline.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOutline : UserControl
    {
        /// <summary>
        /// Title of the last non-empty level-1 outline item, set while building Markdown in
        /// ChoosePPTTemplate; it becomes pptName in PPTDetails and is passed to WebView2Action.
        /// </summary>
        private string mainIdea = "";

        /// <summary>
        /// Server id of the generated outline, taken from the "id" message; editOutline and
        /// PPTDetails both send it, so it must arrive before those steps or they send it empty.
        /// </summary>
        private string outlineId = "";
        /// <summary>
        /// True while outline lines are still streaming in; Back, ChoosePPTTemplate and
        /// CreatPptTask refuse to run while it is set.
        /// </summary>
        private bool pptOutlineCreating;
        /// <summary>
        /// Set together with Cover by SelectedTemplate; an empty value blocks CreatPptTask.
        /// </summary>
        private string templateId = "";
        private string Cover = "";
        /// <summary>
        /// Set false whenever an outline request fails and back to true by the Back mouse handler.
        /// </summary>
        private bool outlineResult = true;

        /// <summary>
        /// First open MainWindow found when this control is created; every loading overlay, popup
        /// and JBImage access goes through it, and it is null if no MainWindow exists yet.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Static, so shared by all instances; each constructor replaces it with a new empty
        /// collection.
        /// </summary>
        public static ObservableCollection<PptOutlineModel> pptOutlineModelList;
        /// <summary>
        /// Backing list for the search results panel, refilled on each filter change.
        /// </summary>
        public ObservableCollection<TemplateModel> searchTemplateDatas { get; set; } = new ObservableCollection<TemplateModel>();


        public CreateOutline()
        {
            InitializeComponent();
            DataContext = new CreareDocumentViewModel();
            pptOutlineModelList = new ObservableCollection<PptOutlineModel>();
            //webView2配置
            webView.WebMessageReceived += WebView_WebMessageReceived;
            // Streamed outline results are handled by MyClass_MyEvent through this static event.
            welmetix.Api.Request.MyEvent7 += MyClass_MyEvent;
        }


        /// <summary>
        /// 生成大纲
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CreateOutLine(object sender, MouseButtonEventArgs e)
        {
            // The loading overlay is shown first, so every early return below closes it again.
            _mainWindow.ShowLoading();
            // An empty stored userid means nobody is logged in.
            if (UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.CloseLoading();
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (text.Text == "")
            {
                _mainWindow.CloseLoading();
                MessageBox.Show("请输入长文本！");
                return;
            }
            JObject requestParams = new JObject();
            requestParams.Add("outlineText", text.Text);
            // Cleared before the request so lines from an earlier outline don't mix with the new
            // stream.
            pptOutlineModelList.Clear();
            // The return value is not used; the outline list is filled only in MyClass_MyEvent.
            await RequestApi.getStreamOutlineByOutline(requestParams, "7");
        }

        /// <summary>
        /// Interprets each result by "code": 400, 417 and any other non-200 code close loading,
        /// show a message and clear both pptOutlineCreating and outlineResult, while 200 messages
        /// are dispatched by "type".
        /// </summary>
        private void MyClass_MyEvent(JObject result)
        {
            if (result["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();
                string msg = result["message"].ToString();
                // A usage-exhausted message sends users whose vipStatus is not "1" to the VIP
                // popup instead of a message box.
                if (msg.Contains("次数已用完"))
                {
                    if (UserInfo.GetSettingString("vipStatus") != "1")
                    {
                        _mainWindow.ShowVipPopup(null, null);
                        pptOutlineCreating = false;
                        outlineResult = false;
                    }
                    else
                    {
                        MessageBox.Show(msg);
                        pptOutlineCreating = false;
                        outlineResult = false;
                    }
                }
                else
                {
                    MessageBox.Show(msg);
                    pptOutlineCreating = false;
                    outlineResult = false;
                }
                return;
            }
            else if (result["code"].ToString() == "417")
            {
                string illegalTexts = "";
                // Code 417 carries the rejected words in data.illegalTexts; each one is followed
                // by two spaces, so ["a","b"] shows as "文本包含敏感词:a  b  ".
                JArray illegalTextsArray = (JArray)result["data"]["illegalTexts"];
                for (int i = 0; i < illegalTextsArray.Count; i++)
                {
                    illegalTexts = illegalTexts + illegalTextsArray[i].ToString() + "  ";
                }
                MessageBox.Show("文本包含敏感词:" + illegalTexts);
                _mainWindow.CloseLoading();
                pptOutlineCreating = false;
                outlineResult = false;
                return;
            }
            else if (result["code"].ToString() != "200")
            {
                _mainWindow.CloseLoading();
                pptOutlineCreating = false;
                outlineResult = false;
                string msg = result["message"].ToString();
                MessageBox.Show(msg);
                return;
            }
            else
            {
                try
                {
                    // Set on every 200 message, the last one included, so only the "tree" branch
                    // below ends the generating state.
                    pptOutlineCreating = true;
                    // Switches to the outline panel on the first successful message; later
                    // messages set the same state again.
                    preSelect.Visibility = Visibility.Hidden;
                    PPTOutline.Visibility = Visibility.Visible;
                    PPTTemplate.Visibility = Visibility.Hidden;
                    PPTResult.Visibility = Visibility.Hidden;
                    _mainWindow.CloseLoading();

                    // "id" gives the outline id, "stream" one outline line with its level, and
                    // "tree" marks the end; any other type only causes the panel switch above.
                    string type = result["type"].ToString();
                    if (type == "id")
                    {
                        outlineId = result["data"].ToString();
                    }
                    else if (type == "stream")
                    {
                        string level = result["data"]["level"].ToString();
                        string titles = result["data"]["text"].ToString();
                        PptOutlineModel pptOutlineModel = new PptOutlineModel(titles, level);
                        pptOutlineModelList.Add(pptOutlineModel);
                        // Reassigning the same collection keeps the binding, and new items appear
                        // because the collection is observable.
                        PPTOutlineStreamList.ItemsSource = pptOutlineModelList;
                        // Moves one viewport height further down so the newest line stays in view;
                        // WPF clamps the offset at the end of the content.
                        PPTOutlineStreamScrollViewer.ScrollToVerticalOffset(PPTOutlineStreamScrollViewer.ActualHeight + PPTOutlineStreamScrollViewer.VerticalOffset);
                    }
                    else if (type == "tree")
                    {
                        // Ends generating, which re-enables Back, template choice and PPT
                        // creation.
                        pptOutlineCreating = false;
                    }

                }
                catch (Exception ex)
                {
                    _mainWindow.CloseLoading();
                    MessageBox.Show(ex.Message);
                }
                return;
            }
        }

        private void Back(object sender, MouseButtonEventArgs e)
        {
            // Blocked while streaming so the input panel can't be reopened while lines still
            // arrive.
            if (pptOutlineCreating)
            {
                MessageBox.Show("生成中,请稍等...");
                return;
            }
            // Returning to the input panel resets the failure flag for the next attempt.
            outlineResult = true;
            preSelect.Visibility = Visibility.Visible;
            PPTOutline.Visibility = Visibility.Hidden;
            PPTTemplate.Visibility = Visibility.Hidden;
            PPTResult.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Final step from the template panel: checks the generating state, login and template
        /// choice, refreshes membership for non-members, then hands off to PPTDetails.
        /// </summary>
        private async void CreatPptTask(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (pptOutlineCreating)
                {
                    MessageBox.Show("生成中,请稍等...");
                    return;
                }
                // This uses the WebView2 overlay rather than the normal loading one, and each
                // guard below closes that same overlay before returning.
                _mainWindow.ShowWebView2Loading();
                if (UserInfo.GetSettingString("userid") == "")
                {
                    _mainWindow.CloseWebView2Loading();
                    _mainWindow.ShowLoginPopup(null, null);
                    return;
                }
                if (templateId == "")
                {
                    _mainWindow.CloseWebView2Loading();
                    MessageBox.Show("请选择模板");
                    return;
                }
                // Only non-members re-query payment info, so a membership gained since login is
                // picked up before vipStatus goes into the page URL.
                if (UserInfo.GetSettingString("vipStatus") != "1")
                {
                    // 同步更新是否会员状态
                    JObject result = await RequestApi.getPaymentInfo(null);
                    string status = result["status"].ToString();
                    // Only status "0" overwrites the three stored settings; any other status keeps
                    // the current values.
                    if (status.Equals("0"))
                    {
                        UserInfo.UpdateSettingString("userid", result["userid"].ToString());
                        UserInfo.UpdateSettingString("vipendtime", result["vipendtime"].ToString());
                        UserInfo.UpdateSettingString("vipStatus", result["vipStatus"].ToString());
                    }
                }
                // Errors inside PPTDetails are caught there; this catch covers the guards and the
                // payment query.
                PPTDetails();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                _mainWindow.CloseWebView2Loading();
            }

        }

        /// <summary>
        /// Returns from the template panel to the outline panel without any state check, keeping
        /// the current list and template choice.
        /// </summary>
        private void BackToPPTOutLine(object sender, MouseButtonEventArgs e)
        {
            preSelect.Visibility = Visibility.Hidden;
            PPTOutline.Visibility = Visibility.Visible;
            PPTTemplate.Visibility = Visibility.Hidden;
            PPTResult.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Flattens the outline list into Markdown, saves it with editOutline under outlineId, and
        /// shows the template panel only when the server answers 200.
        /// </summary>
        private async void ChoosePPTTemplate(object sender, MouseButtonEventArgs e)
        {
            if (pptOutlineCreating)
            {
                MessageBox.Show("生成中,请稍等...");
                return;
            }
            _mainWindow.ShowLoading();
            string markDownStr = "";
            // Each flag turns false at a blank item of its own level and turns true again only at
            // the next item of that same level; while a flag is false, deeper items are skipped.
            bool firstLevel = true, SecondLevel = true, thirdLevel = true;
            foreach (var item in pptOutlineModelList)
            {
                // Levels other than "1" to "4" match no case and are dropped.
                string levelType = item.level.ToString();
                switch (levelType)
                {
                    case "1":
                        firstLevel = true;
                        if (item.title.Length > 0)
                        {
                            markDownStr = markDownStr + "# " + item.title + "\n";
                            // Later titled level-1 items overwrite this, so mainIdea ends as the
                            // last non-empty one.
                            mainIdea = item.title;
                        }
                        else
                        {
                            firstLevel = false;
                        }
                        break;
                    case "2":
                        SecondLevel = true;
                        if (!firstLevel)
                        {
                            // Inside the switch, continue moves to the next outline item, so
                            // SecondLevel has already been reset but nothing is written.
                            continue;
                        }
                        if (item.title.Length > 0)
                        {
                            markDownStr = markDownStr + "## " + item.title + "\n";
                        }
                        else
                        {
                            SecondLevel = false;
                        }
                        break;
                    case "3":
                        thirdLevel = true;
                        if (!firstLevel || !SecondLevel)
                        {
                            continue;
                        }
                        if (item.title.Length > 0)
                        {
                            markDownStr = markDownStr + "### " + item.title + "\n";
                        }
                        else
                        {
                            thirdLevel = false;
                        }
                        break;
                    case "4":
                        // Level-4 items become bullets only under three titled ancestors; for
                        // example (1,"A"),(2,"B"),(3,""),(4,"x"),(3,"C"),(4,"y") gives "# A\n##
                        // B\n### C\n- y\n".
                        if (firstLevel && SecondLevel && thirdLevel)
                        {
                            if (item.title.Length > 0)
                            {
                                markDownStr = markDownStr + "- " + item.title + "\n";
                            }
                        }
                        break;
                }
            }
            JObject requestParams = new JObject();
            requestParams.Add("markDownStr", markDownStr);
            requestParams.Add("outlineId", outlineId);
            JObject result = await RequestApi.editOutline(requestParams);
            // Same code handling as MyClass_MyEvent, but failures here leave pptOutlineCreating
            // and outlineResult unchanged and keep the outline panel open.
            if (result["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();
                string msg = result["message"].ToString();
                if (msg.Contains("次数已用完"))
                {
                    if (UserInfo.GetSettingString("vipStatus") != "1")
                    {
                        _mainWindow.ShowVipPopup(null, null);
                        return;
                    }
                    else
                    {
                        MessageBox.Show(msg);
                    }
                }
                else
                {
                    MessageBox.Show(msg);
                }
                return;
            }
            else if (result["code"].ToString() == "417")
            {
                string illegalTexts = "";
                JArray illegalTextsArray = (JArray)result["data"]["illegalTexts"];
                for (int i = 0; i < illegalTextsArray.Count; i++)
                {
                    illegalTexts = illegalTexts + illegalTextsArray[i].ToString() + "  ";
                }
                MessageBox.Show("文本包含敏感词:" + illegalTexts);
                _mainWindow.CloseLoading();
                return;
            }
            else if (result["code"].ToString() != "200")
            {
                _mainWindow.CloseLoading();
                MessageBox.Show(result["message"].ToString());
                return;
            }
            // Reached only on code "200".
            preSelect.Visibility = Visibility.Hidden;
            PPTOutline.Visibility = Visibility.Hidden;
            PPTTemplate.Visibility = Visibility.Visible;
            PPTResult.Visibility = Visibility.Hidden;
            _mainWindow.CloseLoading();
        }

        /// <summary>
        /// Expects the clicked element's DataContext to be a TemplateModel; its id and cover link
        /// are kept for PPTDetails.
        /// </summary>
        private void SelectedTemplate(object sender, RoutedEventArgs e)
        {
            TemplateModel templateModel = (sender as FrameworkElement).DataContext as TemplateModel;
            templateId = templateModel.id;
            Cover = templateModel.coverLink;
        }

        /// <summary>
        /// Unlike the Back mouse handler, this public overload resets the panels without checking
        /// pptOutlineCreating or resetting outlineResult.
        /// </summary>
        public void Back()
        {
            preSelect.Visibility = Visibility.Visible;
            PPTOutline.Visibility = Visibility.Hidden;
            PPTTemplate.Visibility = Visibility.Hidden;
            PPTResult.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Builds the page address: outlineId, Cover, templateId and mainIdea are wrapped by
        /// Param.requestParamPPT, encrypted with DesUtil.Encrypt, URL-encoded as UTF-8 into
        /// newUserinfo, and followed by appid, platform=win, the current vipStatus and type=0.
        /// </summary>
        private void PPTDetails()
        {
            try
            {
                JObject param0 = new JObject();
                param0.Add("outlineId", outlineId);
                param0.Add("coverLink", Cover);
                param0.Add("templateId", templateId);
                param0.Add("pptName", mainIdea);

                JObject param = Param.requestParamPPT("pptTaskStream", param0, "0");
                string key = "YOUR_KEY";
                string encryptStr = DesUtil.Encrypt(param.ToString(), key);
                // URL-encoding stops characters in the encrypted text that are reserved in query
                // strings from splitting or changing the parameters.
                string encodedStr = HttpUtility.UrlEncode(encryptStr, System.Text.Encoding.UTF8);
                string url = APP.PptWebUrl;
                string params1 = "?newUserinfo=" + encodedStr;
                string appid = "&appid=" + APP.AppId;
                string platform = "&platform=win";
                string vipStatus = "&vipStatus=" + UserInfo.GetSettingString("vipStatus");
                string type = "&type=0";
                string URLHref = url + params1 + appid + platform + vipStatus + type;
                // CoreWebView2 is null until the control's WebView2 environment has initialized,
                // so a missing runtime surfaces here as an exception and lands in the catch below.
                webView.CoreWebView2.Navigate(URLHref);

                preSelect.Visibility = Visibility.Hidden;
                PPTOutline.Visibility = Visibility.Hidden;
                PPTTemplate.Visibility = Visibility.Hidden;
                PPTResult.Visibility = Visibility.Visible;
                // The result panel replaces the others, and the main window's JBImage is hidden
                // while the page is shown.
                _mainWindow.JBImage.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                _mainWindow.CloseWebView2Loading();
                // The installer download is offered only when Download reports that the runtime is
                // missing; any other error just shows its message.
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
            // The page's message is forwarded together with mainIdea as the title and the fixed
            // value 3.
            string webMessageString = e.TryGetWebMessageAsString();
            // 执行来自 WebView2 的操作
            WebView2Action.action(webMessageString, mainIdea, 3);
        }



        private void ClearText(object sender, MouseButtonEventArgs e)
        {
            MessageBoxResult sure = MessageBox.Show("是否确定清除文本？", APP.AppName, MessageBoxButton.YesNo);
            if (sure != MessageBoxResult.Yes)
            {
                return;
            }
            // Setting Text raises text_TextChanged, so the counter drops to 0.
            this.text.Text = "";
        }

        private void text_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Counts UTF-16 characters, so "你好" shows 2.
            textLength.Text = text.Text.Length.ToString();
        }

        private void filtTemplateList_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The trimmed text decides the view: empty returns to the category list, and anything
            // else shows matching templates.
            string conditions = filtTemplateList.Text.Trim();
            if ("" == conditions)
            {
                templateOfType.Visibility = Visibility.Visible;
                searchTemplateList.Visibility = Visibility.Hidden;
            }
            else
            {
                // Cleared first so results from the previous keystroke don't pile up.
                searchTemplateDatas.Clear();
                // The template JSON is parsed again on every change; its top level must be an
                // array or the cast throws.
                string fileMsg = CommonDate.templateDatas;
                JArray jsonArray = (JArray)JsonConvert.DeserializeObject(fileMsg);
                Collection<TemplateModel> templateModels = jsonArray.ToObject<Collection<TemplateModel>>();
                // String.Contains is an ordinal, case-sensitive substring match, so "Report" does
                // not match "report".
                var memSel = templateModels.Where(a => a.fileName.Contains(filtTemplateList.Text.Trim().ToString()));
                List<TemplateModel> templates = memSel.ToList();
                searchTemplateDatas.AddRange(templates);
                templateOfType.Visibility = Visibility.Hidden;
                searchTemplateList.Visibility = Visibility.Visible;
                beFiltTemplateList.ItemsSource = searchTemplateDatas;
            }
        }


    }
}
