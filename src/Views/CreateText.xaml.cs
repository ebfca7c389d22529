/*
 * Turns pasted long text into a PowerPoint outline, lets the user edit it and pick a template, and
 * then opens the finished deck in an embedded WebView2 page. CreateOutLine starts a streamed
 * outline request, and MyClass_MyEvent receives each JObject raised by Request.MyEvent6 and adds
 * outline items to the static pptOutlineModelList. ChoosePPTTemplate turns that list into markdown
 * and saves it under outlineId. SelectedTemplate records the chosen template, and CreatPptTask
 * passes outlineId, templateId, Cover and mainIdea to PPTDetails, which builds the page URL. Four
 * panels (preSelect, PPTOutline, PPTTemplate, PPTResult) are switched so that one is visible at a
 * time, and pptOutlineCreating blocks most moves between them while items are still streaming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using welmetix.Api;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using welmetix.Utils;
using System.Web;
using welmetix.Models;
using welmetix.Common;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Microsoft.Web.WebView2.Core;
using Microsoft.Expression.Drawing.Core;
namespace welmetix.Views
{
    /// <summary>
    /// CreateText.xaml 的交互逻辑
    /// </summary>
    public partial class CreateText : UserControl
    {
        //主题
        private string mainIdea = "";
        /// <summary>
        /// Set on each successful stream message and cleared by an error code or by the "tree"
        /// message; Back, ChoosePPTTemplate and CreatPptTask refuse to go on while it is true.
        /// </summary>
        private bool pptOutlineCreating;

        /// <summary>
        /// Holds the template search results; filtTemplateList_TextChanged refills it on each
        /// non-blank query, and beFiltTemplateList shows it.
        /// </summary>
        public ObservableCollection<TemplateModel> searchTemplateDatas { get; set; } = new ObservableCollection<TemplateModel>();
        //ppt大纲列表
        public static ObservableCollection<PptOutlineModel> pptOutlineModelList;
        //大纲Id
        private string outlineId = "";
        //模板Id
        private string templateId = "";

        /// <summary>
        /// Cover link of the template chosen in SelectedTemplate; PPTDetails sends it as coverLink.
        /// </summary>
        private string Cover = "";
        //大纲生成标识
        private Boolean outlineResult = true;
        /// <summary>
        /// Found once, when the control is created, so a MainWindow must already be open; the
        /// loading overlays and the login and VIP popups all go through it.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public CreateText()
        {
            InitializeComponent();
            this.DataContext = new CreareDocumentViewModel();
            //初始化ppt大纲列表
            pptOutlineModelList = new ObservableCollection<PptOutlineModel>();
            // Messages posted by the page that PPTDetails navigates to arrive here.
            webView.WebMessageReceived += WebView_WebMessageReceived;
            // Outline results arrive through this event as JObjects with code, type and data
            // fields, not through the return value of the request in CreateOutLine.
            Request.MyEvent6 += MyClass_MyEvent;
        }

       

        //创建ppt大纲
        private async void CreateOutLine(object sender, MouseButtonEventArgs e)
        {
            // The overlay is shown before the checks, so each early exit below must close it
            // again.
            _mainWindow.ShowLoading();
            // An empty stored userid counts as not logged in.
            if (UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.CloseLoading();
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            // Only an exactly empty box is rejected; text made only of spaces is still sent.
            if (text.Text == "")
            {
                _mainWindow.CloseLoading();
                MessageBox.Show("请输入长文本！");
            }
            else
            {
                JObject pptOutlineBody = new JObject();
                pptOutlineBody.Add("longText", text.Text);
                //新的一次生成先清空数据
                pptOutlineModelList.Clear();
                // The returned value is not used; MyClass_MyEvent fills the outline as messages
                // arrive.
                await RequestApi.getStreamOutlineByLongText(pptOutlineBody, "6");
            }
        }
        private void MyClass_MyEvent(JObject result)
        {
            // Each failure branch closes the overlay and clears pptOutlineCreating, so the
            // navigation buttons work again after an error.
            if (result["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();



                var message = result["message"].ToString();
                // When the message says the allowed uses are spent and the stored vipStatus is not
                // "1", the VIP popup is offered instead of the raw message.
                if (message.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else
                {
                    MessageBox.Show(message);
                }
                pptOutlineCreating = false;
                outlineResult = false;
                return;
            }
            else if (result["code"].ToString() == "417")
            {
                string illegal = "";
                JArray illegalTexts = (JArray)result["data"]["illegalTexts"];
                // Joins the flagged words with two spaces after each one; for example ["a","b"]
                // gives "a  b  ".
                for (int i = 0; i < illegalTexts.Count; i++)
                {
                    illegal = illegal + illegalTexts[i].ToString() + "  ";
                }
                MessageBox.Show("文本包含敏感词:" + illegal);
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
                string errmessage = result["message"].ToString();
                MessageBox.Show(errmessage);
                return;
            }
            try
            {
                // Any 200 message, even the closing "tree" one, first sets the flag and switches
                // to the outline panel; the "tree" branch below then clears the flag.
                pptOutlineCreating = true;
                PPTOutline.Visibility = Visibility.Visible;
                PPTTemplate.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Collapsed;
                preSelect.Visibility = Visibility.Collapsed;
                _mainWindow.CloseLoading();


                // "id" stores the outline key that editOutline and PPTDetails need later, "stream"
                // adds one item with its level and text, and "tree" ends generation; any other
                // type only switches the panels.
                string type = result["type"].ToString();
                if (type == "id")
                {
                    outlineId = result["data"].ToString();
                }
                else if (type == "stream")
                {
                    string level1 = result["data"]["level"].ToString();
                    string outlineTitle1 = result["data"]["text"].ToString();
                    //ppt大纲内容
                    pptOutlineModelList.Add(new PptOutlineModel(outlineTitle1, level1));
                    //初始化ppt大纲显示
                    PPTOutlineStreamList.ItemsSource = pptOutlineModelList;
                    //滚动到底部
                    PPTOutlineStreamScrollViewer.ScrollToVerticalOffset(PPTOutlineStreamScrollViewer.ActualHeight + PPTOutlineStreamScrollViewer.VerticalOffset);
                }
                else if (type == "tree")
                {
                    pptOutlineCreating = false;
                }
            }
            catch (Exception ex)
            {
                _mainWindow.CloseLoading();
                MessageBox.Show(ex.Message);
            }
        }

        private void Back(object sender, MouseButtonEventArgs e)
        {
            // Leaving while items still stream would hide the panel that new items are added to,
            // so the move is refused.
            if (pptOutlineCreating)
            {
                System.Windows.MessageBox.Show("生成中,请稍等...");
                return;
            }
            outlineResult = true;
            preSelect.Visibility = Visibility.Visible;
            PPTOutline.Visibility = Visibility.Collapsed;
                PPTTemplate.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Collapsed;
        }

        //创建PPT
        private async void CreatPptTask(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (pptOutlineCreating)
                {
                    System.Windows.MessageBox.Show("生成中,请稍等...");
                    return;
                }
                // This overlay is closed on every early exit and in the catch; the success path
                // leaves closing it to code outside this method.
                _mainWindow.ShowWebView2Loading();

                //检测是否登陆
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

                //非VIP会员
                if (UserInfo.GetSettingString("vipStatus") != "1")
                {
                            JObject submitOrder = await RequestApi.getPaymentInfo(null);

                            string status = submitOrder["status"].ToString();
                            // Only status "0" updates the stored userid, vipendtime and vipStatus;
                            // any other status keeps the old settings and still goes on to
                            // PPTDetails.
                            if (status.Equals("0"))
                            {
                                UserInfo.UpdateSettingString("userid", submitOrder["userid"].ToString());
                                UserInfo.UpdateSettingString("vipendtime", submitOrder["vipendtime"].ToString());
                                UserInfo.UpdateSettingString("vipStatus", submitOrder["vipStatus"].ToString());
                            }
                }
                PPTDetails();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                _mainWindow.CloseWebView2Loading();
            }
        }
        
        private void BackToPPTOutLine(object sender, MouseButtonEventArgs e)
        {
            // Unlike the other handlers, this one does not check pptOutlineCreating.
            preSelect.Visibility = Visibility.Collapsed;
            PPTOutline.Visibility = Visibility.Visible;
            PPTTemplate.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;


        }

        //选择PPT生成模板
        private async void ChoosePPTTemplate(object sender, MouseButtonEventArgs e)
        {
            if (pptOutlineCreating)
            {
                System.Windows.MessageBox.Show("生成中,请稍等...");
                return;
            }
            _mainWindow.ShowLoading();


            // Each flag says whether the latest heading at its level had a title; an empty title
            // at a level drops the deeper items below it until a new heading at that level or
            // higher sets the flag again.
            string mdString = "";
            Boolean lev_1 = true;
            Boolean lev_2 = true;
            Boolean lev_3 = true;

            // Levels 1 to 4 become "# ", "## ", "### " and "- " lines, and unknown levels are
            // skipped. Example: (1,"A"), (2,""), (3,"x"), (2,"B"), (4,"y") gives "# A\n## B\n-
            // y\n", because the empty level-2 title drops "x" and "B" turns lev_2 back on.
            foreach (var data in pptOutlineModelList)
            {
                switch (data.level.ToString())
                {
                    case "1":
                        //ppt封面
                        lev_1 = true;
                        if (data.title.Length > 0)
                        {
                            mdString = mdString + "# " + data.title + "\n";
                            // The last non-empty level-1 title becomes the deck name that
                            // PPTDetails and WebView2Action receive.
                            mainIdea= data.title;
                        }
                        else
                        {
                            lev_1 = false;
                        }
                        break;
                    case "2":
                        lev_2 = true;
                        if (!lev_1)
                        {
                            break;
                        }
                        if (data.title.Length > 0)
                        {
                            mdString = mdString + "## " + data.title + "\n";
                        }
                        else
                        {
                            lev_2 = false;
                        }
                        break;
                    case "3":
                        lev_3 = true;
                        if (!lev_2 || !lev_1)
                        {
                            break;
                        }
                        if (data.title.Length > 0)
                        {
                            mdString = mdString + "### " + data.title + "\n";
                        }
                        else
                        {
                            lev_3 = false;
                        }
                        break;
                    case "4":
                        // A level-4 item with an empty title is skipped, but it does not change
                        // any flag.
                        if (lev_1 && lev_2 && lev_3)
                        {
                            if (data.title.Length > 0)
                            {
                                mdString = mdString + "- " + data.title + "\n";
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            
                    //将修改后的ppt大纲传入后台保存
                    
                    JObject editOutlineBody = new JObject();
                    // The edited outline is saved under the outlineId from the stream's "id"
                    // message, so the stream must have delivered one before this call.
                    editOutlineBody.Add("markDownStr", mdString);
                    editOutlineBody.Add("outlineId", outlineId);
                    JObject editOutlineResult = await RequestApi.editOutline(editOutlineBody);
                    // Same code handling as the stream handler, but pptOutlineCreating is left as
                    // it is, and the template panel opens only after a 200.
                    if (editOutlineResult["code"].ToString() == "400")
                    {
                        _mainWindow.CloseLoading();

                        var message = editOutlineResult["message"].ToString();
                        if (message.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                        {
                            _mainWindow.ShowVipPopup(null, null);
                        }
                        else
                        {
                            MessageBox.Show(message);
                        }
                        return;
                    }
                    else if(editOutlineResult["code"].ToString() == "417")
                    {
                        string illegal = "";
                        JArray illegalTexts=(JArray)editOutlineResult["data"]["illegalTexts"];
                        for (int i = 0; i < illegalTexts.Count; i++)
                        {
                            illegal = illegal + illegalTexts[i].ToString() + "  ";
                        }
                        MessageBox.Show("文本包含敏感词:" + illegal);
                        _mainWindow.CloseLoading();
                        return;
                    }
                    else if (editOutlineResult["code"].ToString() != "200")
                    {
                        _mainWindow.CloseLoading();
                        MessageBox.Show(editOutlineResult["message"].ToString());
                        return;
                    }
                    preSelect.Visibility = Visibility.Collapsed;
                    PPTOutline.Visibility = Visibility.Collapsed;
            PPTTemplate.Visibility = Visibility.Visible;
                    PPTResult.Visibility = Visibility.Collapsed;
                    _mainWindow.CloseLoading();
        }

        //选择模板
        private void SelectedTemplate(object sender, RoutedEventArgs e)
        {
            //使用Sender获取在列表中的实例，再获取本实例中的模板属性Id
            TemplateModel templateModel = (sender as FrameworkElement).DataContext as TemplateModel;
            // Choosing a template only records the id and cover; nothing is sent until
            // CreatPptTask calls PPTDetails.
            templateId = templateModel.id;
            Cover = templateModel.coverLink;
        }

        /// <summary>
        /// Public reset to the start panel; unlike the click handler, it neither checks
        /// pptOutlineCreating nor resets outlineResult.
        /// </summary>
        public void Back()
        {
            preSelect.Visibility = Visibility.Visible;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTTemplate.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;
        }

        private void PPTDetails()
        {
            try
            {
                JObject ppt_info = new JObject();
                ppt_info.Add("outlineId", outlineId);
            ppt_info.Add("coverLink", Cover);
            ppt_info.Add("templateId", templateId);
            ppt_info.Add("pptName", mainIdea);
            // The outline, cover, template and name are wrapped as a pptTaskStream request,
            // encrypted with DesUtil and passed to the page as the newUserinfo query value.
            JObject openppt = Param.requestParamPPT("pptTaskStream", ppt_info,"0");
            
            string key = "CHANGEME";
            string user_token = DesUtil.Encrypt(openppt.ToString(), key);
            
            // URL encoding keeps any reserved characters in the encrypted text inside a single
            // query value.
            string encodedString = HttpUtility.UrlEncode(user_token, System.Text.Encoding.UTF8);
            string url1 = APP.PptWebUrl;
            string url2 = "?newUserinfo=" + encodedString;
            string url3 = "&appid="+ APP.AppId;
            string url4 = "&platform=win";
            string url5 = "&vipStatus=" + UserInfo.GetSettingString("vipStatus");
            string url6 = "&type=0";

            string openWebUrl = url1 + url2 + url3 + url4 + url5+url6;
                System.Console.WriteLine("url：" + url1);
                // If the WebView2 core is not ready yet, this throws, and the catch below decides
                // between showing the error and offering the runtime download.
                webView.CoreWebView2.Navigate(openWebUrl);

                    preSelect.Visibility = Visibility.Collapsed;
                    PPTOutline.Visibility = Visibility.Collapsed;
                    PPTTemplate.Visibility = Visibility.Collapsed;
                    PPTResult.Visibility = Visibility.Visible;
                    // The result panel is shown only after navigation starts without error; the
                    // main window's JBImage is hidden at the same time.
                    _mainWindow.JBImage.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                _mainWindow.CloseWebView2Loading();
                // When the runtime is present, the error is only shown; otherwise the user is
                // offered the installer from APP.WebViewRuntimeUrl.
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
            string webMessage = e.TryGetWebMessageAsString();
            // Passes the page's raw string message on with the current deck name and the fixed
            // argument 2.
            WebView2Action.action(webMessage, mainIdea, 2);
        }

       

        private void ClearText(object sender, MouseButtonEventArgs e)
        {
            // Clearing asks for confirmation first, because the text cannot be brought back.
            MessageBoxResult result = MessageBox.Show("是否确定清除文本？", APP.AppName, MessageBoxButton.YesNo);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            text.Text = "";
        }

        private void text_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Shows the character count of the current text, including spaces and line breaks.
            textLength.Text = text.Text.Length.ToString();
        }

        private void filtTemplateList_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A blank query shows the category view again and leaves the old search results in
            // place.
            if ("" == filtTemplateList.Text.Trim())
            {
                templateOfType.Visibility = Visibility.Visible;
                searchTemplateList.Visibility = Visibility.Collapsed;
                return;
            }
            searchTemplateDatas.Clear();
            string templateDatas = CommonDate.templateDatas;
            // The template data is read from CommonDate.templateDatas and parsed again on each
            // keystroke.
            JArray template_array = (JArray)JsonConvert.DeserializeObject(templateDatas);
            Collection<TemplateModel> collection = template_array.ToObject<Collection<TemplateModel>>();
            // The file name must contain the trimmed query exactly, since string.Contains is
            // ordinal and case-sensitive, so "ab" matches "xabc" but not "xABc".
            List<TemplateModel> list = collection.Where(a => a.fileName.Contains(filtTemplateList.Text.Trim().ToString())).ToList();
            searchTemplateDatas.AddRange(list);
            templateOfType.Visibility = Visibility.Collapsed;
            searchTemplateList.Visibility = Visibility.Visible;
            // The search list shows searchTemplateDatas, which was cleared and refilled above.
            beFiltTemplateList.ItemsSource = searchTemplateDatas;
        }
    }
}
