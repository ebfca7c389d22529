/*
 * Popup whose only handler asks the MainWindow to close it.
 */
using welmetix.Api;
using welmetix.Utils;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace welmetix.UserComponent
{
    public partial class RightsPopup : UserControl
    {
        /// <summary>
        /// Found once at construction as the first open MainWindow; CloseRightsPopup uses it.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public RightsPopup()
        {
            InitializeComponent();
        }

        //关闭版权和隐私声明
        private void CloseRightsPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseRightsPopup();
        }
    }
}
