using System.Windows;
using Velrevio.Common.Utils;

namespace Velrevio.Common.Login
{
    /// <summary>
    /// Interaction logic for LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog : Window
    {
        /// <summary>
        /// Window that LoginControllerBase shows modally, with the main window as its owner.
        /// </summary>
        public LoginDialog()
        {
            InitializeComponent();
        }
    }
}
