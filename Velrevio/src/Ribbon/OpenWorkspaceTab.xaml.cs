namespace Velrevio.Ribbon
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for OpenWorkspaceTab.xaml
    /// </summary>
    public partial class OpenWorkspaceTab : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the OpenWorkspaceTab class.
        /// </summary>
        public OpenWorkspaceTab()
        {
            // Loads the markup, which holds only an empty Grid.
            this.InitializeComponent();
        }
    }
}
