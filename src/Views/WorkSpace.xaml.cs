/*
 * Runs a four-step wizard for building a presentation. The user enters a topic and presenter, the
 * outline arrives as a stream, and the edited outline is saved as Markdown. A template is then
 * picked, and the final build runs inside an embedded WebView2 page. The panels PPTCreate,
 * PPTOutline, PPTTemplate and PPTResult are toggled so that one is visible at a time. Results from
 * Request.MyEvent1 reach MyClass_MyEvent, which fills pptOutlineModelList and records outlineId;
 * ChoosePPTTemplate saves that list under outlineId, and PPTDetails passes outlineId, templateId,
 * cover, pptName and reporter to the web page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using welmetix.Api;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using welmetix.Common;
using welmetix.Models;
using welmetix.Utils;
using Microsoft.Expression.Drawing.Core;
using Microsoft.Web.WebView2.Core;

namespace welmetix.Views
{
    /// <summary>
    /// WorkSpace.xaml 的交互逻辑
    /// WorkSpace.xaml.cs 中的代码定义了一个 WorkSpace 类、
    /// 其中包含了应用程序主要的用户界面和逻辑
    /// </summary>
    #region 生成ppt界面
    public partial class WorkSpace
    {
        /// <summary>
        /// Backs the search result list; filtTemplateList_TextChanged refills it for each non-empty
        /// query and binds it to beFiltTemplateList.
        /// </summary>
        public ObservableCollection<TemplateModel> searchTemplateDatas { get; set; } = new ObservableCollection<TemplateModel>();
        /// <summary>
        /// Resolved once, when the view is built, to the first open MainWindow; its loading
        /// overlays and its login and VIP popups are used throughout, so that window must already
        /// exist.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        /// <summary>
        /// Set together with cover by SelectedTemplate; while it stays empty, CreatPptTask stops
        /// with a prompt to choose a template.
        /// </summary>
        private string templateId = "";
        private string mainIdea = "";
        /// <summary>
        /// Filled when the outline stream sends a message of type "id"; it is later sent to
        /// editOutline and into the PPT page parameters.
        /// </summary>
        private string outlineId = "";
        private string cover = "";
        /// <summary>
        /// Static, so every WorkSpace instance shares it; CreateOutLine sets it from the topic text
        /// and WebView2Action receives it with each page message.
        /// </summary>
        public static string pptName = "";
        /// <summary>
        /// Holds streamed outline entries in arrival order, each with a title and a level string;
        /// ChoosePPTTemplate turns them into Markdown.
        /// </summary>
        private ObservableCollection<PptOutlineModel> pptOutlineModelList;
        /// <summary>
        /// True from the first successful stream message until a "tree" message; any error code
        /// also clears it. While it is set, ReCreatePPT and ChoosePPTTemplate refuse to leave the
        /// outline panel.
        /// </summary>
        private Boolean pptOutlineCreating;
        /// <summary>
        /// Set to false on any outline error code, and back to true by ReCreatePPT.
        /// </summary>
        private Boolean outlineResult = true;
        //PPT语言
        private String language = "zh_hans";
        //页面
        private String sheet = "standard";
        //报告人
        private String reporter = "";

        /// <summary>
        /// Both handlers are attached once, here. The outline subscription is in place before any
        /// request, so streamed results started by CreateOutLine reach MyClass_MyEvent.
        /// </summary>
        public WorkSpace()
        {
            InitializeComponent();
            DataContext = new CommonViewModel();
            pptOutlineModelList = new ObservableCollection<PptOutlineModel>();
            /**
             * ppt成功回调
             */
            webView.WebMessageReceived += WebView_WebMessageReceived;
            /**
             * 订阅大纲输出事件
             */
            Request.MyEvent1 += new Request.MyDelegate(MyClass_MyEvent);
        }

        /// <summary>
        /// 示例标题选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelecteSampleTitle(object sender, RoutedEventArgs e)
        {
            // Copies the title of the clicked sample, taken from its DataContext, into the topic
            // box.
            var type = (sender as FrameworkElement).DataContext as TypeModel;
            this.text.Text = type.Title;
        }

        /// <summary>
        /// 生成大纲
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public async void CreateOutLine(Object sender, MouseButtonEventArgs e)
        {
            // The loading overlay is shown before the checks, so each early return below closes it
            // first. The checks run in order: login, then topic, then presenter name.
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
                System.Windows.MessageBox.Show("请输入PPT主题！");
                return;
            }
            if (presenterText.Text.Trim() == "")
            {
                _mainWindow.CloseLoading();
                System.Windows.MessageBox.Show("请输入汇报人姓名");
                return;
            }
            // Stores the untrimmed topic text; the check above only rejects text that is blank
            // after trimming.
            pptName = text.Text;

            // Only mainIdea, language and sheet carry user input here; the template, record and
            // cover fields go out as zero or empty.
            JObject json = new JObject() {
                    { "coverLink", "" },
                    { "isDemo", false },
                    { "mainIdea", text.Text },
                    { "outlineId", "" },
                    { "recordId", 0 },
                    { "templateId", 0 },
                    { "language", language },
                    { "sheet", sheet}
                };
            // Cleared before the request so that entries streamed for a new topic do not append to
            // the previous outline.
            pptOutlineModelList.Clear();
            // The outline is not returned from this await; it arrives message by message through
            // MyClass_MyEvent, and the loading overlay stays up until the first message.
            await RequestApi.getStreamOutline(json, "1");

        }

        /// <summary>
        /// @大纲生成事件输出
        /// </summary>
        /// <param name="result"></param>
        private void MyClass_MyEvent(JObject result)
        {

            // Handles one stream message at a time. Codes 400 and 417, and any other code not
            // equal to 200, stop creation. For 400, the VIP popup replaces the message box only
            // when the message contains the quota-exhausted phrase and vipStatus is not "1".
            if (result["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();
                var codeMsg = result["message"].ToString();
                if (codeMsg.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else
                {
                    System.Windows.MessageBox.Show(codeMsg);
                }

                pptOutlineCreating = false;
                //大纲生成错误
                outlineResult = false;
                return;
            }
            else if (result["code"].ToString() == "417")
            {
                String textMessage = "";
                // A 417 reply lists the flagged texts; each is followed by two spaces, so
                // ["a","b"] is shown as "a  b  ".
                JArray illegalTexts = (JArray)result["data"]["illegalTexts"];
                for (var p = 0; p < illegalTexts.Count; p++)
                {
                    textMessage = textMessage + illegalTexts[p].ToString() + "  ";
                }
                System.Windows.MessageBox.Show("文本包含敏感词:" + textMessage);
                _mainWindow.CloseLoading();
                pptOutlineCreating = false;
                //大纲生成错误
                outlineResult = false;
                return;
            }
            else if (result["code"].ToString() != "200")
            {
                _mainWindow.CloseLoading();
                var codeMsg = result["message"].ToString();
                pptOutlineCreating = false;
                //大纲生成错误
                outlineResult = false;
                System.Windows.MessageBox.Show(codeMsg);
                return;
            }
            try
            {
                // Every successful message sets the creating flag and re-shows the outline panel,
                // so the first streamed line switches the view and closes the loading overlay.
                pptOutlineCreating = true;
                PPTCreate.Visibility = Visibility.Collapsed;
                PPTOutline.Visibility = Visibility.Visible;
                PPTTemplate.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Collapsed;
                _mainWindow.CloseLoading();
                //加载大纲
                if (result["type"].ToString() == "id")
                {
                    outlineId = result["data"].ToString();
                }//流数据
                else if (result["type"].ToString() == "stream")
                {
                    pptOutlineModelList.Add(new PptOutlineModel(result["data"]["text"].ToString(),
                        result["data"]["level"].ToString()));
                    // Reassigning ItemsSource on each entry points at the same collection every
                    // time.
                    PPTOutlineStreamList.ItemsSource = pptOutlineModelList;
                    //滚动条始终在最下面
                    PPTOutlineStreamScrollViewer.ScrollToVerticalOffset(PPTOutlineStreamScrollViewer.ActualHeight + PPTOutlineStreamScrollViewer.VerticalOffset);
                }//树
                else if (result["type"].ToString() == "tree")
                {
                    pptOutlineCreating = false;
                }
            }
            catch (Exception ex)
            {
                // Reached, for example, when a message lacks a type, or a stream message lacks
                // text or level; the creating flag keeps its value in that case.
                _mainWindow.CloseLoading();
                System.Windows.MessageBox.Show(ex.Message);
            }


        }

        /// <summary>
        /// 重新生成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReCreatePPT(Object sender, MouseButtonEventArgs e)
        {
            // Goes back to the input panel only after streaming ends; the outline list and
            // outlineId are kept until the next CreateOutLine clears them.
            if (pptOutlineCreating)
            {
                System.Windows.MessageBox.Show("生成中,请稍等...");
                return;
            }
            outlineResult = true;
            PPTCreate.Visibility = Visibility.Visible;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTTemplate.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 选择模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ChoosePPTTemplate(Object sender, MouseButtonEventArgs e)
        {
            if (pptOutlineCreating)
            {
                System.Windows.MessageBox.Show("生成中,请稍等...");
                return;
            }
            _mainWindow.ShowLoading();
            // Builds Markdown from the entries: level 1 becomes "# ", level 2 "## ", level 3 "###
            // " and level 4 "- ". An empty title hides everything below it until the next heading
            // of the same or higher level. For example, levels 1 "A", 2 "", 3 "C", 4 "D" give only
            // "# A\n".
            string data = "";
            //判断设置是否在上一段
            bool isTitle1 = true;
            bool isTitle2 = true;
            bool isTitle3 = true;
            foreach (PptOutlineModel model in pptOutlineModelList)
            {
                // Levels are compared as strings; entries whose level is not "1" to "4" are
                // dropped.
                switch (model.level.ToString())
                {
                    case "1":
                        isTitle1 = true;
                        if (model.title.Length > 0)
                        {
                            data = data + "# " + model.title + "\n";
                        }
                        else
                        {
                            isTitle1 = false;
                        }
                        break;
                    case "2":
                        isTitle2 = true;
                        // Inside the switch, continue moves the foreach on to the next entry, so
                        // the child is skipped without output.
                        if (!isTitle1)
                            continue;
                        if (model.title.Length > 0)
                        {
                            data = data + "## " + model.title + "\n";
                        }
                        else
                        {
                            isTitle2 = false;
                        }
                        break;
                    case "3":
                        isTitle3 = true;
                        if (!(isTitle1 && isTitle2))
                            continue;
                        if (model.title.Length > 0)
                        {
                            data = data + "### " + model.title + "\n";
                        }
                        else
                        {
                            isTitle3 = false;
                        }
                        break;
                    case "4":
                        // Level 4 has no flag of its own; it needs all three parent flags plus a
                        // non-empty title.
                        if (isTitle1 && isTitle2 && isTitle3 && model.title.Length > 0)
                        {
                            data = data + "- " + model.title + "\n";
                        }
                        break;
                }
            }
            var param = new JObject();
            param.Add("markDownStr", data);
            param.Add("outlineId", outlineId);
            // Saves the edited outline on the server under outlineId; the template panel opens
            // only on code 200.
            var result = await RequestApi.editOutline(param);
            if (result["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();
                var codeMsg = result["message"].ToString();
                if (codeMsg.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else
                {
                    System.Windows.MessageBox.Show(codeMsg);
                }

                return;
            }
            else if (result["code"].ToString() == "417")
            {
                String textMessage = "";
                JArray illegalTexts = (JArray)result["data"]["illegalTexts"];
                for (var p = 0; p < illegalTexts.Count; p++)
                {
                    textMessage = textMessage + illegalTexts[p].ToString() + "  ";
                }
                System.Windows.MessageBox.Show("文本包含敏感词:" + textMessage);
                _mainWindow.CloseLoading();

                return;
            }
            else if (result["code"].ToString() != "200")
            {
                // For any other failure the loading overlay closes and the view stays on the
                // outline panel.
                _mainWindow.CloseLoading();
                var codeMsg = result["message"].ToString();
                System.Windows.MessageBox.Show(codeMsg);
            }
            else
            {
                PPTCreate.Visibility = Visibility.Collapsed;
                PPTOutline.Visibility = Visibility.Collapsed;
                PPTTemplate.Visibility = Visibility.Visible;
                PPTResult.Visibility = Visibility.Collapsed;
                _mainWindow.CloseLoading();
            }
        }

        /// <summary>
        /// 返回大纲编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackToPPTOutLine(Object sender, MouseButtonEventArgs e)
        {
            PPTCreate.Visibility = Visibility.Collapsed;
            PPTOutline.Visibility = Visibility.Visible;
            PPTTemplate.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 模板选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedTemplate(object sender, RoutedEventArgs e)
        {
            // Only records the chosen template's id and cover link; the panel does not change
            // until CreatPptTask runs.
            var datas = (sender as FrameworkElement).DataContext as TemplateModel;
            templateId = datas.id;
            cover = datas.coverLink;
        }

        /// <summary>
        /// 创建PPT
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CreatPptTask(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Uses the WebView2 loading overlay. The login and template checks each close it
                // before returning.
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
                    System.Windows.MessageBox.Show("请选择模板");
                    return;
                }

                // Users without vipStatus "1" refresh their payment info first. When status is
                // "0", userid, vipendtime and vipStatus are stored, so the vipStatus placed in the
                // page URL is current.
                if (UserInfo.GetSettingString("vipStatus") != "1")
                {
                    var vipResult = await RequestApi.getPaymentInfo(null);
                    var statuc = vipResult["status"].ToString();
                    if (statuc.Equals("0"))
                    {
                        UserInfo.UpdateSettingString("userid", vipResult["userid"].ToString());
                        UserInfo.UpdateSettingString("vipendtime", vipResult["vipendtime"].ToString());
                        UserInfo.UpdateSettingString("vipStatus", vipResult["vipStatus"].ToString());
                    }
                }

                //创建ppt
                PPTDetails();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                _mainWindow.CloseWebView2Loading();
            }
        }

        /// <summary>
        /// 返回转换为图片
        /// </summary>
        public void Back()
        {
            // Public reset to the topic input panel; it leaves outline, template and reporter
            // values as they are.
            PPTCreate.Visibility = Visibility.Visible;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTTemplate.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Wraps the build parameters with Param.requestParamPPT, encrypts them with DesUtil,
        /// URL-encodes the result and passes it as newUserinfo, along with the app id, platform,
        /// VIP status and type, in the PPT web page URL.
        /// </summary>
        private async void PPTDetails()
        {
            try
            {
                JObject param = new JObject() {
                    { "outlineId", outlineId},
                    { "coverLink", cover},
                    { "templateId", templateId },
                    { "pptName", pptName},
                    { "reporter", reporter}
                };

                JObject param2 = Param.requestParamPPT("pptTaskStream", param, "0");
                string key = "DESKEY00";
                string Data = DesUtil.Encrypt(param2.ToString(), key);
                // UrlEncode escapes characters of the encrypted string that have meaning in a
                // query string, such as '+' and '&', so the page receives the value intact.
                string encodedData = HttpUtility.UrlEncode(Data, Encoding.UTF8);

                string requestUrl = APP.PptWebUrl;
                string requestUrl2 = "?newUserinfo=" + encodedData;
                string requestUrl3 = "&appid=" + APP.AppId;
                string requestUrl4 = "&platform=win" ;
                string requestUrl7 = "&vipStatus=" + UserInfo.GetSettingString("vipStatus");
                string requestUrl5 = "&type=0";
                string requestUrl6 = requestUrl + requestUrl2 + requestUrl3 + requestUrl4 + requestUrl7 + requestUrl5;
                // CoreWebView2 is null until the control has initialized, so a failure here falls
                // to the catch below, which checks for a missing runtime.
                webView.CoreWebView2.Navigate(requestUrl6);
                _mainWindow.CloseLoading();
                PPTCreate.Visibility = Visibility.Collapsed;
                PPTOutline.Visibility = Visibility.Collapsed;
                PPTTemplate.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Visible;
                // Hides the main window's JBImage while the build page is on screen.
                _mainWindow.JBImage.Visibility = Visibility.Collapsed;
            }
            catch (Exception e)
            {
                // 处理异常
                _mainWindow.CloseWebView2Loading();
                // If the WebView2 runtime is installed, the error is just shown. Otherwise the
                // user is offered a download from APP.WebViewRuntimeUrl.
                if (!Download.WebViewRuntimeMissing())
                {
                    System.Windows.MessageBox.Show(e.Message);
                    return;
                }
                System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show("WebView缺少运行时环境，去下载MicrosoftEdgeWebview2Setup.exe安装文件", "提示", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    Download.DownloadWebViewRuntime(APP.WebViewRuntimeUrl);
                }

            }
        }

        private void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Only string messages from the page are read; each one is forwarded with the shared
            // pptName and a type of 0.
            var request = e.TryGetWebMessageAsString();
            WebView2Action.action(request, pptName, 0);
        }

        /// <summary>
        /// 模板搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void filtTemplateList_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty or blank query restores the category view and leaves the last search
            // results in the collection.
            if ("" == filtTemplateList.Text.Trim())
            {
                templateOfType.Visibility = Visibility.Visible;
                searchTemplateList.Visibility = Visibility.Collapsed;
                return;
            }
            searchTemplateDatas.Clear();
            // The cached template JSON from CommonDate.templateDatas is parsed again on every
            // keystroke. Templates are matched by fileName with string.Contains, which is
            // case-sensitive.
            string data = CommonDate.templateDatas;
            JArray jArray = (JArray)JsonConvert.DeserializeObject(data);
            var templateList = jArray.ToObject<Collection<TemplateModel>>();
            var searchlistData = templateList.Where(a => a.fileName.Contains(filtTemplateList.Text.Trim().ToString())).ToList();
            searchTemplateDatas.AddRange(searchlistData);
            templateOfType.Visibility = Visibility.Collapsed;
            searchTemplateList.Visibility = Visibility.Visible;
            beFiltTemplateList.ItemsSource = searchTemplateDatas;
        }

        /// <summary>
        /// PPT大纲语言选择
        ///  zh_hans 简体 zh_hant 繁体  en 英文
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LanguageChanged(object sender, SelectionChangedEventArgs e)
        {
            // Maps the selected display text to a language code. Any other text leaves the
            // previous value, which starts as "zh_hans".
            if (languageComboBox.SelectedItem != null)
            {
                var comboBoxItem = (ComboBoxItem)languageComboBox.SelectedItem;
                var choose = (string)comboBoxItem.Content;
                if (choose == "简体中文")
                {
                    language = "zh_hans";
                }
                if (choose == "繁体中文")
                {
                    language = "zh_hant";
                }
                if (choose == "英文")
                {
                    language = "en";
                }
            }
        }

        /// <summary>
        /// PPT大纲页面选择
        ///  standard 标准篇幅15页左右 lengthy 中长篇幅20页左右 superLengthy 超长篇幅25页左右
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PagesChanged(object sender, SelectionChangedEventArgs e)
        {
            // Maps the selected display text to a sheet code sent in the outline request. Any
            // other text leaves the previous value, which starts as "standard".
            if (pagesComboBox.SelectedItem != null)
            {
                var comboBoxItem = (ComboBoxItem)pagesComboBox.SelectedItem;
                var choose = (string)comboBoxItem.Content;
                if (choose == "标准篇幅15页左右")
                {
                    sheet = "standard";
                }
                if (choose == "中长篇幅20页左右")
                {
                    sheet = "lengthy";
                }
                if (choose == "超长篇幅25页左右")
                {
                    sheet = "superLengthy";
                }
            }
        }

        /// <summary>
        /// PPT汇报人输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void presenterChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Updated on each keystroke. CreateOutLine checks the same box for a name, but
            // reporter itself is sent only by PPTDetails.
            reporter = presenterText.Text;
        }

    }
    #endregion
}
