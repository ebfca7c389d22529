/*
 * Runs a year-end report screen with three modes, chosen by clicking a card: "1" writes a summary
 * with AI from form fields and turns that text into slides, "2" turns an uploaded document into
 * slides, and "3" streams an editable outline, then opens a web slide editor. Six panels act as
 * pages, and each navigation method makes one of them visible. Streamed replies reach
 * MyClass_MyEvent8 (summary text) and MyClass_MyEvent9 (outline items) as JSON objects with code,
 * message and data fields. A 15 ms timer types the summary out character by character. Shared
 * flags (isEnd, pptOutlineCreating) block navigation and new requests while a stream is running.
 */
using welmetix.Api;
using welmetix.Common;
using welmetix.Models;
using welmetix.Utils;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using TextBox = System.Windows.Controls.TextBox;

namespace welmetix.Views
{
    /// <summary>
    /// YearEnd.xaml 的交互逻辑
    /// </summary>
    public partial class YearEnd : UserControl
    {
        /// <summary>
        /// Found once, when the control is built, by scanning the application's open windows. It is
        /// null if no MainWindow exists yet, and every loading, popup and menu call goes through
        /// it.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        private TemplateModel templateModel;

        /// <summary>
        /// Holds the summary text received so far. A trailing '|' marks that the stream has
        /// finished, and Timer_Tick8 strips every '|' before showing the final text.
        /// </summary>
        string res_8 = "";
        string res_9 = "";
        /// <summary>
        /// True while the typing timer runs, so that new chunks only extend res_8 and do not start
        /// a second timer.
        /// </summary>
        bool isResult_8 = false;
        bool isResult_9 = false;
        /// <summary>
        /// timer_8 and currentIndex_8 drive the typing effect. currentIndex_8 counts how many
        /// characters of res_8 are already shown, and it is reset to 0 whenever the timer stops.
        /// </summary>
        DispatcherTimer timer_8;
        DispatcherTimer timer_9;
        int currentIndex_8 = 0;
        int currentIndex_9 = 0;
        /// <summary>
        /// True when no summary generation is running. YearEnd1Create sets it to false before
        /// sending, and the end of the typing or an error reply sets it back to true. Back and
        /// YearEnd1Create refuse to act while it is false.
        /// </summary>
        bool isEnd = true;
        /// <summary>
        /// Set to true only by a 200 chunk. When typing finishes, it decides whether the finish
        /// button is shown, so error text typed into the box never offers the next step.
        /// </summary>
        bool isCorrectResult = false;

        /// <summary>
        /// Static, so the outline items are shared by every YearEnd instance. The "stream" replies
        /// in mode 3 fill it, and ChoosePPTTemplate reads it to build the Markdown.
        /// </summary>
        public static ObservableCollection<PptOutlineModel> pptOutlineModelList;
        /// <summary>
        /// Backs the search result list, and filtTemplateList_TextChanged refills it on each
        /// keystroke.
        /// </summary>
        public ObservableCollection<TemplateModel> searchTemplateDatas { get; set; } = new ObservableCollection<TemplateModel>();

        /// <summary>
        /// Set by the "id" reply of the outline stream. It is then sent to editOutline and to the
        /// web editor in PPTDetails.
        /// </summary>
        string outlineId = "";
        /// <summary>
        /// True while outline items are still arriving. Back_3, ChoosePPTTemplate and the mode 3
        /// branch of CreatPptTask refuse to act while it is set.
        /// </summary>
        bool pptOutlineCreating = false;

        String fileUrl = "";
        String templateId = "";
        /// <summary>
        /// "1", "2" or "3", set by YearEnd1, YearEnd2 and YearEnd3. CreatPptTask and
        /// BackToPPTOutLine branch on it.
        /// </summary>
        String yearEndType = "";
        /// <summary>
        /// Set by ChoosePPTTemplate to the last non-empty level 1 outline title. It becomes the
        /// slide deck name in PPTDetails and is passed along with web messages.
        /// </summary>
        String mainIdea = "";

