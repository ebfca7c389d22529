/*
 * A WPF panel offering thirteen tools: seven AI text tools (1–7) and six file conversions (8–13).
 * Clicking a tile runs ToolsChecked, which calls ChangeStatus to show one input panel and set the
 * static fields Tatget, Format, FileFormat and TatgetFormat. SelectFile uploads a chosen file and
 * records its URL. StartConvert checks the input and calls one RequestApi method per tool.
 * Streamed text comes back through Request_MyEvent5, which appends it to res while a
 * DispatcherTimer reveals it one character at a time. Conversions store ResultUrl for
 * DownloadFile. The event handler and the timer share res, currentIndex, isResult and isEnd.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using welmetix.Api;
using welmetix.Common;
using welmetix.Utils;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace welmetix.Views
{
    public partial class PptTools : UserControl
    {
        //当前工具编号
        public static string Format = "";
        //目标格式
        public static string Tatget = "";
        //文件格式
        public static string FileFormat = "";
        //目标文件格式
        public static string TatgetFormat = "";
        //原文件地址
        public static string SelectedFileUrl = "";
        //原文件名
        public static string FileName = "";
        //原文件名不带后缀
        public static string FileNameWithoutExtension = "";
        //目标文件地址
        public static string ResultUrl = "";

        //是否正在输出
        private bool isResult = false;
        //消息
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        //动画
        private DispatcherTimer timer;
        //当前流式输出下标
        private int currentIndex = 0;
        //流式结束标识
        bool isEnd = false;
        //改写程度
        string gxcd = "1";
        //段落2类型
        string style2 = "正式";
        //段落5类型
        string style5 = "科幻";
        //文档AI助手的地址 
        string url6 = "";
        //信息流
        string res = "";

        /// <summary>
        /// Subscribes before any request can be made, so streamed responses for the text tools
        /// reach Request_MyEvent5 for as long as this control exists.
        /// </summary>
        public PptTools()
        {
            InitializeComponent();
            Request.MyEvent5 += Request_MyEvent5;
        }

        /// <summary>
        ///     选中工具事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolsChecked(object sender, MouseButtonEventArgs e)
        {
            // Each tile's Tag is its Chinese tool title and maps to a tool number from "1" to
            // "13". A tag not in the chain skips ChangeStatus, so the previous panel and Tatget
            // stay while the title below still changes.
            string selectedTag = (sender as Border).Tag as string;
            if (selectedTag == "AI大纲")
            {
                ChangeStatus("1");
            }
            else if (selectedTag == "AI写作")
            {
                ChangeStatus("2");
            }
            else if (selectedTag == "AI润色")
            {
                ChangeStatus("3");
            }
            else if (selectedTag == "AI改写")
            {
                ChangeStatus("4");
            }
            else if (selectedTag == "文章续写")
            {
                ChangeStatus("5");
            }
            else if (selectedTag == "文档总结")
            {
                ChangeStatus("6");
            }
            else if (selectedTag == "文章总结")
            {
                ChangeStatus("7");
            }
            else if (selectedTag == "PPT转PDF")
            {
                ChangeStatus("8");
            }
            else if (selectedTag == "PDF转PPT")
            {
                ChangeStatus("9");
            }
            else if (selectedTag == "PDF转Excel")
            {
                ChangeStatus("10");
            }
            else if (selectedTag == "Word转PDF")
            {
                ChangeStatus("11");
            }
            else if (selectedTag == "PDF转图片")
            {
                ChangeStatus("12");
            }
            else if (selectedTag == "PDF转Word")
            {
                ChangeStatus("13");
            }
            // Clears any leftover streamed text and stops a running typing timer, so switching
            // tools never shows output from the previous tool. The null-conditional covers the
            // first visit, before StartAnmiton has ever created the timer.
            res = "";
            title.Text = selectedTag;
            timer?.Stop();
            isResult = false;
            currentIndex = 0;
            toolsList.Visibility = Visibility.Collapsed;
            toolsDetail.Visibility = Visibility.Visible;
            result_empty.Visibility = Visibility.Visible;
            result_fill_format.Visibility = Visibility.Collapsed;
            result_Chat.Visibility = Visibility.Collapsed;
            CopyBorder.Visibility = Visibility.Collapsed;
            // The main window's JBImage is hidden while a tool's detail view is open; Back makes
            // it visible again.
            _mainWindow.JBImage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        ///     返回工具列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Back(object sender, MouseButtonEventArgs e)
        {
            // isResult is set when the typing animation starts and cleared only when Timer_Tick
            // finishes. Leaving mid-stream is refused so the view is not closed while text is
            // still being written into it.
            if (isResult)
            {
                MessageBox.Show("创作结果生成中，请稍候");
                return;
            }
            _mainWindow.JBImage.Visibility = Visibility.Visible;
            toolsList.Visibility = Visibility.Visible;
            toolsDetail.Visibility = Visibility.Collapsed;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Height follows the application height stored in APP, minus a fixed 200, rather than
            // the new size carried in the event arguments.
            scrollViewer.Height = APP.Height - 200;
        }

        /// <summary>
        /// Collapses all thirteen panels, then shows the one matching v. For text tools it only
        /// sets Tatget, the button caption and cleared inputs. For conversion tools it also sets
        /// Format (source extension, used in the open filter and the fileType field), FileFormat
        /// (label in the filter) and TatgetFormat (result extension). For example, "9" gives pdf to
        /// pptx, so "report.pdf" later becomes "report.pptx".
        /// </summary>
        private void ChangeStatus(string v)
        {
            tool_1.Visibility = Visibility.Collapsed;
            tool_2.Visibility = Visibility.Collapsed;
            tool_3.Visibility = Visibility.Collapsed;
            tool_4.Visibility = Visibility.Collapsed;
            tool_5.Visibility = Visibility.Collapsed;
            tool_6.Visibility = Visibility.Collapsed;
            tool_7.Visibility = Visibility.Collapsed;
            tool_8.Visibility = Visibility.Collapsed;
            tool_9.Visibility = Visibility.Collapsed;
            tool_10.Visibility = Visibility.Collapsed;
            tool_11.Visibility = Visibility.Collapsed;
            tool_12.Visibility = Visibility.Collapsed;
            tool_13.Visibility = Visibility.Collapsed;
            if (v == "1")
            {
                tool_1.Visibility = Visibility.Visible;
                Tatget = "1";
                action.Text = "一键生成";
                title1.Text = "";
            }

            if (v == "2")
            {
                tool_2.Visibility = Visibility.Visible;
                Tatget = "2";
                action.Text = "一键生成";
                title2.Text = "";
                key2.Text = "";
                wordage2.Text = "800";
            }

            if (v == "3")
            {
                tool_3.Visibility = Visibility.Visible;
                Tatget = "3";
                action.Text = "一键生成";
                title3.Text = "";
            }

            if (v == "4")
            {
                tool_4.Visibility = Visibility.Visible;
                Tatget = "4";
                action.Text = "一键改写";
                title4.Text = "";
            }

            if (v == "5")
            {
                tool_5.Visibility = Visibility.Visible;
                Tatget = "5";
                action.Text = "一键生成";
                title5.Text = "";
                wordage5.Text = "800";
            }

            if (v == "6")
            {
                tool_6.Visibility = Visibility.Visible;
                Tatget = "6";
                action.Text = "一键总结";
                // Tool 6 keeps its uploaded document in url6 rather than SelectedFileUrl, so both
                // the label and url6 are reset here to require a fresh upload.
                file6.Text = "点击上传文档";
                url6 = "";
            }

            if (v == "7")
            {
                tool_7.Visibility = Visibility.Visible;
                Tatget = "7";
                action.Text = "一键生成";
                title7.Text = "";
            }

            if (v == "8")
            {
                tool_8.Visibility = Visibility.Visible;
                Format = "pptx";
                FileFormat = "PPT";
                TatgetFormat = "pdf";
                Tatget = "8";
                action.Text = "开始转换";
                file8.Text = "点击上传文档";
                // Clearing the shared URL makes StartConvert refuse to run until a file has been
                // uploaded for this tool, even if one was uploaded under another conversion tool.
                SelectedFileUrl = "";
            }

            if (v == "9")
            {
                tool_9.Visibility = Visibility.Visible;
                Format = "pdf";
                FileFormat = "PDF";
                TatgetFormat = "pptx";
                Tatget = "9";
                action.Text = "开始转换";
                file9.Text = "点击上传文档";
                SelectedFileUrl = "";
            }

            if (v == "10")
            {
                tool_10.Visibility = Visibility.Visible;
                Format = "pdf";
                FileFormat = "PDF";
                TatgetFormat = "xlsx";
                Tatget = "10";
                action.Text = "开始转换";
                file10.Text = "点击上传文档";
                SelectedFileUrl = "";
            }

            if (v == "11")
            {
                tool_11.Visibility = Visibility.Visible;
                Format = "docx";
                FileFormat = "Word";
                TatgetFormat = "pdf";
                Tatget = "11";
                action.Text = "开始转换";
                file11.Text = "点击上传文档";
                SelectedFileUrl = "";
            }

            if (v == "12")
            {
                tool_12.Visibility = Visibility.Visible;
                Format = "pdf";
                FileFormat = "PDF";
                TatgetFormat = "jpg";
                Tatget = "12";
                action.Text = "开始转换";
                file12.Text = "点击上传文档";
                SelectedFileUrl = "";
            }

            if (v == "13")
            {
                tool_13.Visibility = Visibility.Visible;
                Format = "pdf";
                FileFormat = "PDF";
                TatgetFormat = "docx";
                Tatget = "13";
                action.Text = "开始转换";
                file13.Text = "点击上传文档";
                SelectedFileUrl = "";
            }
        }

        private async void SelectFile(object sender, MouseButtonEventArgs e)
        {
            // Same login and VIP gate as StartConvert, applied before any dialog opens or upload
            // starts.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (UserInfo.GetSettingString("vipStatus") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = APP.AppName + "-选择文件";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            // Document summary accepts three source types. Every other tool builds its filter from
            // ChangeStatus's fields; for example, tool 11 yields "Word文件|*.docx".
            if(Tatget == "6")
            {
                openFileDialog.Filter = "文件|*.docx;*.pdf;*.txt";
            }
            else
            {
                openFileDialog.Filter = FileFormat + "文件|*." + Format;
            }
            // ShowDialog returns a nullable bool that is cast directly; cancelling gives false and
            // ends here with nothing changed.
            if (!(bool)openFileDialog.ShowDialog())
            {
                return;
            }
            // Cleared before uploading, so a failed upload leaves conversion tools without a
            // usable URL. url6 is replaced only on success.
            SelectedFileUrl = "";
            string filePath = openFileDialog.FileName;
            string fileName = System.IO.Path.GetFileName(filePath);
            string fileExtension = System.IO.Path.GetExtension(filePath);
            string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(filePath);
            FileName = fileName;
            FileNameWithoutExtension = fileNameWithoutExtension;
            DateTime time = DateTime.Now;
            //上传文件
            Uri uri = null;
            try
            {
                // The object key is built from unpadded year, month and day parts, then APP.UserId
                // joined directly to the current Unix millisecond time, then the original file
                // name. A single-digit month therefore appears as "3", not "03".
                uri = AliyunOssUtil.upload("web2/music/" + time.Year.ToString() + "/" + time.Month.ToString() + "/" + time.Day.ToString() + "/" + APP.UserId + System.DateTimeOffset.Now.ToUnixTimeMilliseconds() + "/" + fileName, filePath);
            }
            catch (Exception ex)
            {
                // Only the file-in-use error gets a message; any other exception is swallowed. uri
                // then stays null and the method returns silently below.
                if (ex.Message.Contains("另一进程使用"))
                {
                    MessageBox.Show("请关闭文件再上传");
                }
            }
            if (uri == null)
            {
                return;
            }
            // Drops everything from the first '?' onward, so a URL returned with query parameters
            // is stored as the bare object address.
            if (uri.ToString().Contains('?'))
            {
                SelectedFileUrl = uri.ToString().Split('?')[0];
            }
            else
            {
                SelectedFileUrl = uri.ToString();
            }
            // Shows the chosen name on the active panel. The final else writes to file13 for any
            // Tatget not matched above.
            if (Tatget == "6")
            {
                file6.Text = fileName;
                url6 = SelectedFileUrl;
            }
            else if (Tatget == "8")
            {
                file8.Text = fileName;
            }
            else if (Tatget == "9")
            {
                file9.Text = fileName;
            }
            else if (Tatget == "10")
            {
                file10.Text = fileName;
            }
            else if (Tatget == "11")
            {
                file11.Text = fileName;
            }
            else if (Tatget == "12")
            {
                file12.Text = fileName;
            }
            else
            {
                file13.Text = fileName;
            }
        }

        /// <summary>
        /// Requires login and VIP like SelectFile. Tools 1–7 each validate their inputs, send a
        /// request and return. Only tools 8–13 reach the shared check for an uploaded file and the
        /// result-file display at the end.
        /// </summary>
        private async void StartConvert(object sender, MouseButtonEventArgs e)
        {
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (UserInfo.GetSettingString("vipStatus") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            // Emptied before each request, so streamed chunks for this run append to a clean
            // buffer.
            res = "";
            //一键生成
            if (Tatget == "1")
            {
                //判断主题是否为空
                if (title1.Text.Trim() == "")
                {
                    MessageBox.Show("请输入主题");
                    return;
                }
                JObject jSON1 = new JObject();
                jSON1.Add("content", "");
                // promptId selects a server-side prompt. conditions is a positional array built
                // from the user's inputs; here it holds only the topic.
                jSON1.Add("promptId", "259");
                JArray array1 = new JArray();
                array1.Add(title1.Text);
                jSON1.Add("conditions", array1);
                //请求Api
                _mainWindow.ShowLoading();
                // The returned object is not read. The visible text is produced by
                // Request_MyEvent5 and the typing timer, which also close the loading indicator.
                JObject json = await RequestApi.magicChatStream(jSON1, "5");
                return;
            }

            //AI写作
            if (Tatget == "2")
            {
                //判断主题是否为空
                if (title2.Text.Trim() == "")
                {
                    MessageBox.Show("请输入主题");
                    return;
                }
                //判断关键字是否为空
                if (key2.Text.Trim() == "")
                {
                    MessageBox.Show("请输入关键字");
                    return;
                }
                //判断字数是否为空
                if (wordage2.Text.Trim() == "")
                {
                    MessageBox.Show("请输入字数");
                    return;
                }

                // The conditions are kept in the order topic, keyword, an empty slot, the chosen
                // style (style2, default "正式") and the word count (default "800", capped at 2000
                // by TextChanged).
                JObject jSON1 = new JObject();
                jSON1.Add("promptId", "11001");
                JArray array1 = new JArray();
                array1.Add(title2.Text);
                array1.Add(key2.Text);
                array1.Add("");
                array1.Add(style2);
                array1.Add(wordage2.Text);
                jSON1.Add("conditions", array1);
                //请求Api
                _mainWindow.ShowLoading();
                JObject json = await RequestApi.magicChatStream(jSON1, "5");
                return;
            }

            //AI润色
            if (Tatget == "3")
            {
                //判断文本是否为空
                if (title3.Text.Trim() == "")
                {
                    MessageBox.Show("请输入文本");
                    return;
                }
                JObject jSON1 = new JObject();
                jSON1.Add("promptId", "11062");
                JArray array1 = new JArray();
                array1.Add(title3.Text);
                jSON1.Add("conditions", array1);
                //请求Api
                _mainWindow.ShowLoading();
                JObject json = await RequestApi.magicChatStream(jSON1, "5");
                return;
            }

            //AI改写
            if (Tatget == "4")
            {
                //判断内容是否为空
                if (title4.Text.Trim() == "")
                {
                    MessageBox.Show("请输入内容");
                    return;
                }
                JObject jSON1 = new JObject();
                // Rewrite uses a separate endpoint with named fields. intensity comes from the
                // selected radio button's Tag (default "1"), and changeType is sent as the number
                // 2.
                jSON1.Add("content", title4.Text);
                jSON1.Add("intensity", gxcd);
                jSON1.Add("changeType", 2);
                //请求Api
                _mainWindow.ShowLoading();
                JObject json0 = await RequestApi.pseudoMaxBd(jSON1, "5");
                return;//前一个http已出结果
            }

            //文章续写
            if (Tatget == "5")
            {
                //判断开头段是否为空
                if (title5.Text.Trim() == "")
                {
                    MessageBox.Show("请输入文章开头段");
                    return;
                }
                //判断字数是否为空
                if (wordage5.Text.Trim() == "")
                {
                    MessageBox.Show("请输入字数");
                    return;
                }

                // Continuation sends the opening paragraph, the style chosen through Style5Checked
                // (default "科幻") and the word count, in that order.
                JObject jSON1 = new JObject();
                jSON1.Add("promptId", "11032");
                JArray array1 = new JArray();
                array1.Add(title5.Text);
                array1.Add(style5);
                array1.Add(wordage5.Text);
                jSON1.Add("conditions", array1);
                //请求Api
                _mainWindow.ShowLoading();
                JObject json0 = await RequestApi.magicChatStream(jSON1, "5");
                return;//前一个http已出结果
            }

            //文档总结
            if (Tatget == "6")
            {
                //判断是否上传了文档
                if (url6 == "")
                {
                    MessageBox.Show("请上传文档");
                    return;
                }
                // Document summary sends the uploaded document's address with a single plugin
                // name. The response is handled here in full rather than streamed.
                JObject jSON1 = new JObject();
                jSON1.Add("content", url6);
                JArray array1 = new JArray();
                array1.Add("ImageAI");
                jSON1.Add("plugins", array1);
                //请求Api
                _mainWindow.ShowLoading();
                JObject json0 = await RequestApi.onePlugin(jSON1);
                // Any code other than "200" shows the server message and closes the loading
                // indicator, leaving the previous result area unchanged.
                if (json0["code"].ToString() != "200")
                {
                    MessageBox.Show(json0["message"].ToString());
                    _mainWindow.CloseLoading();
                    return;
                }
                //输出结果
                result_Chat.Text = json0["data"]["results"].ToString();
                result_empty.Visibility = Visibility.Collapsed;
                result_fill_format.Visibility = Visibility.Collapsed;
                result_Chat.Visibility = Visibility.Visible;
                CopyBorder.Visibility = Visibility.Visible;
                _mainWindow.CloseLoading();
                return;
            }

            //文章总结
            if (Tatget == "7")
            {
                //判断与文章是否为空
                if (title7.Text.Trim() == "")
                {
                    MessageBox.Show("请输入内容");
                    return;
                }
                JObject jSON1 = new JObject();
                jSON1.Add("promptId", "208");
                JArray array1 = new JArray();
                array1.Add(title7.Text);
                jSON1.Add("conditions", array1);
                //请求Api
                _mainWindow.ShowLoading();
                JObject json0 = await RequestApi.magicChatStream(jSON1, "5");
                return;//前一个http已出结果
            }

            //文件转换为空
            if (SelectedFileUrl == "")
            {
                // Only conversion tools 8–13 reach this point, because every text tool returns
                // above. An empty URL means no upload has succeeded since the tool was selected.
                MessageBox.Show("请先上传文件！");
                return;
            }
            //PPT、Word文件转PDF
            if (Tatget == "8" || Tatget == "11")
            {
                // PPT→PDF and Word→PDF share one endpoint. fileType is the source extension set by
                // ChangeStatus: "pptx" for tool 8, "docx" for tool 11.
                JObject jSON1 = new JObject();
                jSON1.Add("fileType", Format);
                jSON1.Add("taskId", "");
                jSON1.Add("url", SelectedFileUrl);
                _mainWindow.ShowLoading();
                JObject json0 = await RequestApi.wordConvert(jSON1);
                if (json0["code"].ToString() != "200")
                {
                    MessageBox.Show(json0["message"].ToString());
                    _mainWindow.CloseLoading();
                    return;
                }
                ResultUrl = json0["data"].ToString();
            }
            //PDF转图片
            if (Tatget == "12")
            {
                JObject jSON1 = new JObject();
                jSON1.Add("taskId", "");
                jSON1.Add("fileType", Format);
                jSON1.Add("url", SelectedFileUrl);
                _mainWindow.ShowLoading();
                // PDF→image uses its own endpoint. On success, data holds the address later passed
                // to DownloadFile.
                JObject json0 = await RequestApi.wordToImgConvert(jSON1);
                if (json0["code"].ToString() != "200")
                {
                    MessageBox.Show(json0["message"].ToString());
                    _mainWindow.CloseLoading();
                    return;
                }
                ResultUrl = json0["data"].ToString();
            }

            //PDF转ppt PDF转excel PDF转word
            if (Tatget == "9" || Tatget == "10" || Tatget == "13")
            {
                JObject jSON1 = new JObject();
                jSON1.Add("taskId", "");
                // The three PDF conversions share one endpoint and differ only in type, which is
                // the target extension: "pptx", "xlsx" or "docx".
                jSON1.Add("type", TatgetFormat);
                jSON1.Add("url", SelectedFileUrl);
                _mainWindow.ShowLoading();
                JObject json0 = await RequestApi.pdfConvert(jSON1);
                if (json0["code"].ToString() != "200")
                {
                    MessageBox.Show(json0["message"].ToString());
                    _mainWindow.CloseLoading();
                    return;
                }
                ResultUrl = json0["data"].ToString();
            }
            // The result name reuses the uploaded file's base name with the target extension. For
            // example, "slides.pptx" under tool 8 becomes "slides.pdf", and DownloadFile offers
            // the same name.
            resultFileName.Text = FileNameWithoutExtension + "." + TatgetFormat;
            result_empty.Visibility = Visibility.Collapsed;
            result_fill_format.Visibility = Visibility.Visible;
            result_Chat.Visibility = Visibility.Collapsed;
            CopyBorder.Visibility = Visibility.Collapsed;
            // All six result icons are hidden before one is shown. The final else below covers
            // tool 13, the only remaining conversion tool.
            resultIcon8.Visibility = Visibility.Collapsed;
            resultIcon9.Visibility = Visibility.Collapsed;
            resultIcon10.Visibility = Visibility.Collapsed;
            resultIcon11.Visibility = Visibility.Collapsed;
            resultIcon12.Visibility = Visibility.Collapsed;
            resultIcon13.Visibility = Visibility.Collapsed;
            //输出
            if (Tatget == "8")
            {
                resultIcon8.Visibility = Visibility.Visible;
            }
            else if (Tatget == "9")
            {
                resultIcon9.Visibility = Visibility.Visible;
            }
            else if (Tatget == "10")
            {
                resultIcon10.Visibility = Visibility.Visible;
            }
            else if (Tatget == "11")
            {
                resultIcon11.Visibility = Visibility.Visible;
            }
            else if (Tatget == "12")
            {
                resultIcon12.Visibility = Visibility.Visible;
            }
            else
            {
                resultIcon13.Visibility = Visibility.Visible;
            }
            CopyBorder.Visibility = Visibility.Collapsed;
            _mainWindow.CloseLoading();
        }

        /// <summary>
        ///     文件下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DownloadFile(object sender, MouseButtonEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // OverwritePrompt asks before replacing an existing file. AddExtension with DefaultExt
            // appends the target extension if the user types a name without one.
            saveFileDialog.Title = APP.AppId + "-文件下载";
            //覆盖
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.AddExtension = true;
            saveFileDialog.DefaultExt = TatgetFormat;
            saveFileDialog.Filter = "所有文件|*.*";
            saveFileDialog.FileName = FileNameWithoutExtension + "." + TatgetFormat;
            if (!(bool)saveFileDialog.ShowDialog())
            {
                return;
            }
            string savePath = saveFileDialog.FileName;
            // The helper signals success with the string "1"; any other return value is reported
            // as a failed download.
            string result = await Utils.Download.DownloadFile(ResultUrl.ToString(), savePath);
            if (result == "1")
            {
                MessageBox.Show("下载完成!");
            }
            else
            {
                MessageBox.Show("下载失败，请重试!");
            }
        }

        /// <summary>
        ///     改写程度选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gaixiechengdu_4(object sender, RoutedEventArgs e)
        {
            // The Tag of the chosen radio button becomes the intensity sent by tool 4; it stays
            // "1" until a different button is checked.
            gxcd = (sender as RadioButton).Tag.ToString();
        }

        /// <summary>
        ///     信息流接收
        /// </summary>
        /// <param name="result"></param>
        private void Request_MyEvent5(JObject result)
        {
            // A "400" code with a used-up quota opens the VIP popup for non-VIP users and shows a
            // plain message otherwise. Any other 400 message is typed into the result area: it
            // replaces res and ends with '|' so the timer treats it as complete output.
            if (result["code"].ToString() == "400")
            {
                _mainWindow.CloseLoading();
                string mag = result["message"].ToString();
                if (mag.Contains("次数已用完") && UserInfo.GetSettingString("vipStatus") != "1")
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else if (mag.Contains("次数已用完"))
                {
                    MessageBox.Show(mag);
                }
                else
                {
                    res = mag + "|";
                    if (!isResult)
                    {
                        StartAnmiton();
                        isResult = true;
                    }
                }
                return;
            }

            //触发大模型敏感词汇
            if (result["code"].ToString() == "417")
            {
                //获取敏感词
                string illegalTexts = "";
                // Flags sensitive words by joining them with two spaces inside brackets before the
                // message. For example, ["a","b"] gives "[a  b  ]" followed by the message and the
                // '|' terminator.
                JArray resultIllegalTexts = (JArray)result["data"]["illegalTexts"];
                for (int i = 0; i < resultIllegalTexts.Count; i++)
                {
                    illegalTexts += resultIllegalTexts[i].ToString() + "  ";
                }
                _mainWindow.CloseLoading();
                res = "[" + illegalTexts + "]" + result["message"]?.ToString() + "|";
                if (!isResult)
                {
                    Console.WriteLine("StartAnmiton");
                    StartAnmiton();
                    isResult = true;
                }
                result_empty.Visibility = Visibility.Collapsed;
                result_fill_format.Visibility = Visibility.Collapsed;
                result_Chat.Visibility = Visibility.Visible;
                CopyBorder.Visibility = Visibility.Visible;
                _mainWindow.CloseLoading();
                return;
            }

            // Codes other than 400, 417 and 200 show the message and stop; nothing is added to
            // res.
            if (result["code"].ToString() != "200")
            {
                _mainWindow.CloseLoading();
                MessageBox.Show(result["message"].ToString());
                return;
            }

            try
            {
                result_empty.Visibility = Visibility.Collapsed;
                result_fill_format.Visibility = Visibility.Collapsed;
                result_Chat.Visibility = Visibility.Visible;
                _mainWindow.CloseLoading();
                // Each successful event carries one chunk of text in data. An empty chunk marks
                // the end and is turned into the '|' terminator, so Timer_Tick can detect
                // completion from the last character of res.
                string flagMsg = result["data"].ToString();
                if (flagMsg == "")
                {
                    flagMsg = "|";
                    isEnd = true;
                }
                res += flagMsg;
                // Only the first chunk starts the timer. Later chunks just lengthen res, which the
                // running timer reads again on every tick.
                if (!isResult)
                {
                    StartAnmiton();
                    isResult = true;
                }
            }
            catch (Exception ex)
            {
                _mainWindow.CloseLoading();
                MessageBox.Show(ex.Message);
            }
        }

        private void StartAnmiton()
        {
            // A new timer is created on each call. A 15 ms interval reveals at most about 66
            // characters per second, and because DispatcherTimer ticks on the UI thread,
            // Timer_Tick can update controls directly.
            timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(15)
            };

            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Ticks do nothing until the first chunk has arrived.
            if (res.Length == 0)
            {
                return;
            }
            if (currentIndex < res.Length)
            {
                // Shows the first currentIndex+1 characters. For example, with res "ab|",
                // successive ticks show "a", "ab" and "ab|". If the stream is slower than the
                // timer, currentIndex reaches the end and later ticks wait until more text is
                // appended.
                result_Chat.Text = res.Substring(0, currentIndex + 1);
                result_Chat.ScrollToEnd();
                currentIndex++;
            }
            else if (res[res.Length - 1] == '|')
            {
                // Once everything is shown and res ends with '|', every '|' is removed from the
                // text, streaming state is reset for the next request and the copy button appears.
                result_Chat.Text = res.ToString().Replace("|", "");
                timer.Stop();
                isResult = false;
                currentIndex = 0;
                isEnd = false;
                //输出按钮
                CopyBorder.Visibility = Visibility.Visible;
            }
            else if (isEnd)
            {
                // Stops the animation and resets state when the end flag is set but res does not
                // end with '|'; in this case the copy button is not shown.
                timer.Stop();
                isResult = false;
                currentIndex = 0;
                isEnd = false;
            }
        }


        /// <summary>
        ///     文字长度限制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            // Applies to word-count boxes. Any non-digit character clears the whole box (for
            // example "12a" becomes ""), and values above 2000 are replaced by "2000" (for example
            // "2500").
            TextBox wordage = sender as TextBox;
            string inputText = wordage.Text;
            if (!IsNumericInput(inputText))
            {
                wordage.Text = "";
                return;
            }
            if (IsExceedsMaxValue(inputText))
            {
                wordage.Text = "2000";
                return;
            }
        }

        private bool IsNumericInput(string text)
        {
            // The pattern accepts only one or more ASCII digits, so an empty string, a sign or a
            // decimal point all fail.
            return Regex.IsMatch(text, "^[0-9]+$");
        }

        private bool IsExceedsMaxValue(string text)
        {
            if (int.TryParse(text, out int value))
            {
                // The value is compared only after a successful parse; text that does not parse
                // counts as not exceeding the limit.
                return value > 2000;
            }
            return false;
        }


        /// <summary>
        ///     style2选择段落类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void style2Checked(object sender, RoutedEventArgs e)
        {
            // The button's visible text becomes the style sent as the fourth condition for tool 2;
            // it starts as "正式".
            style2 = (sender as RadioButton).Content.ToString();
        }

        /// <summary>
        ///     style5选择段落类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Style5Checked(object sender, RoutedEventArgs e)
        {
            // The button's visible text becomes the second condition for tool 5; it starts as
            // "科幻".
            style5 = (sender as RadioButton).Content.ToString();
        }

        /// <summary>
        ///     粘贴按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickOutput(object sender, RoutedEventArgs e)
        {
            //不为空则复制粘贴
            if (result_Chat.Text.Length > 0)
            {
                // Copies exactly what is on screen. After streaming finishes, this text has the
                // '|' terminators already removed by Timer_Tick.
                Clipboard.SetText(result_Chat.Text);
                System.Windows.MessageBox.Show("内容已经复制");
            }
        }
    }
}
