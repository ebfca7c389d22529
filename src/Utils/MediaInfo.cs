/*
 * Reads a file's size in whole megabytes and an audio file's length in whole seconds through
 * NAudio. Each method returns 0 when it fails.
 */
using NAudio.Wave;
using System;
using System.IO;

namespace welmetix.Utils
{
    public class MediaInfo
    {
        /// <summary>
        /// 获取媒体文件大小(单位MB)
        /// </summary>
        /// <param name="path">mp3文件路径</param>
        /// <returns></returns>
        public static int GetMediaSize(string path)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(path);

                // 获取媒体文件大小
                long mediaSize = fileInfo.Length;

                double sizeInMegabytes = mediaSize / 1048576.0;



                // Convert.ToInt32 rounds half to even: 1.5 MB gives 2, 2.5 MB also gives 2, and
                // anything under 0.5 MB gives 0, the same as the error result.
                return Convert.ToInt32(sizeInMegabytes);
            }
            catch (Exception ex)
            {
                return 0;
            }

        }

        /// <summary>
        /// 获取音频时长(单位s)
        /// </summary>
        /// <param name="path">mp3文件路径</param>
        /// <returns></returns>
        public static int GetVideoTime(string path)
        {
            try
            {
              

                using (AudioFileReader reader = new AudioFileReader(path))
                {
                    TimeSpan videoTime = reader.TotalTime;
                    // The cast truncates, so 59.9 s returns 59; files NAudio cannot open return 0
                    // from the catch.
                    int totalSeconds = (int)videoTime.TotalSeconds;
                    reader.Dispose();
                    return totalSeconds;

                }

            }
            catch (Exception ex)
            {
                return 0;
            }
        }
    }
}
