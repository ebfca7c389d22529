/*
 * Pop-up content control whose single button asks the running main window to close the equity
 * pop-up.
 */
using welmetix.Common;
using welmetix.Utils;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace welmetix.UserComponent
{
    /// <summary>
    /// Equity.xaml 的交互逻辑
    /// </summary>
    public partial class Equity : UserControl
    {
        /// <summary>
        /// Resolved once, when the control is constructed, as the first open application window
        /// that is a MainWindow.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public Equity()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseEquityPopup();
        }
    }
}
