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
            // A PasswordBox cannot be bound: the view model's password is shown when it is set and
            // each change is written back.
            DataContextChanged += (s, e) => { if (e.NewValue is LoginViewModel vm) PasswordInput.Password = vm.Password ?? string.Empty; };
        }

        void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is LoginViewModel vm) vm.Password = PasswordInput.Password;
        }

        void RepeatPasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is LoginViewModel vm) vm.RepeatPassword = RepeatPasswordInput.Password;
        }
    }
}
