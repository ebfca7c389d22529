/*
 * Drives a mandatory update in stages by switching which of three panels is visible: the prompt, a
 * download progress bar and a completion panel. Clicking download uses WebClient to fetch the new
 * build into the current working directory as appid_update.new. The completion handler then shows
 * the completion panel, or falls back to the prompt on failure. Clicking update swaps the files so
 * that appid.exe becomes the new build, then starts it.
 */
using welmetix.Common;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace welmetix.UserComponent
{
    public partial class Update_Mandatory : UserControl
    {
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public Update_Mandatory()
        {
            InitializeComponent();
        }

        private void downloadNewVersionAPP(object sender, MouseButtonEventArgs e)
        {
            this.showMandatoryUpdatePopup.Visibility = Visibility.Hidden;
            this.showDownloadPropress.Visibility = Visibility.Visible;
            this.showDownloadComplete.Visibility = Visibility.Hidden;

            WebClient wc = new WebClient();
            string downloadUrl = "https://updates.example/windows/app/" + APP.appid + "_update.new";
            string dir = Directory.GetCurrentDirectory();//应用程序的当前工作目录。
            string fileName = APP.appid + "_update.new";
            string storePath = Path.Combine(dir, APP.appid + "_update.new");
            // WebClient raises the progress and completion events through the synchronization
            // context captured at DownloadFileAsync, so the handlers can set controls directly.
            wc.DownloadProgressChanged += wc_DownloadProgressChanged;
            wc.DownloadFileCompleted += wc_DownloadFileCompleted;
            wc.DownloadFileAsync(new Uri(downloadUrl), storePath, fileName);
            wc.Dispose();
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            proBarDownLoad.Minimum = 0;
            // Byte counts are cast to int for the progress bar, while the label shows the
            // percentage WebClient computes.
            proBarDownLoad.Maximum = (int)e.TotalBytesToReceive;
            proBarDownLoad.Value = (int)e.BytesReceived;
            lblPercent.Text = e.ProgressPercentage.ToString() + "%";
        }

        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A failed or cancelled download returns to the prompt so the user can try again.
            if (e.Error != null || e.Cancelled)
            {
                // 下载失败：回到更新提示，不显示完成
                this.showMandatoryUpdatePopup.Visibility = Visibility.Visible;
                this.showDownloadPropress.Visibility = Visibility.Hidden;
                MessageBox.Show(e.Error?.Message ?? "下载已取消");
                return;
            }
            this.showMandatoryUpdatePopup.Visibility = Visibility.Hidden;
            this.showDownloadPropress.Visibility = Visibility.Hidden;
            this.showDownloadComplete.Visibility = Visibility.Visible;
        }
        private void UpdateApp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string appRoot = Directory.GetCurrentDirectory();//应用程序的当前工作目录。
                string updateProgramFile = Path.Combine(appRoot, APP.appid + "_update.new");
                string currentProgramFile = Path.Combine(appRoot, APP.appid + ".exe");
                string oldProgramFile = Path.Combine(appRoot, APP.appid + ".old");
                _mainWindow.Close();
                // Order matters here. The .old file is deleted first because File.Move throws when
                // the destination exists; then the current exe moves to .old and the downloaded
                // file takes its name.
                File.Delete(oldProgramFile);
                File.Move(currentProgramFile, oldProgramFile);
                File.Move(updateProgramFile, currentProgramFile);
                // 启动主程序
                Process.Start(currentProgramFile);
            }
            catch (Exception ex)
            {
                // Any failure in the swap or the restart shows the error, then passes
                // APP.PptWebUrl_download to explorer.exe.
                MessageBox.Show(ex.Message);
                Process.Start("explorer.exe", APP.PptWebUrl_download);
            }
        }
    }
}
