/*
 * Code-behind whose constructor only runs InitializeComponent, which loads the control's
 * markup-defined content.
 */
namespace Velrevio.Ribbon
{
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// Interaction logic for NewWorkspaceTab.xaml
    /// </summary>
    public partial class NewWorkspaceTab : UserControl
    {
        public NewWorkspaceTab()
        {
            InitializeComponent();
        }
    }
}