        /// <summary>
        /// Path of the local file picked in mode 2. CreatPptTask clears it after a successful
        /// submit.
        /// </summary>
        String filePath = "";
        public YearEnd()
        {
            InitializeComponent();
            DataContext = new TemplateViewModle();
            pptOutlineModelList = new ObservableCollection<PptOutlineModel>();
            // These handlers stay attached to the static Request events for as long as those
            // events hold them, so replies reach this instance even while another panel is shown.
            Request.MyEvent8 += MyClass_MyEvent8;
            Request.MyEvent9 += MyClass_MyEvent9;
            webView.WebMessageReceived += WebView_WebMessageReceived;
        }
        /// <summary>
        /// Handles one streamed chunk of the AI summary. Error codes put a message in place of the
        /// text, and 200 chunks add to res_8 and start typing if it is not already running.
        /// </summary>
        private void MyClass_MyEvent8(JObject result)
        {
            // On 400, a message about used-up counts ends generation, and a non-VIP user gets the
            // VIP popup instead of the text. Any other 400 message replaces the accumulated text
            // and ends with '|', so the timer types it and then stops.
            if (result["code"].ToString() == "400")
            {
                isCorrectResult = false;
                _mainWindow.CloseLoading();

                String msg = result["message"].ToString();
                if (msg.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    isEnd = true;
                    _mainWindow.ShowVipPopup(null, null);
                }
                else if (msg.Contains("次数已用完"))
                {
                    isEnd = true;
                    MessageBox.Show(msg);
                }
                else
                {
                    // The assignment (not an append) throws away any partial summary, so only the
                    // error text is typed.
                    res_8 = msg + "|";
                    if (!isResult_8)
                    {
                        StartAnmiton8();
                        isResult_8 = true;
                    }
                }
                return;
            }
            else if (result["code"].ToString() == "417")
            {
                isCorrectResult = false;
                string txtStr = "";
                // A 417 reply lists flagged input fragments. For example, ["a","b"] with message M
                // gives "[a  b  ]M|", and that string is typed into the result box.
                JArray arr = (JArray)result["data"]["illegalTexts"];
                for (int i = 0; i < arr.Count; i++)
                {
                    txtStr += arr[i].ToString() + "  ";
                }
                _mainWindow.CloseLoading();

                res_8 = "[" + txtStr + "]" + result["message"]?.ToString() + "|";
                if (!isResult_8)
                {
                    Console.WriteLine("StartAnmiton");
                    StartAnmiton8();
                    isResult_8 = true;
                }
                
                // Keeps the write-up panel visible but hides the finish button, because the text
                // shown is an error and not a summary.
                PPTAnnualReport.Visibility = Visibility.Hidden;
                PPTYearEnd1.Visibility = Visibility.Visible;
                PPTYearEnd3.Visibility = Visibility.Hidden;
                PPTTemplate.Visibility = Visibility.Hidden;
                PPTResult.Visibility = Visibility.Hidden;
                PPTOutline.Visibility = Visibility.Hidden;
                result_empty.Visibility = Visibility.Hidden;
                result_chat.Visibility = Visibility.Visible;
                funishShowBtn.Visibility = Visibility.Hidden;
                _mainWindow.CloseLoading();
                return;
            }
            else if (result["code"].ToString() != "200")
            {
                isCorrectResult = false;
                _mainWindow.CloseLoading();
                MessageBox.Show(result["message"].ToString());
                return;
            }
            else
            {
                isCorrectResult = true;
            }

            try
            {
                PPTAnnualReport.Visibility = Visibility.Hidden;
                PPTYearEnd1.Visibility = Visibility.Visible;
                PPTYearEnd3.Visibility = Visibility.Hidden;
                PPTTemplate.Visibility = Visibility.Hidden;
                PPTResult.Visibility = Visibility.Hidden;
                PPTOutline.Visibility = Visibility.Hidden;
                result_empty.Visibility = Visibility.Hidden;
                result_chat.Visibility = Visibility.Visible;
                _mainWindow.CloseLoading();

                // An empty data field is treated as the end of the stream: it becomes "|", so the
                // timer can finish once everything before it has been typed.
                String res = result["data"].ToString();
                if (res == "") res = "|";
                // Appends the chunk. For example, chunks "Hel", "lo" and then "" leave res_8 as
                // "Hello|".
                res_8 = res_8 + res;
                if (!isResult_8)
                {
                    StartAnmiton8();
                    isResult_8 = true;
                }
            }
            catch (Exception ex)
            {
                _mainWindow.CloseLoading();
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Handles the mode 3 outline stream: error codes clear pptOutlineCreating and stop, and
        /// 200 replies are sorted by their "type" field.
        /// </summary>
        private void MyClass_MyEvent9(JObject result)
        {
            if (result["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();

                String msg = result["message"].ToString();
                if (msg.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else
                {
                    MessageBox.Show( msg);
                }
                // Clearing the flag here lets the user go back or start again after an error.
                pptOutlineCreating = false;
                return;
            }
            else if (result["code"].ToString() == "417")
            {
                // 输入含有敏感词
                string txtStr = "";
                JArray arr = (JArray)result["data"]["illegalTexts"];
                for (int i = 0; i < arr.Count; i++)
                {
                    txtStr += arr[i].ToString() + "  ";
                }
                MessageBox.Show("文本包含敏感词:" + txtStr);
                _mainWindow.CloseLoading();
                pptOutlineCreating = false;
                return;
            }
            else if (result["code"].ToString() != "200")
            {
                _mainWindow.CloseLoading();
                pptOutlineCreating = false;
                String msg = result["message"].ToString();
                MessageBox.Show(msg);
                return ;
            }


            try
            {
                // Set again on every good reply, and the final "tree" reply below clears it.
                pptOutlineCreating = true;
                PPTAnnualReport.Visibility = Visibility.Hidden;
                PPTYearEnd1.Visibility = Visibility.Hidden;
                PPTYearEnd3.Visibility = Visibility.Hidden;
                PPTTemplate.Visibility = Visibility.Hidden;
                PPTResult.Visibility = Visibility.Hidden;
                PPTOutline.Visibility = Visibility.Visible;
                _mainWindow.CloseLoading();

                // "id" carries the outline id, "stream" carries one outline line with its level,
                // and "tree" marks the end of the stream.
                string type = result["type"].ToString();
                if (type == "id")
                {
                    this.outlineId = result["data"].ToString();
                }
                else if (type == "stream")
                {
                    string level = result["data"]["level"].ToString();
                    string text = result["data"]["text"].ToString();
                    // Each line keeps its level as a string ("1" to "4"), and ChoosePPTTemplate
                    // later turns that level into a Markdown heading depth.
                    pptOutlineModelList.Add(new PptOutlineModel(text, level));
                    PPTOutlineStreamList.ItemsSource = pptOutlineModelList;
                    // Scrolls down by one viewport height from the current position, so the newest
                    // item stays in view as the list grows.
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


        /// <summary>
        /// Starts a new timer on each call. Callers check isResult_8 first, so only one timer types
        /// at a time.
        /// </summary>
        void StartAnmiton8()
        {
            timer_8 = new DispatcherTimer();
            timer_8.Interval = TimeSpan.FromMilliseconds(15);
            timer_8.Tick += Timer_Tick8;
            timer_8.Start();
        }
        /// <summary>
        /// Each tick shows one more character of res_8. For "ab|", the ticks show "a", "ab" and
        /// "ab|". On the next tick currentIndex_8 is 3, which equals the length, and the last
        /// character is '|', so the box shows "ab" and everything resets. If more chunks arrive
        /// first, the length grows and typing simply goes on.
        /// </summary>
        private void Timer_Tick8(object sender, EventArgs e)
        {
            // No text has arrived yet. The timer keeps ticking and only isEnd is set.
            if (res_8.Length == 0)
            {
                isEnd = true;
                return;
            }
            if (currentIndex_8 < res_8.Length)
            {
                result_chat.Text = res_8.Substring(0, currentIndex_8 + 1);
                result_chat.ScrollToEnd();
                currentIndex_8++;
            }
            else
            {
                // Only the end marker stops the timer normally. Without it, the typing has caught
                // up with the stream and waits for the next chunk.
                if (res_8[res_8.Length - 1] == '|')
                {
                    result_chat.Text = res_8.Replace("|", "");
                    timer_8.Stop();
                    isResult_8 = false;
                    currentIndex_8 = 0;
                    isEnd = true;
                    // The finish button appears only when the last chunk was a 200, so the user
                    // can move on to choosing a template.
                    if (isCorrectResult)
                    {
                        PPTAnnualReport.Visibility = Visibility.Hidden;
                        PPTYearEnd1.Visibility = Visibility.Visible;
                        PPTYearEnd3.Visibility = Visibility.Hidden;
                        PPTTemplate.Visibility = Visibility.Hidden;
                        PPTResult.Visibility = Visibility.Hidden;
                        PPTOutline.Visibility = Visibility.Hidden;
                        funishShowBtn.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Caught up but without an end marker: the timer stops only if generation was
                    // already marked finished elsewhere. Otherwise it keeps polling for more text.
                    if (isEnd)
                    {
                        timer_8.Stop();
                        isResult_8 = false;
                        currentIndex_8 = 0;
                        isEnd = true;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the template id and the model together, so a non-empty templateId means
        /// templateModel is set when PPTDetails reads templateModel.cover.
        /// </summary>
        private void SelectedTemplate(object sender, RoutedEventArgs e)
        {
            var selectedTemplateModel = (sender as FrameworkElement).DataContext as TemplateModel;
            templateModel = selectedTemplateModel;
            templateId = selectedTemplateModel.id;
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }
        /// <summary>
        /// Mode 1 opens the summary form. It needs no login check here, because YearEnd1Create
        /// checks the login.
        /// </summary>
        private void YearEnd1(object sender, MouseButtonEventArgs e)
        {
            yearEndType = "1";
            PPTAnnualReport.Visibility = Visibility.Hidden;
            PPTYearEnd1.Visibility = Visibility.Visible;
            PPTYearEnd3.Visibility = Visibility.Hidden;
            PPTTemplate.Visibility = Visibility.Hidden;
            PPTResult.Visibility = Visibility.Hidden;
            PPTOutline.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Mode 2 needs a login before the file dialog opens. After a file is picked, it goes
        /// straight to the template panel.
        /// </summary>
        private void YearEnd2(object sender, MouseButtonEventArgs e)
        {
            if (UserInfo.GetSettingString("userid") == "" || UserInfo.GetSettingString("userid") == null)
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }

            yearEndType = "2";

            string file = null;
            var dlg = new OpenFileDialog();
            dlg.RestoreDirectory = true;
            dlg.Multiselect = false;
            // Only PDF, Word and plain text files are offered.
            dlg.Filter = "文件|*.pdf;*.doc;*.docx;*.txt;";
            dlg.Title = "WelmeTix-选择文件";
            if (dlg.ShowDialog() == true)
            {
                file = dlg.FileName;
            }
            else
            {
                return;
            }

            if (System.IO.File.Exists(file))
            {
                // The size is compared with 5, the 5MB limit named in the message.
                int fileLength = MediaInfo.GetMediaSize(file);
                String extension = System.IO.Path.GetExtension(System.IO.Path.GetFileName(file));
                if (fileLength > 5)
                {
                    MessageBox.Show("文件大小不支持超过5MB");
                    return;
                }
                string fileName = System.IO.Path.GetFileName(file);
                filePath = file;
            }
            _mainWindow.ShowLoading();

            if (UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.CloseLoading();
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            // If the picked file no longer exists, filePath keeps its earlier value, and this
            // check catches the case where it is still empty.
            if (filePath == "")
            {
                _mainWindow.CloseLoading();
                MessageBox.Show("请选择文件！");
                return;
            }

            PPTAnnualReport.Visibility = Visibility.Hidden;
            PPTYearEnd1.Visibility = Visibility.Hidden;
            PPTYearEnd3.Visibility = Visibility.Hidden;
            PPTTemplate.Visibility = Visibility.Visible;
            PPTResult.Visibility = Visibility.Hidden;
            PPTOutline.Visibility = Visibility.Hidden;
            _mainWindow.CloseLoading();
        }

        private void YearEnd3(object sender, MouseButtonEventArgs e)
        {
            yearEndType = "3";
            PPTAnnualReport.Visibility = Visibility.Hidden;
            PPTYearEnd1.Visibility = Visibility.Hidden;
            PPTYearEnd3.Visibility = Visibility.Visible;
            PPTTemplate.Visibility = Visibility.Hidden;
            PPTResult.Visibility = Visibility.Hidden;
            PPTOutline.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// While a mode 1 summary is still being typed (isEnd is false), the user cannot go back to
        /// the start panel.
        /// </summary>
        private void Back(object sender, MouseButtonEventArgs e)
        {
            if (yearEndType == "1")
            {
                if (!isEnd)
                {
                    MessageBox.Show("生成中，请稍候...");
                    return;
                }
            }
            PPTAnnualReport.Visibility = Visibility.Visible;
            PPTYearEnd1.Visibility = Visibility.Hidden;
            PPTYearEnd3.Visibility = Visibility.Hidden;
            PPTTemplate.Visibility = Visibility.Hidden;
            PPTResult.Visibility = Visibility.Hidden;
            PPTOutline.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Returns from the outline panel to the mode 3 form, but only after the outline stream has
        /// finished.
        /// </summary>
        private void Back_3(object sender, MouseButtonEventArgs e)
        {
            if (pptOutlineCreating)
            {
                MessageBox.Show("生成中，请稍候...");
                return;
            }

            PPTAnnualReport.Visibility = Visibility.Hidden;
            PPTYearEnd1.Visibility = Visibility.Hidden;
            PPTYearEnd3.Visibility = Visibility.Visible;
            PPTTemplate.Visibility = Visibility.Hidden;
            PPTResult.Visibility = Visibility.Hidden;
            PPTOutline.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Checks the login, the in-progress flag and the two required fields, then sends the five
        /// form fields as conditions for the summary prompt.
        /// </summary>
        private async void YearEnd1Create(object sender, MouseButtonEventArgs e)
        {
            if (UserInfo.GetSettingString("userid") == "" || UserInfo.GetSettingString("userid") == null)
            {
                _mainWindow.ShowLoginPopup(null, null);
                isEnd = true;
                return;
            }
            if (!isEnd)
            {
                MessageBox.Show("生成中，请稍候...");
                return;
            }
            if (job.Text.Trim() == "")
            {
                MessageBox.Show("请输入工作岗位");
                return;
            }
            if (achievement.Text.Trim() == "")
            {
                MessageBox.Show("请输入过去一年主要成就");
                return;
            }
            JObject json = new JObject();
            // 年终总结AI写作
            json.Add("promptId", "11372");
            JObject paramsJson = new JObject();
            paramsJson.Add("position", job.Text);
            paramsJson.Add("achievements", achievement.Text);
            paramsJson.Add("challenges", challenge.Text);
            paramsJson.Add("growth", experience.Text);
            paramsJson.Add("plans", prospect.Text);
            json.Add("conditionsMap", paramsJson);
            _mainWindow.ShowLoading();
            // Clears the previous result and marks generation as running before the request goes
            // out, so the first chunk starts from an empty res_8.
            result_chat.Text = "";
            funishShowBtn.Visibility = Visibility.Hidden;
            isCorrectResult = false;
            res_8 = "";
            isEnd = false;
            // The returned object is not used here. The text appears only through MyClass_MyEvent8
            // as chunks arrive.
            JObject result = await RequestApi.magicChatStream(json, "8");
        }

        private void Copy(object sender, MouseButtonEventArgs e)
        {
            // Copies what is shown. After typing finishes, this is the text with every '|'
            // removed.
            System.Windows.Clipboard.SetText(result_chat.Text);
            System.Windows.MessageBox.Show("复制成功！");
        }
        /// <summary>
        /// The mode 1 return goes to the summary form, mode 2 to the start panel and mode 3 to the
        /// outline panel.
        /// </summary>
        private void BackToPPTOutLine(object sender, MouseButtonEventArgs e)
        {
            if (yearEndType == "1")
            {
                PPTAnnualReport.Visibility = Visibility.Hidden;
                PPTYearEnd1.Visibility = Visibility.Visible;
                PPTYearEnd3.Visibility = Visibility.Hidden;
                PPTTemplate.Visibility = Visibility.Hidden;
                PPTResult.Visibility = Visibility.Hidden;
                PPTOutline.Visibility = Visibility.Hidden;
            }
            else if (yearEndType == "2")
            {
                PPTAnnualReport.Visibility = Visibility.Visible;
                PPTYearEnd1.Visibility = Visibility.Hidden;
                PPTYearEnd3.Visibility = Visibility.Hidden;
                PPTTemplate.Visibility = Visibility.Hidden;
                PPTResult.Visibility = Visibility.Hidden;
                PPTOutline.Visibility = Visibility.Hidden;
            }
            else if (yearEndType == "3")
            {
                PPTAnnualReport.Visibility = Visibility.Hidden;
                PPTYearEnd1.Visibility = Visibility.Hidden;
                PPTYearEnd3.Visibility = Visibility.Hidden;
                PPTTemplate.Visibility = Visibility.Hidden;
                PPTResult.Visibility = Visibility.Hidden;
                PPTOutline.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// An empty search shows the full list of templates by type. Any other text rebuilds the
        /// search results from the cached template JSON.
        /// </summary>
        private void filtTemplateList_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ("" == filtTemplateList.Text.Trim())
            {
                templateOfType.Visibility = Visibility.Visible;
                searchTemplateList.Visibility = Visibility.Hidden;
                return;
            }
            else
            {
                searchTemplateDatas.Clear();
                String templatesJsonStr = CommonDate.templateDatas;
                JArray jsonResult = (JArray)JsonConvert.DeserializeObject(templatesJsonStr);
                System.Collections.ObjectModel.Collection<TemplateModel> allTemplates = jsonResult.ToObject<System.Collections.ObjectModel.Collection<TemplateModel>>();
                // Matches when the file name contains the trimmed search text, using an ordinal,
                // case-sensitive comparison.
                List<TemplateModel> matchedTemplates = allTemplates.Where(a => a.fileName.Contains(filtTemplateList.Text.Trim().ToString())).ToList();
                // Clear was called above, so the list holds only the matches for the current text.
                Microsoft.Expression.Drawing.Core.CommonExtensions.AddRange(searchTemplateDatas, matchedTemplates);
                templateOfType.Visibility = Visibility.Hidden;
                searchTemplateList.Visibility = Visibility.Visible;
                beFiltTemplateList.ItemsSource = searchTemplateDatas;
            }
        }

        private async void UploadText(object sender, MouseButtonEventArgs e)
        {
            PPTAnnualReport.Visibility = Visibility.Hidden;
            PPTYearEnd1.Visibility = Visibility.Hidden;
            PPTYearEnd3.Visibility = Visibility.Hidden;
            PPTTemplate.Visibility = Visibility.Visible;
            PPTResult.Visibility = Visibility.Hidden;
            PPTOutline.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Submits a slide task for the current mode. Modes 1 and 2 send a file reference to
        /// submitAsyncPptTask, and mode 3 checks access and then opens the web editor through
        /// PPTDetails.
        /// </summary>
        private async void CreatPptTask(object sender, MouseButtonEventArgs e)
        {
            if (yearEndType == "1")
            {
                if (templateId == "")
                {
                    _mainWindow.CloseWebView2Loading();
                    MessageBox.Show("请选择模板");
                    return;
                }
                // Both checks must pass before the upload, because the slides are built only from
                // the text shown in the result box.
                _mainWindow.ShowLoading();
                if (result_chat.Text.Trim() == "")
                {
                    _mainWindow.CloseLoading();
                    MessageBox.Show("创作结果为空，请重新生成！");
                    return;
                }
                JObject params_json = new JObject();
                params_json.Add("longText", result_chat.Text);
                JObject result = await RequestApi.uploadLongText(params_json);
                if (result["code"].ToString() != "200")
                {
                    MessageBox.Show(result["message"].ToString());
                    _mainWindow.CloseLoading();
                    return;
                }
                fileUrl = result["data"]["fileUrl"].ToString();
                String fileName = System.IO.Path.GetFileName(fileUrl);
                JObject paramsJson = new JObject();
                paramsJson.Add("content", "<file>" + fileName + "</file>" + "<url>" + fileUrl + "</url>");
                paramsJson.Add("language", "zh_hans");
                paramsJson.Add("templateId", templateId);
                JObject _result = await RequestApi.submitAsyncPptTask(paramsJson);
                // A 200 reply switches the main window's menu and resets this screen to the start
                // panel. The code checks that follow do not match 200, so the method ends there.
                if (_result["code"].ToString() == "200")
                {
                    _mainWindow.CloseLoading();
                    _mainWindow.checkedMenu_7();
                    PPTAnnualReport.Visibility = Visibility.Visible;
                    PPTYearEnd1.Visibility = Visibility.Hidden;
                    PPTYearEnd3.Visibility = Visibility.Hidden;
                    PPTTemplate.Visibility = Visibility.Hidden;
                    PPTResult.Visibility = Visibility.Hidden;
                    PPTOutline.Visibility = Visibility.Hidden;
                    fileUrl = "";
                }
                if (_result["code"].ToString() == "400")
                {
                    _mainWindow.CloseLoading();
                    String msg = _result["message"].ToString();
                    if (msg.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                    {
                        _mainWindow.ShowVipPopup(null, null);
                    }
                    else
                    {
                        MessageBox.Show(msg);
                    }
                    return;
                }
                if (_result["code"].ToString() == "417")
                {
                    // 输入含有敏感词
                    string txtStr = "";
                    JArray arr = (JArray)_result["data"]["illegalTexts"];
                    for (int i = 0; i < arr.Count; i++)
                    {
                        txtStr += arr[i].ToString() + "  ";
                    }
                    MessageBox.Show("文本包含敏感词:" + txtStr);
                    _mainWindow.CloseLoading();
                    return;
                }
                // Handles codes other than 200, 400 and 417.
                if (_result["code"].ToString() != "200")
                {
                    String msg = _result["message"].ToString();
                    MessageBox.Show(msg);
                    _mainWindow.CloseLoading();
                    return;
                }
            }
            else if (yearEndType == "2")
            {
                if (templateId == "")
                {
                    _mainWindow.CloseWebView2Loading();
                    MessageBox.Show("请选择模板");
                    return;
                }
                DateTime nowTime = DateTime.Now;
                String extension = System.IO.Path.GetExtension(System.IO.Path.GetFileName(filePath));
                // The whole seconds since the Unix epoch give the stored file its name. For
                // timestamp T and a ".pdf" file, fileName is "T.pdf".
                long timestamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                string fileName = timestamp.ToString() + extension.ToString();
                Uri url = null;
                try
                {
                    // The key is built as "web2/music/Y/M/D/<UserId><T>/<T>.pdf". Month and day
                    // are written without leading zeros, because they come from int ToString.
                    url = AliyunOssUtil.upload
                        ("web2/music/" + nowTime.Year.ToString() +
                        "/" + nowTime.Month.ToString() + "/" + nowTime.Day.ToString() +
                        "/" + APP.UserId + timestamp.ToString() +
                        "/" + fileName, 
                        filePath);
                }
                catch (Exception e1)
                {
                    // A message containing that phrase is read as the file being open in another
                    // program, so the user is told to close it.
                    if (e1.Message.Contains("另一进程使用"))
                    {
                        MessageBox.Show("请关闭文件再上传");
                        return;
                    }
                    else
                    {
                        MessageBox.Show(e1.Message);
                        return;
                    }
                }
                JObject paramsJson = new JObject();

                // 添加参数
                paramsJson.Add("content", "<file>" + fileName + "</file>" + "<url>" + url.ToString().Split(new char[] { '?' })[0] + "</url>");
                paramsJson.Add("language", "zh_hans");
                paramsJson.Add("templateId", templateId);
                // Empties the shared outline list before the task is submitted.
                pptOutlineModelList.Clear();
                JObject _result = await RequestApi.submitAsyncPptTask(paramsJson);
                if (_result["code"].ToString() == "200")
                {
                    _mainWindow.checkedMenu_7();
                    PPTAnnualReport.Visibility = Visibility.Visible;
                    PPTYearEnd1.Visibility = Visibility.Hidden;
                    PPTYearEnd3.Visibility = Visibility.Hidden;
                    PPTTemplate.Visibility = Visibility.Hidden;
                    PPTResult.Visibility = Visibility.Hidden;
                    PPTOutline.Visibility = Visibility.Hidden;
                    filePath = "";
                }
                if (_result["code"].ToString() == "400")
                {
                    _mainWindow.CloseLoading();
                    String msg = _result["message"].ToString();
                    if (msg.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                    {
                        _mainWindow.ShowVipPopup(null, null);
                    }
                    else
                    {
                        MessageBox.Show(msg);
                    }
                    return;
                }
                if (_result["code"].ToString() == "417")
                {
                    // 输入含有敏感词
                    string txtStr = "";
                    JArray arr = (JArray)_result["data"]["illegalTexts"];
                    for (int i = 0; i < arr.Count; i++)
                    {
                        txtStr += arr[i].ToString() + "  ";
                    }
                    MessageBox.Show("文本包含敏感词:" + txtStr);
                    _mainWindow.CloseLoading();
                    return;
                }
                if (_result["code"].ToString() != "200")
                {
                    String msg = _result["message"].ToString();
                    MessageBox.Show(msg);
                    _mainWindow.CloseLoading();
                    return;
                }
            }
            else if (yearEndType == "3")
            {
                try
                {
                    if (pptOutlineCreating == true)
                    {
                        MessageBox.Show("生成中,请稍等...");
                        return;
                    }
                    // The WebView loading overlay is shown first, so every early return below
                    // closes it again.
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

                    // For a user not stored as VIP, the payment info is fetched again. A status of
                    // "0" refreshes the stored user id, VIP end time and VIP status.
                    if (UserInfo.GetSettingString("vipStatus") != "1")
                    {
                        JObject result = await RequestApi.getPaymentInfo(null);
                        var status = result["status"].ToString();
                        if (status.Equals("0"))
                        {
                            UserInfo.UpdateSettingString("userid", result["userid"].ToString());
                            UserInfo.UpdateSettingString("vipendtime", result["vipendtime"].ToString());
                            UserInfo.UpdateSettingString("vipStatus", result["vipStatus"].ToString());
                        }

                        if (result["vipStatus"].ToString() != "1")
                        {
                            // A non-VIP user with no coins gets the VIP popup. A coins value that
                            // is not a number throws, and the catch below shows the message.
                            if (Int32.Parse(result["coins"].ToString()) <= 0)
                            {
                                _mainWindow.ShowVipPopup(null, null);
                                _mainWindow.CloseWebView2Loading();
                                return;
                            }
                        }
                    }

                    PPTDetails();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds the request for the web slide editor from the outline id, the template cover, the
        /// template id and mainIdea as the deck name. The request is encrypted, URL-encoded and
        /// sent as a query string, and the embedded WebView opens that address.
        /// </summary>
        private void PPTDetails()
        {
            try
            {
                JObject json = new JObject();
                json.Add("outlineId", outlineId);
                json.Add("coverLink", templateModel.cover);
                json.Add("templateId", templateId);
                json.Add("pptName", mainIdea);
                JObject paramsJson = Param.requestParamPPT("pptTaskStream", json, "0");
                string key = "YOUR_KEY";
                // The encrypted text goes through UrlEncode so it can sit in the newUserinfo query
                // value.
                string encrypted = DesUtil.Encrypt(paramsJson.ToString(), key);
                string encodedEncrypted = HttpUtility.UrlEncode(encrypted, Encoding.UTF8);
                string host = APP.PptWebUrl;
                string url = "?newUserinfo=" + encodedEncrypted;
                string appId = "&appid=" + APP.AppId;
                string platform = "&platform=win";
                string vipStatus = "&vipStatus=" + UserInfo.GetSettingString("vipStatus");
                string type = "&type=0";
                string hostUrl;
                // The address has the form
                // PptWebUrl?newUserinfo=<encoded>&appid=<AppId>&platform=win&vipStatus=<status>&type=0.
                hostUrl = host + url + appId + platform + vipStatus + type;
                Console.WriteLine("url：" + hostUrl);
                // CoreWebView2 is null until the WebView has initialized, so navigating before
                // then throws and goes to the catch.
                webView.CoreWebView2.Navigate(hostUrl);
                _mainWindow.CloseLoading();
                _mainWindow.CloseWebView2Loading();
                PPTAnnualReport.Visibility = Visibility.Hidden;
                PPTYearEnd1.Visibility = Visibility.Hidden;
                PPTYearEnd3.Visibility = Visibility.Hidden;
                PPTTemplate.Visibility = Visibility.Hidden;
                PPTResult.Visibility = Visibility.Visible;
                PPTOutline.Visibility = Visibility.Hidden;
                _mainWindow.JBImage.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                _mainWindow.CloseWebView2Loading();
                // If the WebView2 runtime is present, the error is shown as it is. Otherwise the
                // user is offered the runtime installer download.
                if (!Download.WebViewRuntimeMissing())
                {
                    System.Windows.MessageBox.Show(ex.Message);
                    return;
                }
                MessageBoxResult result = System.Windows.MessageBox.Show("WebView缺少运行时环境，去下载MicrosoftEdgeWebview2Setup.exe安装文件", "提示", MessageBoxButton.OKCancel);
                // 处理对话框的结果
                if (result == MessageBoxResult.OK)
                {
                    // 用户点击了确定按钮
                    Download.DownloadWebViewRuntime(APP.WebViewRuntimeUrl);
                }
            }
        }

        /// <summary>
        /// Sends the five mode 3 form fields to the outline stream. The items arrive through
        /// MyClass_MyEvent9, and the returned object is not used.
        /// </summary>
        private async void YearEnd3Create(object sender, MouseButtonEventArgs e)
        {
            if (UserInfo.GetSettingString("userid") == "" || UserInfo.GetSettingString("userid") == null)
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (job3.Text.Trim() == "")
            {
                MessageBox.Show("请输入工作岗位");
                return;
            }
            if (achievement3.Text.Trim() == "")
            {
                MessageBox.Show("请输入过去一年主要成就");
                return;
            }

            JObject json = new JObject();
            json.Add("job", job3.Text);
            json.Add("achievement", achievement3.Text);
            json.Add("challenge", challenge3.Text);
            json.Add("experience", experience3.Text);
            json.Add("prospect", prospect3.Text);
            // Clears the shared list first, so the new outline does not mix with items from an
            // earlier stream.
            pptOutlineModelList.Clear();
            JObject result = await RequestApi.getStreamOutlineYearEnd( json , "9");
        }

        /// <summary>
        /// Turns the edited outline items into Markdown, saves it with editOutline under outlineId,
        /// and then goes to the template panel.
        /// </summary>
        private async void ChoosePPTTemplate(object sender, MouseButtonEventArgs e)
        {
            if (pptOutlineCreating)
            {
                MessageBox.Show("生成中，请稍候...");
                return;
            }
            _mainWindow.ShowLoading();
            String outline = "";
            // l, t and c record whether the latest level 1, 2 and 3 item had a title. A child of
            // an empty parent is left out.
            bool l = true, t = true, c = true;

            foreach (PptOutlineModel item in pptOutlineModelList)
            {
                switch (item.level.ToString())
                {
                    // Each non-empty level 1 item overwrites mainIdea, so the deck name is the
                    // last such title.
                    case "1":
                        l = true;
                        if (item.title.Length > 0)
                        {
                            outline += "# " + item.title + "\n";
                            mainIdea = item.title;
                        }
                        else
                            l = false;
                        break;
                    case "2":
                        t = true;
                        // For example, the items 1 "Plan", 2 "", 3 "Q1" give only "# Plan\n". The
                        // level 3 item is skipped because t is false.
                        if (!l) break;
                        if (item.title.Length > 0)
                            outline += "## " + item.title + "\n";
                        else
                            t = false;
                        break;
                    case "3":
                        c = true;
                        if (!l || !t) break;
                        if (item.title.Length > 0)
                            outline += "### " + item.title + "\n";
                        else
                            c = false;
                        break;
                    case "4":
                        // A bullet needs all three ancestor flags. For 1 "Plan", 2 "Goals", 3
                        // "Q1", 4 "Hire", the output is "# Plan\n## Goals\n### Q1\n- Hire\n".
                        if (l && t && c && item.title.Length > 0)
                            outline += "- " + item.title + "\n";
                        break;
                }
            }

            JObject json = new JObject();
            json.Add("markDownStr", outline);
            json.Add("outlineId", outlineId);
            JObject result = await RequestApi.editOutline( json );

            if (result["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();
                String msg = result["message"].ToString();
                if (msg.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else
                {
                    MessageBox.Show( msg );
                }
                return;
            }
            if (result["code"].ToString() == "417")
            {
                // 输入含有敏感词
                string txtStr = "";
                JArray arr = (JArray)result["data"]["illegalTexts"];
                for (int i = 0; i < arr.Count; i++)
                {
                    txtStr += arr[i].ToString() + "  ";
                }
                MessageBox.Show("文本包含敏感词:" + txtStr);
                _mainWindow.CloseLoading();
                return;
            }

            // Codes other than 400 and 417 fall through to the template panel.
            PPTAnnualReport.Visibility = Visibility.Hidden;
            PPTYearEnd1.Visibility = Visibility.Hidden;
            PPTYearEnd3.Visibility = Visibility.Hidden;
            PPTTemplate.Visibility = Visibility.Visible;
            PPTResult.Visibility = Visibility.Hidden;
            PPTOutline.Visibility = Visibility.Hidden;
            _mainWindow.CloseLoading();
        }

        /// <summary>
        /// A public reset to the start panel with no in-progress checks, unlike the Back handler.
        /// </summary>
        public void Back()
        {
            PPTAnnualReport.Visibility = Visibility.Visible;
            PPTYearEnd1.Visibility = Visibility.Hidden;
            PPTYearEnd3.Visibility = Visibility.Hidden;
            PPTTemplate.Visibility = Visibility.Hidden;
            PPTResult.Visibility = Visibility.Hidden;
            PPTOutline.Visibility = Visibility.Hidden;
        }

        private void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            string action = e.TryGetWebMessageAsString();
            // Passes the page's string message on with the current mainIdea and the fixed value 6.
            WebView2Action.action(action, mainIdea, 6);

        }
    }
}
