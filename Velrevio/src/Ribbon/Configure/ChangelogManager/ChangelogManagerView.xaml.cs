/*
 * Code-behind for the changelog manager view; the constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Velrevio.Ribbon.Configure.ChangelogManager
{
    /// <summary>
    /// Interaction logic for ChangelogManagerView.xaml
    /// </summary>
    public partial class ChangelogManagerView : UserControl
    {
        public ChangelogManagerView()
        {
            InitializeComponent();
        }
    }
}
