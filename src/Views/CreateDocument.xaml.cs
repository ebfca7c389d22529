/*
 * Drives a multi-stage view that turns a chosen PDF, Word or text file into a presentation. It
 * moves between stages by switching which of six panels (PPTPreSelect, preSelect, selected,
 * PPTOutline, PPTTemplate, PPTResult) is visible. The static type field picks the path: with "0",
 * CreatPptTask uploads the file and submits it with the chosen template and language as one
 * asynchronous task. With "1", SummaryGeneration uploads it and asks for an outline, whose pieces
 * arrive through Request.MyEvent2 into MyClass_MyEvent; ChoosePPTTemplate then saves the outline
 * as Markdown, the user picks a template, and PPTDetails opens an encrypted request in the
 * embedded WebView2, which answers through WebView_WebMessageReceived. Flags such as
 * isSummaryGenerating, preCreating and pptOutlineCreating stop repeated clicks while a request or
 * outline stream is in progress.
 */
using welmetix.Api;
using welmetix.Common;
using welmetix.Models;
using welmetix.Utils;
using Aliyun.OSS;
using HandyControl.Controls;
using Microsoft.Expression.Drawing.Core;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.SS.Formula.Functions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.UI.WebControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Path = System.IO.Path;
using MessageBox = System.Windows.MessageBox;
using FrameworkElement = System.Windows.FrameworkElement;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Runtime.CompilerServices;

namespace welmetix.Views
{
    /// <summary>
    /// createDocument.xaml 的交互逻辑
    /// </summary>
    public partial class CreateDocument : UserControl
    {
        /// <summary>
        /// Full path of the chosen file. Empty means nothing is selected, which MatchDocuments and
        /// SummaryGeneration reject. It is cleared after a successful type "0" submission and by
        /// the public Back.
        /// </summary>
        private string filePath = "";
        /// <summary>
        /// Set in ChoosePPTTemplate from the last non-empty level-1 outline title, then sent as
        /// pptName by PPTDetails and passed to WebView2Action.
        /// </summary>
        private string mainIdea = ""; // 演讲主题
        /// <summary>
        /// Outline lines in the order they arrive. The field is static, so all instances share it,
        /// and each constructor replaces it with a new empty collection; it is also cleared before
        /// each upload request.
        /// </summary>
        public static ObservableCollection<PptOutlineModel> pptOutlineModelList = null;
        /// <summary>
        /// Generation mode shared by all instances: "0" submits the file directly with a template,
        /// while "1", set by the second radio button, goes through the editable outline.
        /// </summary>
        public static string type = "0";
        /// <summary>
        /// Language code sent only with type "0" submissions; the language radio buttons set it to
        /// "zh_hans" or "en".
        /// </summary>
        public static string language = "zh_hans";
        /// <summary>
        /// Filled from an "id" message while the outline streams, and sent both to editOutline and
        /// in the PPTDetails payload; it stays empty if no such message arrived.
        /// </summary>
        private string outlineId = ""; // 演讲大纲Id
        /// <summary>
        /// Set true by each successful outline message and set false by a "tree" message or an
        /// error code. While it is true, the private Back, ChoosePPTTemplate and the type "1"
        /// branch of CreatPptTask refuse to proceed.
        /// </summary>
        private bool pptOutlineCreating = false;
        /// <summary>
        /// templateId and Cover are set together by SelectedTemplate; an empty templateId makes
        /// CreatPptTask ask the user to pick a template.
        /// </summary>
        private string templateId = ""; // 模板ID
        private string Cover = ""; // 封面图片地址
        /// <summary>
        /// Looked up once, when the control is built, as the first open window that is a
        /// MainWindow. Every loading overlay, login popup and VIP popup goes through it.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;//主窗口
        /// <summary>
        /// Re-entry guard for the type "0" submission in CreatPptTask; MatchDocuments also resets
        /// it when entering the template stage.
        /// </summary>
        private bool preCreating = false;
        /// <summary>
        /// Set false when an outline message reports an error, and back to true by the private Back
        /// handler.
        /// </summary>
        private bool outlineResult = true;
        /// <summary>
        /// Re-entry guard for SummaryGeneration. It is cleared on every early exit and after the
        /// outline stream request returns.
        /// </summary>
        private bool isSummaryGenerating = false;
        public CreateDocument()
        {
            InitializeComponent();
            DataContext = new CreareDocumentViewModel();
            // Recreating the static list here means a newly constructed instance drops any outline
            // lines held from an earlier instance.
            pptOutlineModelList = new ObservableCollection<PptOutlineModel>();
            // 注册 WebMessageReceived 事件处理程序
            webView.WebMessageReceived += WebView_WebMessageReceived;
            // Outline generation results come in as JObject messages through this static event,
            // not as return values of the request call.
            Request.MyEvent2 += MyClass_MyEvent;
        }

