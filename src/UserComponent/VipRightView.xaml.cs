/*
 * A small VIP-benefits panel whose close handler looks up the open MainWindow at the time of the
 * click and asks it to hide this panel via CloseVipRight.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace welmetix.UserComponent
{
    /// <summary>
    /// VipRightView.xaml 的交互逻辑
    /// </summary>
    public partial class VipRightView : UserControl
    {
        public VipRightView()
        {
            InitializeComponent();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
            _mainWindow.CloseVipRight();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }
    }
}
