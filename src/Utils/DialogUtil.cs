/*
 * Static shortcuts that forward dialog and loading-indicator requests to the MainWindow.Instance
 * singleton. They need that instance to exist and, as direct window calls, must run on its UI
 * thread, which is why AliyunOssUtil wraps them in Dispatcher.Invoke.
 */
using System.Windows;

namespace welmetix.Utils
{
    public class DialogUtil
    {
        public static void ShowLoginDialog()
        {
            MainWindow mainWindow = MainWindow.Instance;
            // Passes null sender and event args, so ShowLoginPopup runs as if called from an event
            // handler.
            mainWindow.ShowLoginPopup(null, null);

        }

        public static void CloseLoginDialog()
        {
            MainWindow mainWindow = MainWindow.Instance;
            mainWindow.CloseLogin();
        }

        public static void ShowVipDialog()
        {
            MainWindow mainWindow = MainWindow.Instance;
            mainWindow.ShowVipPopup(null, null);
        }

        public static void CloseVipDialog()
        {
            MainWindow mainWindow = MainWindow.Instance;
            mainWindow.CloseVip();
        }


        public static void ShowLoadingUploadDialog()
        {
            MainWindow mainWindow = MainWindow.Instance;
            mainWindow.ShowLoadingUpload();
        }

        public static void CloseLoadingUploadDialog()
        {
            MainWindow mainWindow = MainWindow.Instance;
            mainWindow.CloseLoadingUpload();
            // Closing the upload dialog also closes the general loading indicator, so a loading
            // indicator shown through ShowLoadingDialog is hidden too.
            mainWindow.CloseLoading();
        }

        /// <summary>
        ///  显示loading
        /// </summary>
        public static void ShowLoadingDialog()
        {
            MainWindow mainWindow = MainWindow.Instance;
            mainWindow.ShowLoading();
        }

        /// <summary>
        ///  关闭loading
        /// </summary>
        public static void CloseLoadingDialog()
        {
            MainWindow mainWindow = MainWindow.Instance;
         
            mainWindow.CloseLoading();   
        }
    }
}
