/*
 * Shows materials grouped by category, opens a detail view of one material's thumbnails, and
 * downloads the material as a PPT file. The MaterialModel field links the detail and download
 * steps: MaterialDetail stores the clicked item and DownloadMaterial reads it, so a download has
 * to follow opening a detail. Downloads require a logged-in user with vipStatus "1" and are capped
 * at 10 per day per user. The cap is kept in the "materialCount" setting as "date|count|userid".
 * The actual file URL comes from a server request, the user picks a save path, and the counter is
 * updated only after a successful download.
 */
using welmetix.Common;
using welmetix.Models;
using welmetix.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Shapes;
using Path = System.IO.Path;
using File = System.IO.File;

namespace welmetix.Views
{
    /// <summary>
    /// Material.xaml 的交互逻辑
    /// </summary>
    public partial class Material : UserControl
    {
        /// <summary>
        /// Found among the open application windows when this control is created; it is null if no
        /// MainWindow is open at that point.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        /// <summary>
        /// Set by MaterialDetail and read by DownloadMaterial, so it stays null until a material
        /// has been opened.
        /// </summary>
        private MaterialModel MaterialModel;

        public Material()
        {
            InitializeComponent();

            DataContext = new MaterialViewModle();
        }

        #region 点击类型切换视图
        /// <summary>
        /// The clicked item's cateid picks which of the four list panels is visible. Any cateid
        /// other than "7", "1" or "29", including "10", shows materialList10.
        /// </summary>
        private void MaterialTypeChecked(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            var model = element.DataContext as MaterialTypeModel;
            if (model.cateid == "7")
            {
                materialList7.Visibility = Visibility.Visible;
                materialList1.Visibility = Visibility.Collapsed;
                materialList29.Visibility = Visibility.Collapsed;
                materialList10.Visibility = Visibility.Collapsed;
            }
            else if (model.cateid == "1")
            {
                materialList7.Visibility = Visibility.Collapsed;
                materialList1.Visibility = Visibility.Visible;
                materialList29.Visibility = Visibility.Collapsed;
                materialList10.Visibility = Visibility.Collapsed;
            }
            else if (model.cateid == "29")
            {
                materialList7.Visibility = Visibility.Collapsed;
                materialList1.Visibility = Visibility.Collapsed;
                materialList29.Visibility = Visibility.Visible;
                materialList10.Visibility = Visibility.Collapsed;
            }
            else
            {
                materialList7.Visibility = Visibility.Collapsed;
                materialList1.Visibility = Visibility.Collapsed;
                materialList29.Visibility = Visibility.Collapsed;
                materialList10.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region 材料详情
        /// <summary>
        /// Thumbnail URLs come from the cover URL plus a count taken from prefilesize. For example,
        /// coverurl ".../abc/cover.png" with prefilesize "3" gives ".../abc/thumb/0.jpg", "1.jpg"
        /// and "2.jpg". A count of 0 leaves the list empty.
        /// </summary>
        private async void MaterialDetail(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;
            var model = element.DataContext as MaterialModel;

            MaterialModel = model;

            ObservableCollection<string> materialList = new ObservableCollection<string>();
            string coverUrl = model.coverurl;
            string img_url = coverUrl.Replace("/cover.png", "/thumb/");
            int img_count = Convert.ToInt32(model.prefilesize);
            for (int i = 0; i < img_count; i++)
            {
                materialList.Add(img_url + i.ToString() + ".jpg");
            }
            this.materialDetailList.ItemsSource = materialList;
            title.Text = model.filetitle;

            // Swaps the list panel for the detail panel; Back swaps them again.
            this.materialList.Visibility = Visibility.Collapsed;
            this.materialDetail.Visibility = Visibility.Visible;
        }

        private void Back(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.materialList.Visibility = Visibility.Visible;
            this.materialDetail.Visibility = Visibility.Collapsed;
        }

        private async void DownloadMaterial(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // An empty userid means nobody is logged in.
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

            // The "d" format is the culture's short date string, and it serves as the day key
            // stored in the counter.
            string dateTime_now = DateTime.Now.ToString("d");
            //下载累加次数
            var materialCount = UserInfo.GetSettingString("materialCount");
            if (materialCount != null && materialCount != "")
            {
                var materialCount_array = materialCount.Split('|');
                // The download is blocked only when all three fields match: the record is dated
                // today, its count is at least 10, and it belongs to the current user. For
                // example, "today|10|42" blocks user 42 but not user 7.
                if (materialCount_array[0] == dateTime_now && Convert.ToInt32(materialCount_array[1]) >= 10 && materialCount_array[2] == UserInfo.GetSettingString("userid"))
                {
                    MessageBox.Show("每天限用10次，今日次数已用完！");
                    return;
                }
            }
            var dowloadUrl = MaterialModel.coverurl.Replace("/cover.png", "/" + MaterialModel.filename + "." + MaterialModel.extension);
            JObject data = new JObject();
            data.Add("filetype", "ppt");
            data.Add("fileid", MaterialModel.resourceid);
            // Asks the server for the file by resourceid. The first file entry's coverurl has
            // "/cover.png" replaced by its filename and extension, so ".../x/cover.png" with "f"
            // and "pptx" gives ".../x/f.pptx".
            var Model = await Api.RequestApi.getOfficeSampleUrl(data);

            var coverUrl = Model["file"][0]["coverurl"].ToString();
            var filename = Model["file"][0]["filename"].ToString();
            var extension = Model["file"][0]["extension"].ToString();
            dowloadUrl = coverUrl.Replace("/cover.png", "/" + filename + "." + extension);

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "PPT下载";
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.AddExtension = true;
            saveFileDialog.DefaultExt = "pptx";
            saveFileDialog.Filter = "PPT文件|*.pptx";
            saveFileDialog.FileName = MaterialModel.filetitle + ".pptx";
            // ShowDialog returns a nullable bool, and cancelling returns false, which exits before
            // the loading indicator is shown.
            var showDialog = saveFileDialog.ShowDialog();
            if ((bool)!showDialog)
            {
                return;
            }
            _mainWindow.ShowLoading();
            var path = saveFileDialog.FileName;
            // DownloadFile reports its result as a string, and only "1" counts as success.
            var download = await Download.DownloadFile(dowloadUrl, path);
            if(download == "1")
            {
                // The counter restarts at 1 when there is no record, the record is from another
                // day, or it belongs to another user. Otherwise the stored count goes up by one,
                // so "today|3|42" becomes "today|4|42".
                if (materialCount == null || materialCount == "")
                {
                    UserInfo.UpdateSettingString("materialCount", DateTime.Now.ToString("d") + "|1|" + UserInfo.GetSettingString("userid").ToString());
                }
                else
                {
                    string[] materialCount_array = materialCount.Split('|');
                    if (materialCount_array[0] != dateTime_now)
                    {
                        UserInfo.UpdateSettingString("materialCount", DateTime.Now.ToString("d") + "|1|" + UserInfo.GetSettingString("userid").ToString());
                    }
                    else if (materialCount_array[0] == dateTime_now)
                    {
                        if (UserInfo.GetSettingString("userid").ToString() != materialCount_array[2])
                        {
                            UserInfo.UpdateSettingString("materialCount", DateTime.Now.ToString("d") + "|1|" + UserInfo.GetSettingString("userid").ToString());
                        }
                        else
                        {
                            var newAddMaterialCount = (Convert.ToInt32(UserInfo.GetSettingString("materialCount").Split('|')[1]) + 1).ToString();
                            UserInfo.UpdateSettingString("materialCount", DateTime.Now.ToString("d") + "|" + newAddMaterialCount + "|" + UserInfo.GetSettingString("userid").ToString());
                        }
                    }
                }
                
                // MessageBox.Show blocks until the message is dismissed, so the loading indicator
                // stays up until then.
                MessageBox.Show("下载完成!");
                _mainWindow.CloseLoading();
            }
            else
            {
                MessageBox.Show("下载失败，请重试!");
                _mainWindow.CloseLoading();
            }
        }
        #endregion



    }
}
