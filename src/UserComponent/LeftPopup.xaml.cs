/*
 * Side-panel control that opens and closes two hover pop-ups from mouse events. Its two menu
 * actions first mark Menu1 as checked. One opens the site address held in APP with the default
 * handler, and the other asks the main window to show its report view. The main window is found
 * once, at construction, among the open application windows.
 */
using welmetix.Common;
using welmetix.Utils;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using Tools = welmetix.Utils.Tools;
using UserControl = System.Windows.Controls.UserControl;

namespace welmetix.UserComponent
{
    /// <summary>
    /// LeftPopup.xaml 的交互逻辑
    /// </summary>
    public partial class LeftPopup : UserControl
    {
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public LeftPopup()
        {
            InitializeComponent();
        }
        private void ShowAppletPopup(object sender, MouseEventArgs e)
        {
            // Setting the pop-up to closed before opening it forces a fresh open even when the
            // pop-up is already shown.
            showAppletPopup.IsOpen = false;
            showAppletPopup.IsOpen = true;
        }
        private void CloseShowAppletPopup(object sender, MouseEventArgs e)
        {
            showAppletPopup.IsOpen = false;
        }
        private void ShowPhonePopup(object sender, MouseEventArgs e)
        {
            showPhonePopup.IsOpen = true;
        }
        private void CloseShowPhonePopup(object sender, MouseEventArgs e)
        {
            showPhonePopup.IsOpen = false;
        }
        private void OpenOfficialSite(object sender, RoutedEventArgs e)
        {
            Menu1.IsChecked = true;
            Process.Start(APP.PptWebUrl_);
            return;
        }

        private void ShowReportPopup(object sender, RoutedEventArgs e)
        {
            Menu1.IsChecked = true;
            // Null sender and arguments are passed because the main-window handler is called
            // directly rather than raised by a routed event.
            _mainWindow.ShowUserInfo4(null, null);
            return;
        }
    }
}
