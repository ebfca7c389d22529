/*
 * Helpers that pull one parameter value out of a query string and download a URL to a file the
 * user picks in a save dialog, reporting the outcome with message boxes.
 */
using welmetix.Common;
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;

namespace welmetix.Utils
{
    internal class DrarozoTools
    {
        public static string GetQueryString(string name, string url)
        {
            // Group 2 is the key and group 3 the value, so for "a=1&b=2" asking for "b" returns
            // "2". The first matching key wins, and an absent key yields an empty string.
            Regex re = new Regex(@"(^|&)?(\w+)=([^&]+)(&|$)?", RegexOptions.Compiled);
            MatchCollection mc = re.Matches(url);
            foreach (Match m in mc)
            {
                if (m.Result("$2").Equals(name))
                {
                    return m.Result("$3");
                }
            }
            return "";
        }

        /// <summary>
        /// Because this is async void, callers continue at once and cannot await it. Cancelling the
        /// dialog does nothing, and download errors are caught and shown in a message box instead
        /// of propagating.
        /// </summary>
        public static async void DownloadSave(string url, string type, string title)
        {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Title = APP.AppName + "-保存";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Filter = null;
            saveFileDialog.FileName = title;
            saveFileDialog.DefaultExt = "." + type;
            if (saveFileDialog.ShowDialog().Value)
            {
                var filepath = saveFileDialog.FileName;
                using WebClient client = new WebClient();
                try
                {
                    await client.DownloadFileTaskAsync(url, filepath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("下载出错，请重新合成！错误原因：" + ex.ToString());
                    return;
                }
                MessageBox.Show("作品下载完成", "");
            }
        }
    }
}
