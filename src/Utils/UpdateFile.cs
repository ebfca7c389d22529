/*
 * Lets the user pick one file of the given extension and uploads it through AliyunOssUtil under a
 * dated music or video folder, keyed by user id and timestamp. It returns the original base name
 * and the resulting URL in a dictionary.
 */
using welmetix.Common;
using System;
using System.Collections.Generic;

namespace welmetix.Utils
{
    public class UpdateFile
    {
        /// <summary>
        /// 上传单个文件
        /// </summary>
        /// <param name="Type"></param>
        /// <returns></returns>
        public static Dictionary<string, string> UpdateSingleType(string Type)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            var title = "-选择音乐";
            var mediaType = "music";
            // Only the exact string "mp4" selects the video wording and folder; every other type
            // is treated as music.
            if (Type.Equals("mp4"))
            {
                title = "-选择视频";
                mediaType = "video";
            }
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = APP.AppName + title;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = Type + @"文件|*." + Type;
            if (!openFileDialog.ShowDialog().Value)
            {
                // Cancellation is signalled by FileName holding "FileNameIsNo" with no FileUrl
                // key, so callers must check for it before reading FileUrl.
                result.Add("FileName", "FileNameIsNo");
                return result;
            }
            var filepath = openFileDialog.FileName;
            var filename = filepath.Substring(filepath.LastIndexOf(@"\") + 1);
            DateTime dt = DateTime.Now;
            // For type "mp3" the key becomes web2/music/year/month/day/ followed by the user id,
            // the Unix milliseconds and ".mp3", with month and day unpadded.
            var httppath = AliyunOssUtil.upload("web2/" + mediaType + "/" + dt.Year + "/" + dt.Month + "/" + dt.Day + "/" + APP.UserId + System.DateTimeOffset.Now.ToUnixTimeMilliseconds() + "." + Type, filepath);
            result.Add("FileName", System.IO.Path.GetFileNameWithoutExtension(filename));
            result.Add("FileUrl",  httppath.ToString());
            return result;
        }
    }
}
