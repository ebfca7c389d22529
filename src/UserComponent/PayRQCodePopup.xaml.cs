/*
 * Closes the payment QR popup through MainWindow. Finishing also closes the VIP panel and reports
 * the order as done, while cancelling only closes the popup.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace welmetix.UserComponent
{
    /// <summary>
    /// PayRQCodePopup.xaml 的交互逻辑
    /// </summary>
    public partial class PayRQCodePopup : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// First open MainWindow at construction time, or null if none is open then.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public PayRQCodePopup()
        {
            InitializeComponent();
        }

        private void ClickFinish(object sender, RoutedEventArgs e)
        {
            this._mainWindow.ClosePayRQCodePopup();
            this._mainWindow.CloseVip();
            this._mainWindow.vip_OrderFinish();
        }

        private void CancelPay(object sender, RoutedEventArgs e)
        {
            this._mainWindow.ClosePayRQCodePopup();
        }
    }
}
