using System.Windows;
using System.Windows.Controls;

namespace Velrevio.WellcomeScreen
{
    /// <summary>
    /// Interaction logic for FirstTimeWellcomeScreenStep2View.xaml
    /// </summary>
    public partial class FirstTimeWellcomeScreenStep2View : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the second wizard page from its XAML.
        /// </summary>
        public FirstTimeWellcomeScreenStep2View()
        {
            InitializeComponent();
        }

        // A PasswordBox cannot be bound: its text goes to the wizard's LoginPassword as it is typed.
        void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is FirstTimeWellcomeScreenViewModel vm) vm.LoginPassword = PasswordInput.Password;
        }
    }
}
