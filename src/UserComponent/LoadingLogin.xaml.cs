using System.Windows.Controls;

namespace welmetix.UserComponent
{
    /// <summary>
    /// LoadingLogin.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingLogin : UserControl
    {
        public LoadingLogin()
        {
            InitializeComponent();
        }
    }
}
