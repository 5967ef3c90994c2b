using System.Windows.Controls;

namespace Velrevio.Ribbon.UserConfigure
{
    /// <summary>
    /// Interaction logic for UserConfigureView.xaml
    /// </summary>
    public partial class UserConfigureView : UserControl
    {
        public UserConfigureView()
        {
            // Loads the layout defined in UserConfigureView.xaml into this control.
            this.InitializeComponent();
        }
    }
}
