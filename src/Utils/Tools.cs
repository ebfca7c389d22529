/*
 * Independent static helpers for parsing, time and text formatting, file-name cleanup and an image
 * upload flow, plus a declaration for calling ShellExecute in shell32. The helpers share no state.
 * Only the upload path shows UI: it builds an object key from the current date and APP.UserId,
 * then hands the chosen file to AliyunOssUtil.
 */
using welmetix.Common;
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace welmetix.Utils
{
    public class Tools
    {
        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd);
        /// <summary>
        /// Values passed as ShellExecute's nShowCmd. Several names share a value: SW_NORMAL and
        /// SW_SHOWNORMAL are both 1, and SW_MAX equals SW_FORCEMINIMIZE at 11.
        /// </summary>
        public enum ShowCommands : int
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            SW_NORMAL = 1,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMAXIMIZED = 3,
            SW_MAXIMIZE = 3,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOW = 5,
            SW_MINIMIZE = 6,
            SW_SHOWMINNOACTIVE = 7,
            SW_SHOWNA = 8,
            SW_RESTORE = 9,
            SW_SHOWDEFAULT = 10,
            SW_FORCEMINIMIZE = 11,
            SW_MAX = 11
        }

        /// <summary>
        /// 从URL中获取参数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetQueryString(string name, string url)
        {
            // Returns the value of the first key=value pair whose key equals name, or an empty
            // string; for "id=7&x=1" and "id" it returns "7".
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
        /// 获取小数点左侧整数
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>

        public static int GetInt(string price)
        {
            // Truncates by text rather than rounding, so "12.9" gives 12 and "-3.5" gives -3.
            // int.Parse throws on an empty, non-numeric or out-of-range part, so ".5" fails
            // because the text before the dot is empty.
            if (price.Contains("."))
            {
                string[] str = price.Split('.');
                return int.Parse(str[0]);
            }
            else
            {
                return int.Parse(price);
            }
        }


        /// <summary>
        /// 根据秒数转为时分秒
        /// </summary>
        /// <param name="duration"></param>
        /// <returns></returns>
        public static string GetTime(int duration)
        {
            // TimeSpan normalises the seconds, so 3725 becomes 1 h 2 min 5 s and is shown as
            // "01:02:05". Hours beyond 23 roll into Days, which the format ignores, so 90000 (25
            // h) shows as "01:00:00".
            TimeSpan t = new TimeSpan(0, 0, Convert.ToInt32(duration));
            string temp = "";
            if (t.Hours > 0)
            {
                temp = string.Format("{0:00}", t.Hours) + ":" + string.Format("{0:00}", t.Minutes) + ":" + string.Format("{0:00}", t.Seconds);
            }
            if (t.Hours == 0 && t.Minutes > 0)
            {
                temp = "00:" + string.Format("{0:00}", t.Minutes) + ":" + string.Format("{0:00}", t.Seconds);
            }
            if (t.Hours == 0 && t.Minutes == 0)
            {
                temp = "00:00:" + string.Format("{0:00}", t.Seconds);
            }
            return temp;
        }
        /// <summary>
        /// 上传图片
        /// </summary>
        /// <returns></returns>
        public static string UploadImage()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = APP.AppName + "-选择图片";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "图片|*.png;*.jpg;*.jpeg";
            System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();
            bool ok = result == System.Windows.Forms.DialogResult.OK;
            if (ok)
            {
                MessageBox.Show("图片上传中", "");
                var filepath = openFileDialog.FileName;
                var filename = filepath.Substring(filepath.LastIndexOf("\\") + 1);
                var name = filename.Split('.')[0];
                DateTime dt = DateTime.Now;
                // The object key is built from dated folders, the user id and the current
                // DateTimeOffset text, and it always ends in .png whatever extension was picked.
                var httppath = AliyunOssUtil.upload("web2/winImage/" + dt.Year + "/" + dt.Month + "/" + dt.Day + "/" + APP.UserId + System.DateTimeOffset.Now.ToString() + ".png", filepath);
                MessageBox.Show("图片上传成功", "");
                return httppath.ToString();
            }
            // Cancelling the dialog returns an empty string, which lets callers tell that no image
            // was chosen.
            return "";
        }

        /// <summary>
        /// 获取当天剩余时间的时间戳
        /// </summary>
        /// <returns></returns>
        public static int GetTimeStamp(bool isMillisecond = false)
        {
            //定义
            DateTime start;
            DateTime end;
            //定义当前时间
            start = DateTime.Now;

            // Counts down to 23:59:59 rather than midnight, so at 23:00:00 the result is 3599. Any
            // fraction of a second is dropped by the int cast.
            end = new DateTime(start.Year, start.Month, start.Day, 23, 59, 59);
            //时间差
            TimeSpan t = end.Subtract(start);

            return (int)t.TotalSeconds;
        }

        /// <summary>
        /// 删除不允许用于文件名的特殊符号
        /// </summary>
        /// <param name="pathName"></param>
        /// <returns></returns>
        public static string MakeValidFileName(string pathName)
        {
            // Line breaks and tabs are removed first, then every character in
            // Path.GetInvalidFileNameChars is dropped, so "a/b:c" becomes "abc". The result is
            // empty if every character was invalid.
            string validPath = pathName.Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("\t", "");
            StringBuilder sb = new StringBuilder();
            char[] invalidPathChars = Path.GetInvalidFileNameChars();
            foreach (char i in validPath)
            {
                if (invalidPathChars.Contains(i))
                {
                    continue;
                }
                sb.Append(i);
            }
            return sb.ToString();
        }
    }
}
