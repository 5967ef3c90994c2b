using System.Windows.Controls;

namespace Velrevio.Common.Login
{
    /// <summary>
    /// Interaction logic for BackgroundView.xaml
    /// </summary>
    public partial class BackgroundView : UserControl
    {
        /// <summary>
        /// Empty view shown in the dialog layer while the login window is open.
        /// </summary>
        public BackgroundView()
        {
            InitializeComponent();
        }
    }
}
