/*
 * Uploads a local file to a fixed OSS bucket and returns a presigned URI for the stored object,
 * showing the upload loading dialog on the UI thread while it runs.
 */
using Aliyun.OSS.Util;
using Aliyun.OSS;
using System;
using System.Windows;

namespace welmetix.Utils
{
  
    public static class AliyunOssUtil
    {


        private const string endpoint = "oss-cn-qingdao.aliyuncs.com";

        public static string bucketName = "webtts";

        private const string accessKeyId = "YOUR_ACCESS_KEY_ID";
        private const string accessKeySecret = "YOUR_ACCESS_KEY_SECRET";


        /// <summary>
        /// Blocks the calling thread for the whole upload; the dialog calls are marshaled through
        /// Dispatcher.Invoke. On failure, the exception text is shown in a message box, the dialog
        /// is closed, and the exception is rethrown to the caller.
        /// </summary>
        public static Uri upload(string objectName, string localFilename)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DialogUtil.ShowLoadingUploadDialog();
                });
                OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret);
                PutObjectResult putObjectResult =  client.PutObject(bucketName, objectName, localFilename);

                Uri uri = client.GeneratePresignedUri(bucketName, objectName);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    DialogUtil.CloseLoadingUploadDialog();
                });
              
                return uri;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DialogUtil.CloseLoadingUploadDialog();
                });

                throw;
            }
         
        }


    }
}