        /// <summary>
        /// Template search results bound to beFiltTemplateList; the same collection instance is
        /// cleared and refilled on every search edit.
        /// </summary>
        public ObservableCollection<TemplateModel> searchTemplateDatas { get; set; } = new ObservableCollection<TemplateModel>();

        /// <summary>
        /// 选择文件
        /// </summary>
        private void Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Accepts exactly one dropped file. More than one file, an extension other than .pdf,
            // .doc, .docx or .txt, or a size over the limit each show a message and leave the
            // current selection unchanged. The extension test is case-sensitive, so a name ending
            // in ".PDF" is rejected.
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                string[] filePaths = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                if (filePaths.Length > 1)
                {
                    System.Windows.MessageBox.Show("单次仅支持选择一个文件！");
                    return;
                }
                string path = filePaths[0];
                string extension = System.IO.Path.GetExtension(System.IO.Path.GetFileName(path));
                if (extension != ".pdf" && extension != ".doc" && extension != ".docx" && extension != ".txt")
                {
                    System.Windows.MessageBox.Show("不支持的文件类型！");
                    return;
                }
                // The MediaInfo.GetMediaSize result is compared with 5 to match the 5MB limit in
                // the message; a value of exactly 5 still passes.
                int size = MediaInfo.GetMediaSize(path);
                if (size > 5)
                {
                    System.Windows.MessageBox.Show("文件大小不支持超过5MB");
                    return;
                }
                if (System.IO.File.Exists(path))
                {
                    // Each supported extension only sets the shown file name and a matching cover
                    // icon; the rest of the handling is the same for all three.
                    if (extension == ".pdf")
                    {
                        string fileName = System.IO.Path.GetFileName(path);
                        this.fileName.Text = fileName;
                        cover.Source = new BitmapImage(new Uri("../Assets/Images/CreateDocument/pdfCover.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (extension == ".doc" || extension == ".docx")
                    {
                        string fileName = System.IO.Path.GetFileName(path);
                        this.fileName.Text = fileName;
                        cover.Source = new BitmapImage(new Uri("../Assets/Images/CreateDocument/wordCover.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (extension == ".txt")
                    {
                        string fileName = System.IO.Path.GetFileName(path);
                        this.fileName.Text = fileName;
                        cover.Source = new BitmapImage(new Uri("../Assets/Images/CreateDocument/txtCover.png", UriKind.Relative));
                    }
                    // Moves to the file-selected stage: the pre-select container stays visible,
                    // its empty picker is swapped for the selected-file view, and every later
                    // stage is hidden.
                    PPTPreSelect.Visibility = Visibility.Visible;
                    preSelect.Visibility = Visibility.Collapsed;
                    selected.Visibility = Visibility.Visible;
                    PPTOutline.Visibility = Visibility.Collapsed;
                    PPTTemplate.Visibility = Visibility.Collapsed;
                    PPTResult.Visibility = Visibility.Collapsed;
                    // filePath is stored last, so it only changes once the file exists and has
                    // passed all checks.
                    filePath = path;
                }
            }
        }

        private void Select(object sender, MouseButtonEventArgs e)
        {
            // Same flow as Drop, but through a file dialog. Only the size is checked here; the
            // extension relies on the dialog's Filter.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.RestoreDirectory = true;//存储最后一次打开的路径【上一次打开的目录】
            dialog.Multiselect = false;
            dialog.Filter = "文件|*.pdf;*.doc;*.docx;*.txt;"; ;
            dialog.Title = "WelmeTix-选择文件";
            string path;
            // ShowDialog returns a nullable bool. Cancelling or closing the dialog returns without
            // touching the current selection.
            if ((bool)dialog.ShowDialog())
            {
                path = dialog.FileName;
            }
            else
            {
                return;
            }
            if (System.IO.File.Exists(path))
            {
                int size = MediaInfo.GetMediaSize(path);
                string extension = System.IO.Path.GetExtension(System.IO.Path.GetFileName(path));
                if (size > 5)
                {
                    System.Windows.MessageBox.Show("文件大小不支持超过5MB");
                    return;
                }

                if (extension == ".pdf")
                {
                    string fileName = System.IO.Path.GetFileName(path);
                    this.fileName.Text = fileName;
                    cover.Source = new BitmapImage(new Uri("../Assets/Images/CreateDocument/pdfCover.png", UriKind.RelativeOrAbsolute));
                }
                else if (extension == ".doc" || extension == ".docx")
                {
                    string fileName = System.IO.Path.GetFileName(path);
                    this.fileName.Text = fileName;
                    cover.Source = new BitmapImage(new Uri("../Assets/Images/CreateDocument/wordCover.png", UriKind.RelativeOrAbsolute));
                }
                else if (extension == ".txt")
                {
                    string fileName = System.IO.Path.GetFileName(path);
                    this.fileName.Text = fileName;
                    cover.Source = new BitmapImage(new Uri("../Assets/Images/CreateDocument/txtCover.png", UriKind.Relative));
                }

                PPTPreSelect.Visibility = Visibility.Visible;
                preSelect.Visibility = Visibility.Collapsed;
                selected.Visibility = Visibility.Visible;
                PPTOutline.Visibility = Visibility.Collapsed;
                PPTTemplate.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Collapsed;
                filePath = path;
            }
        }

        /// <summary>
        /// Type "0" path: checks that the user is logged in and a file is selected, then jumps
        /// straight to the template stage, skipping the outline. Nothing is uploaded at this step.
        /// </summary>
        private void MatchDocuments(object sender, MouseButtonEventArgs e)
        {
            _mainWindow.ShowLoading();
            if (UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.CloseLoading();
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (filePath == "")
            {
                _mainWindow.CloseLoading();
                System.Windows.MessageBox.Show("请选择文件！");
                return;
            }
            PPTPreSelect.Visibility = Visibility.Collapsed;
            preSelect.Visibility = Visibility.Collapsed;
            selected.Visibility = Visibility.Collapsed;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTTemplate.Visibility = Visibility.Visible;
            PPTResult.Visibility = Visibility.Collapsed;
            // Cleared on entering the template stage so that the next CreatPptTask call is not
            // treated as already running.
            preCreating = false;
            _mainWindow.CloseLoading();
        }

        /// <summary>
        /// Type "1" path: uploads the selected file and starts an outline request with the ChatFile
        /// plugin. Results are not returned here; they arrive through MyClass_MyEvent, which
        /// switches to the outline stage.
        /// </summary>
        private async void SummaryGeneration(object sender, MouseButtonEventArgs e)
        {
            if (isSummaryGenerating)
            {
                return;
            }
            isSummaryGenerating = true;
            _mainWindow.ShowLoading();
            if (UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.CloseLoading();
                isSummaryGenerating = false;
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (filePath == "")
            {
                _mainWindow.CloseLoading();
                isSummaryGenerating = false;
                System.Windows.MessageBox.Show("请选择文件！");
                return;
            }
            DateTime dt1 = DateTime.Now;
            string extension = System.IO.Path.GetExtension(System.IO.Path.GetFileName(filePath));
            // Whole seconds since the Unix epoch, used in both the object name and the upload
            // folder. For example, a value of 123 with a .docx file gives the object name
            // "123.docx".
            long timestamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            string objectName = timestamp.ToString() + extension.ToString();
            Uri output = null;
            try
            {
                // The remote key is web2/music/year/month/day/, then the user id joined directly
                // to the timestamp, then the object name. Month and day come from int.ToString, so
                // they are not zero-padded: month 3 gives "3".
                output = AliyunOssUtil.upload(
                    "web2/music/" + dt1.Year.ToString() + "/" + dt1.Month.ToString() + "/" + dt1.Day.ToString() + "/" + APP.UserId + timestamp.ToString() + "/" + objectName,
                    filePath);
            }
            catch (Exception ex)
            {
                // Uploading a file that is still open in another program fails with a message
                // containing the localized "used by another process" text, which is turned into a
                // prompt to close the file. Any other error text is shown as is.
                if (ex.Message.Contains("另一进程使用"))
                {
                    _mainWindow.CloseLoading();
                    isSummaryGenerating = false;
                    System.Windows.MessageBox.Show("请关闭文件再上传");
                    return;
                }
                else
                {
                    _mainWindow.CloseLoading();
                    isSummaryGenerating = false;
                    System.Windows.MessageBox.Show(ex.Message);
                    return;
                }
            }
            JObject requestParams = new JObject();
            // The server receives the file as markup: the object name inside a file tag, and the
            // upload URL, with everything from the first '?' removed, inside a url tag.
            requestParams.Add("content", "<file>" + objectName + "</file><url>" + output.ToString().Split('?')[0] + "</url>");
            JArray plugins = new JArray();
            plugins.Add("ChatFile");
            requestParams.Add("plugins", plugins);
            // Clearing before the request keeps outline lines from a previous run out of the new
            // stream.
            pptOutlineModelList.Clear();
            // isSummaryGenerating is released only after this await returns, so clicks during the
            // whole request are ignored.
            await RequestApi.outlinePluginStream(requestParams, "2");
            isSummaryGenerating = false;
        }

        /// <summary>
        /// Handles each outline message. Error codes end the stream state (pptOutlineCreating and
        /// outlineResult go false) after showing a message or the VIP popup. Code 200 shows the
        /// outline stage and, when type is not "0", dispatches on the message's type field: "id"
        /// stores outlineId, "stream" appends one line, and "tree" marks the stream finished.
        /// </summary>
        private void MyClass_MyEvent(JObject result)
        {
            // A 400 whose message says the attempts are used up opens the VIP popup for non-VIP
            // users instead of showing the text.
            if (result["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();
                string message = result["message"].ToString();
                if (message.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else
                {
                    System.Windows.MessageBox.Show(message);
                }
                pptOutlineCreating = false;
                outlineResult = false;
                return;
            }
            if (result["code"].ToString() == "417")
            {
                string illegalTexts = "";
                // A 417 lists the rejected words, each followed by two spaces; for example,
                // ["a","b"] becomes "a  b  ".
                JArray array = (JArray)result["data"]["illegalTexts"];
                for (int i = 0; i < array.Count; i++)
                {
                    illegalTexts += array[i].ToString() + "  ";
                }
                System.Windows.MessageBox.Show("文本包含敏感词:" + illegalTexts);
                _mainWindow.CloseLoading();
                pptOutlineCreating = false;
                outlineResult = false;
                return;
            }
            // Any code other than 200 shows the server message and ends the stream state.
            if (result["code"].ToString() != "200")
            {
                _mainWindow.CloseLoading();
                pptOutlineCreating = false;
                outlineResult = false;
                string message = result["message"].ToString();
                System.Windows.MessageBox.Show(message);
                return;
            }
            try
            {
                // In type "0", a successful message only switches to the outline stage; its
                // payload is not read.
                if (type == "0")
                {
                    pptOutlineCreating = true;
                    PPTPreSelect.Visibility = Visibility.Collapsed;
                    preSelect.Visibility = Visibility.Collapsed;
                    selected.Visibility = Visibility.Collapsed;
                    PPTOutline.Visibility = Visibility.Visible;
                    PPTTemplate.Visibility = Visibility.Collapsed;
                    PPTResult.Visibility = Visibility.Collapsed;
                    _mainWindow.CloseLoading();
                }
                else
                {
                    pptOutlineCreating = true;
                    PPTPreSelect.Visibility = Visibility.Collapsed;
                    preSelect.Visibility = Visibility.Collapsed;
                    selected.Visibility = Visibility.Collapsed;
                    PPTOutline.Visibility = Visibility.Visible;
                    PPTTemplate.Visibility = Visibility.Collapsed;
                    PPTResult.Visibility = Visibility.Collapsed;
                    _mainWindow.CloseLoading();
                    string resultType = result["type"].ToString();
                    if (resultType == "id")
                    {
                        outlineId = result["data"].ToString();
                    }
                    else if (resultType == "stream")
                    {
                        string level = result["data"]["level"].ToString();
                        string text = result["data"]["text"].ToString();
                        pptOutlineModelList.Add(new PptOutlineModel(text, level));
                        // Reassigning the same collection on each line keeps the list bound even
                        // if it was not bound before the first line arrived.
                        PPTOutlineStreamList.ItemsSource = pptOutlineModelList;
                        // Scrolls down by one viewport height from the current offset so the view
                        // follows newly added lines; the ScrollViewer clamps offsets past the end.
                        PPTOutlineStreamScrollViewer.ScrollToVerticalOffset(PPTOutlineStreamScrollViewer.ActualHeight + PPTOutlineStreamScrollViewer.VerticalOffset);

                    }
                    else if (resultType == "tree")
                    {
                        // A "tree" message ends the stream, which unlocks the private Back,
                        // ChoosePPTTemplate and CreatPptTask.
                        pptOutlineCreating = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Missing or wrongly typed fields in the message throw here and are shown in a
                // message box; pptOutlineCreating keeps whatever value it had.
                _mainWindow.CloseLoading();
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns from the outline stage to the selected-file stage; it is blocked while the
        /// outline is still streaming.
        /// </summary>
        private void Back(object sender, MouseButtonEventArgs e)
        {
            if (pptOutlineCreating)
            {
                System.Windows.MessageBox.Show("生成中,请稍等...");
                return;
            }
            outlineResult = true;
            PPTPreSelect.Visibility = Visibility.Visible;
            preSelect.Visibility = Visibility.Collapsed;
            selected.Visibility = Visibility.Visible;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTTemplate.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Final step for both modes. Type "0" uploads the file as SummaryGeneration does and
        /// submits it with the language and template as one task. Type "1" checks login and
        /// template, refreshes payment info for non-VIP users, then hands off to PPTDetails for the
        /// WebView page.
        /// </summary>
        private async void CreatPptTask(object sender, MouseButtonEventArgs e)
        {
            if (type == "0")
            {
                // A repeated click while a submission is running only closes the loading overlay.
                if (preCreating)  //如果正在处理请求
                {
                    _mainWindow.CloseLoading();
                    return;
                }
                preCreating = true;
                //显示loading框
                _mainWindow.ShowLoading();
                if (templateId == "")
                {
                    _mainWindow.CloseLoading();
                    _mainWindow.CloseWebView2Loading();
                    preCreating = false;
                    System.Windows.MessageBox.Show("请选择模板");
                    return;
                }
                // Builds the same object name and upload path as SummaryGeneration.
                DateTime dt1 = DateTime.Now;
                string extension = System.IO.Path.GetExtension(System.IO.Path.GetFileName(filePath));
                long timestamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                string objectName = timestamp.ToString() + extension.ToString();
                Uri output = null;
                try
                {
                    output = AliyunOssUtil.upload(
                        "web2/music/" + dt1.Year.ToString() + "/" + dt1.Month.ToString() + "/" + dt1.Day.ToString() + "/" + APP.UserId + timestamp.ToString() + "/" + objectName,
                        filePath);
                }
                catch (Exception ex)
                {
                    _mainWindow.CloseLoading();
                    preCreating = false;
                    if (ex.Message.Contains("另一进程使用"))
                    {
                        System.Windows.MessageBox.Show("请关闭文件再上传");
                        return;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                        return;
                    }
                }
                JObject requestParams = new JObject();
                requestParams.Add("content", "<file>" + objectName + "</file><url>" + output.ToString().Split('?')[0] + "</url>");
                requestParams.Add("language", language);
                requestParams.Add("templateId", templateId);
                pptOutlineModelList.Clear();
                // The task request is awaited here, and preCreating is released right after it, so
                // any server answer, including an error, allows another attempt.
                JObject data = await RequestApi.submitAsyncPptTask(requestParams);
                preCreating = false;
                // On 200, checkedMenu_7 on the main window is called, the view returns to the
                // initial picker and filePath is cleared. None of the later code checks match 200,
                // so this path ends without further action.
                if (data["code"].ToString() == "200")
                {
                    _mainWindow.checkedMenu_7();
                    _mainWindow.CloseLoading();
                    PPTPreSelect.Visibility = Visibility.Visible;
                    preSelect.Visibility = Visibility.Visible;
                    selected.Visibility = Visibility.Collapsed;
                    PPTOutline.Visibility = Visibility.Collapsed;
                    PPTTemplate.Visibility = Visibility.Collapsed;
                    PPTResult.Visibility = Visibility.Collapsed;
                    filePath = "";
                }
                // A 400 whose message mentions attempts opens the VIP popup for non-VIP users;
                // this match is broader than the used-up text checked in MyClass_MyEvent.
                if (data["code"].ToString() == "400")
                {
                    _mainWindow.CloseLoading();
                    string message = data["message"].ToString();
                    if (message.Contains("次数") && UserInfo.GetSettingString("vipStatus") != "1")
                    {
                        _mainWindow.ShowVipPopup(null, null);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(message);
                    }
                    return;
                }
                if (data["code"].ToString() == "417")
                {
                    string illegalTexts = "";
                    JArray array = (JArray)data["data"]["illegalTexts"];
                    for (int i = 0; i < array.Count; i++)
                    {
                        illegalTexts += array[i].ToString() + "  ";
                    }
                    System.Windows.MessageBox.Show("文本包含敏感词:" + illegalTexts);
                    _mainWindow.CloseLoading();
                    return;
                }
                if (data["code"].ToString() != "200")
                {
                    string message = data["message"].ToString();
                    System.Windows.MessageBox.Show(message);
                    _mainWindow.CloseLoading();
                    return;
                }
            }
            else
            {
                try
                {
                    if (pptOutlineCreating)
                    {
                        System.Windows.MessageBox.Show("生成中,请稍等...");
                        return;
                    }
                    // Type "1" uses the WebView2 loading overlay instead of the normal one, and
                    // each early exit below closes that overlay.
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
                    // For non-VIP users the payment info is fetched again. When its status is "0",
                    // the stored user id, VIP end time and VIP status are replaced, so the
                    // vipStatus that PPTDetails puts in the URL reflects the refreshed value.
                    if (UserInfo.GetSettingString("vipStatus") != "1")
                    {
                        JObject obj = await RequestApi.getPaymentInfo(null);
                        string status = obj["status"].ToString();
                        if (status.Equals("0"))
                        {
                            UserInfo.UpdateSettingString("userid", obj["userid"].ToString());
                            UserInfo.UpdateSettingString("vipendtime", obj["vipendtime"].ToString());
                            UserInfo.UpdateSettingString("vipStatus", obj["vipStatus"].ToString());
                        }
                    }
                    // PPTDetails is async void and not awaited, so this call returns as soon as it
                    // starts.
                    PPTDetails();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds a payload of outlineId, cover link, templateId and mainIdea (as the name) and
        /// wraps it with Param.requestParamPPT. It DES-encrypts the result with DesUtil under a
        /// fixed key, URL-encodes it as UTF-8, and navigates the WebView2 to the PPT web page with
        /// it in the newUserinfo parameter.
        /// </summary>
        private async void PPTDetails()
        {
            JObject jsonObject = new JObject();
            jsonObject.Add("outlineId", outlineId);
            jsonObject.Add("coverLink", Cover);
            jsonObject.Add("templateId", templateId);
            jsonObject.Add("pptName", mainIdea);
            JObject requestParams = Param.requestParamPPT("pptTaskStream", jsonObject, "0");
            string key = "CHANGEME";
            // URL-encoding keeps any query-string special characters in the encrypted text from
            // breaking the URL.
            string encode = Utils.DesUtil.Encrypt(requestParams.ToString(), key);
            string uriString = HttpUtility.UrlEncode(encode, System.Text.Encoding.UTF8);
            try
            {
                string baseUrl = APP.PptWebUrl;
                string connectString = "?newUserinfo=" + uriString;
                string appidString = "&appid=" + APP.AppId;
                string platformString = "&platform=win";
                string vipStatus = "&vipStatus=" + UserInfo.GetSettingString("vipStatus");
                string typeString = "&type=0";
                // The query order is newUserinfo, appid, platform=win, the current vipStatus, then
                // type=0; for example, vipStatus "1" adds &vipStatus=1.
                string url = baseUrl + connectString + appidString + platformString + vipStatus + typeString;
                // Only the base URL is logged, not the encrypted parameter.
                Console.WriteLine("url：" + baseUrl);
                webView.CoreWebView2.Navigate(url);

                // Switches to the result stage and hides the main window's JBImage; the WebView2
                // loading overlay is not closed here.
                PPTPreSelect.Visibility = Visibility.Collapsed;
                preSelect.Visibility = Visibility.Collapsed;
                selected.Visibility = Visibility.Collapsed;
                PPTOutline.Visibility = Visibility.Collapsed;
                PPTTemplate.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Visible;
                _mainWindow.JBImage.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // Failures here, such as CoreWebView2 not being ready, close the overlay. If
                // Download.WebViewRuntimeMissing reports the runtime as missing, the user is
                // offered its installer from APP.WebViewRuntimeUrl; otherwise the error text is
                // shown.
                _mainWindow.CloseWebView2Loading();
                if (!Utils.Download.WebViewRuntimeMissing())
                {
                    System.Windows.MessageBox.Show(ex.Message);
                    return;
                }
                MessageBoxResult result = System.Windows.MessageBox.Show("WebView缺少运行时环境，去下载MicrosoftEdgeWebview2Setup.exe安装文件", "提示", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    Utils.Download.DownloadWebViewRuntime(APP.WebViewRuntimeUrl);
                }
            }
        }

        /// <summary>
        /// Handles messages from the page. "-1" asks for the VIP status and is answered by posting
        /// the stored vipStatus string back; anything else is passed with mainIdea to
        /// WebView2Action.action.
        /// </summary>
        private void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            string result = e.TryGetWebMessageAsString();
            if (result == "-1")
            {
                webView.CoreWebView2.PostWebMessageAsString(UserInfo.GetSettingString("vipStatus"));
                return;
            }
            WebView2Action.action(result, mainIdea, 1);
        }

        /// <summary>
        /// Back from the template stage: type "0" returns to the selected-file stage because it has
        /// no outline, while other types return to the outline.
        /// </summary>
        private void BackToPPTOutLine(object sender, MouseButtonEventArgs e)
        {
            if (type == "0")
            {
                PPTPreSelect.Visibility = Visibility.Visible;
                preSelect.Visibility = Visibility.Collapsed;
                selected.Visibility = Visibility.Visible;
                PPTOutline.Visibility = Visibility.Collapsed;
                PPTTemplate.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Collapsed;
            }
            else
            {
                PPTPreSelect.Visibility = Visibility.Collapsed;
                preSelect.Visibility = Visibility.Collapsed;
                selected.Visibility = Visibility.Collapsed;
                PPTOutline.Visibility = Visibility.Visible;
                PPTTemplate.Visibility = Visibility.Collapsed;
                PPTResult.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Turns the outline lines into Markdown, saves it with outlineId through editOutline and,
        /// on success, opens the template stage. It is blocked while the outline is still
        /// streaming.
        /// </summary>
        private async void ChoosePPTTemplate(object sender, MouseButtonEventArgs e)
        {
            if (pptOutlineCreating)
            {
                System.Windows.MessageBox.Show("生成中,请稍等...");
                return;
            }
            _mainWindow.ShowLoading();
            // Levels 1 to 4 become "# ", "## ", "### " and "- " lines, and levels outside 1 to 4
            // are ignored. A line with an empty title clears the flag for its level, and deeper
            // lines are dropped until a non-empty line of that level appears again.
            string mdString = "";
            bool isFirstLevel = true;
            bool isSecondLevel = true;
            bool isThirdLevel = true;
            // For example, the sequence 1 "Intro", 2 "", 3 "Point", 2 "Body", 4 "x" gives "#
            // Intro\n## Body\n- x\n". "Point" is dropped under the empty level 2, while
            // isThirdLevel stays true from it, so "x" is kept.
            foreach (var item in pptOutlineModelList)
            {
                if (item.level.ToString() == "1")
                {
                    isFirstLevel = true;
                    if (item.title.Length > 0)
                    {
                        mdString += "# " + item.title + "\n";
                        // mainIdea ends up as the last non-empty level-1 title.
                        mainIdea = item.title;
                    }
                    else
                    {
                        isFirstLevel = false;
                    }
                }
                if (item.level.ToString() == "2")
                {
                    isSecondLevel = true;
                    // A level-2 line under an empty level 1 is skipped, but it still sets
                    // isSecondLevel back to true.
                    if (isFirstLevel)
                    {
                        if (item.title.Length > 0)
                        {
                            mdString += "## " + item.title + "\n";
                        }
                        else
                        {
                            isSecondLevel = false;
                        }
                    }
                }
                if (item.level.ToString() == "3")
                {
                    isThirdLevel = true;
                    if (isFirstLevel && isSecondLevel)
                    {
                        if (item.title.Length > 0)
                        {
                            mdString += "### " + item.title + "\n";
                        }
                        else
                        {
                            isThirdLevel = false;
                        }
                    }
                }
                if (item.level.ToString() == "4")
                {
                    if (isFirstLevel && isSecondLevel && isThirdLevel)
                    {
                        if (item.title.Length > 0)
                        {
                            mdString += "- " + item.title + "\n";
                        }
                    }
                }
            }
            JObject requestParams = new JObject();
            requestParams.Add("markDownStr", mdString);
            requestParams.Add("outlineId", outlineId);
            JObject obj = await RequestApi.editOutline(requestParams);
            // Only 400 and 417 are treated as failures; any other code moves on to the template
            // stage.
            if (obj["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();
                string message = obj["message"].ToString();
                if (message.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else
                {
                    System.Windows.MessageBox.Show(message);
                }
                return;
            }
            if (obj["code"].ToString() == "417")
            {
                string illegalTexts = "";
                JArray array = (JArray)obj["data"]["illegalTexts"];
                for (int i = 0; i < array.Count; i++)
                {
                    illegalTexts += array[i].ToString() + "  ";
                }
                System.Windows.MessageBox.Show("文本包含敏感词:" + illegalTexts);
                _mainWindow.CloseLoading();
                return;
            }
            PPTPreSelect.Visibility = Visibility.Collapsed;
            preSelect.Visibility = Visibility.Collapsed;
            selected.Visibility = Visibility.Collapsed;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTTemplate.Visibility = Visibility.Visible;
            PPTResult.Visibility = Visibility.Collapsed;
            _mainWindow.CloseLoading();
        }

        /// <summary>
        /// Reads the TemplateModel from the clicked element's DataContext and keeps its id and
        /// cover link for CreatPptTask and PPTDetails.
        /// </summary>
        private void SelectedTemplate(object sender, RoutedEventArgs e)
        {
            TemplateModel template = (sender as FrameworkElement).DataContext as TemplateModel;
            templateId = template.id;
            Cover = template.coverLink;
        }

        /// <summary>
        /// Public reset to the initial picker with no file chosen. Unlike the private Back, it does
        /// not check pptOutlineCreating or touch outlineResult.
        /// </summary>
        public void Back()
        {
            filePath = "";
            PPTPreSelect.Visibility = Visibility.Visible;
            preSelect.Visibility = Visibility.Visible;
            selected.Visibility = Visibility.Collapsed;
            PPTOutline.Visibility = Visibility.Collapsed;
            PPTTemplate.Visibility = Visibility.Collapsed;
            PPTResult.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Selects type "0" and shows the language choice and the direct-submit button. The null
        /// checks cover this handler firing during InitializeComponent, when a radio button checked
        /// in XAML raises Checked before later named elements are assigned.
        /// </summary>
        private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
        {
            type = "0";
            if (languageChoose != null)
            {
                languageChoose.Visibility = Visibility.Visible;
            }
            if (matchDocuments != null && summaryGeneration != null)
            {
                matchDocuments.Visibility = Visibility.Visible;
                summaryGeneration.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Selects type "1", hides the language choice and shows the summary button. type is
        /// static, so this choice is shared by all instances.
        /// </summary>
        private void RadioButton_Checked_2(object sender, RoutedEventArgs e)
        {
            type = "1";
            languageChoose.Visibility = Visibility.Collapsed;
            matchDocuments.Visibility = Visibility.Collapsed;
            summaryGeneration.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// language is only sent by the type "0" submission.
        /// </summary>
        private void Language_1(object sender, RoutedEventArgs e)
        {
            language = "zh_hans";
        }

        private void Language_2(object sender, RoutedEventArgs e)
        {
            language = "en";
        }

        /// <summary>
        /// Filters templates by name as the search text changes; empty or whitespace-only text
        /// restores the category view.
        /// </summary>
        private void filtTemplateList_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ("" == filtTemplateList.Text.Trim())
            {
                templateOfType.Visibility = Visibility.Visible;
                searchTemplateList.Visibility = Visibility.Collapsed;
                return;
            }
            searchTemplateDatas.Clear();
            String tempData = CommonDate.templateDatas;
            // CommonDate.templateDatas is parsed again as a JSON array on every change. The filter
            // is a case-sensitive substring match of the trimmed text against fileName.
            JArray dataTjson = (JArray)JsonConvert.DeserializeObject(tempData);
            Collection<TemplateModel> dataJsonList = dataTjson.ToObject<Collection<TemplateModel>>();
            List<TemplateModel> tempDataList = dataJsonList.Where(a => a.fileName.Contains(filtTemplateList.Text.Trim().ToString())).ToList();
            searchTemplateDatas.AddRange(tempDataList);
            templateOfType.Visibility = Visibility.Collapsed;
            searchTemplateList.Visibility = Visibility.Visible;
            beFiltTemplateList.ItemsSource = searchTemplateDatas;
        }
    }
}
