/*
 * Turns a message string posted by the embedded web editor into an action on the open MainWindow:
 * going back to a page, offering membership, closing the loading view or starting a download.
 * Every action runs on the UI thread through the application dispatcher.
 */
using welmetix.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace welmetix.Common
{
    class WebView2Action
    {

        /// <summary>
        /// workType picks the page to go back to on message "0"; pptName is used only when the
        /// message is handed to DownLoad.
        /// </summary>
        public static void action(string message,string pptName,int workType)
        {
            // A MainWindow must be open; if none is found, _mainWindow is null and every branch
            // below dereferences it.
            MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
            
            // Invoke is synchronous, so the calling thread waits until the chosen action finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Console.WriteLine("-----------" + message);
                if (message == "0")
                {
                    // For example, workType 3 returns to the outline page; numbers outside 0 to 6
                    // do nothing.
                    if (workType == 0)
                    {
                        _mainWindow.BackToWorkSpace();
                    }
                    else if (workType == 1)
                    {
                        _mainWindow.BackToCreateDocument();
                    }
                    else if (workType == 2)
                    {
                        _mainWindow.BackToText();
                    }
                    else if (workType == 3)
                    {
                        _mainWindow.BackToOutline();
                    }
                    else if (workType == 4)
                    {
                        _mainWindow.BackToTemplate();
                    }
                    else if (workType == 5)
                    {
                        _mainWindow.BackToWorks();
                    }
                    else if (workType == 6)
                    {
                        _mainWindow.BackToYearEnd();
                    }
                }
                else if (message == "1")//开通会员
                {
                    _mainWindow.ShowVipPopup(null, null);
                }
                else if (message == "3")
                {
                    _mainWindow.CloseWebView2Loading();
                }
                else if (message == "4") //今日次数已用完
                {
                    // The message box is modal, so the popup, the loading close and the navigation
                    // all wait until the user dismisses it.
                    MessageBox.Show("今日次数已用完!");
                    _mainWindow.ShowVipPopup(null, null);
                    _mainWindow.CloseLoading();
                    // Menu codes are offset from workType: Menu "2" matches workType 1, "4"
                    // matches 3, and "7" and "8" match 5 and 6.
                    if (APP.Menu == "1")
                    {
                        _mainWindow.BackToWorkSpace();
                    }
                    else if (APP.Menu == "2")
                    {
                        _mainWindow.BackToCreateDocument();
                    }
                    else if (APP.Menu == "3")
                    {
                        _mainWindow.BackToText();
                    }
                    else if (APP.Menu == "4")
                    {
                        _mainWindow.BackToOutline();
                    }
                    else if (APP.Menu == "5")
                    {
                        _mainWindow.BackToTemplate();
                    }
                    else if (APP.Menu == "7")
                    {
                        _mainWindow.BackToWorks();
                    }
                    else if (APP.Menu == "8")
                    {
                        _mainWindow.BackToYearEnd();
                    }

                }
                else
                {
                    // Any message other than "0", "1", "3" and "4", including "2", is treated as
                    // download input and passed with pptName to DownLoad.
                    _mainWindow.DownLoad(message, pptName);
                    Console.WriteLine(message + "--------------------------------------------");
                }
            });
        }

        public static void isVip()
        {

        }
    }
}
