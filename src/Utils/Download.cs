/*
 * Downloads files over HTTP and checks for the WebView2 runtime. DownloadFile reports success as
 * "1"; on failure it appends the exception to error.log and returns "-1". DownloadWebViewRuntime
 * asks the user for a save path, downloads the installer there, and shows the outcome in a message
 * box.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace welmetix.Utils
{
    public class Download
    {
        public static async Task<string> DownloadFile(string url, string savePath)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(url, savePath);
                    return "1";
                }
            }
            catch (Exception  ex)
            {
                Log.log(ex.ToString());
                return "-1";
            }
          
        }
        /// <summary>
        /// WebView2运行时是否缺失：只有缺失时才提示下载
        /// </summary>
        public static bool WebViewRuntimeMissing()
        {
            try
            {
                // A null version string and WebView2RuntimeNotFoundException both count as
                // missing. Any other exception propagates to the caller.
                return Microsoft.Web.WebView2.Core.CoreWebView2Environment.GetAvailableBrowserVersionString() == null;
            }
            catch (Microsoft.Web.WebView2.Core.WebView2RuntimeNotFoundException)
            {
                return true;
            }
        }

        public static async void DownloadWebViewRuntime(string url)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            
            sfd.Title = "MicrosoftEdgeWebview2Setup.exe下载";
            sfd.OverwritePrompt = true;
            sfd.AddExtension = true;
            sfd.DefaultExt = "exe";
            sfd.Filter = "文件|*.exe";
            sfd.FileName = "MicrosoftEdgeWebview2Setup.exe";


           // ShowDialog returns a nullable bool. Cancelling gives false, and the method returns
           // without downloading.
           bool canSave =  sfd.ShowDialog().Value;
            if (canSave == false)
            {
                return;
            }
           

            string fileName = sfd.FileName;

            string ret = await DownloadFile(url,fileName);
            if (ret == "1")
            {
                MessageBox.Show("下载完成!");
            }
            else
            {
                MessageBox.Show("下载失败，请重试!");
            }
        }
    }
}
