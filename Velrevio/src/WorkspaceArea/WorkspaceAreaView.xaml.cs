/*
 * UserControl code-behind; its constructor only runs InitializeComponent, and all content comes
 * from the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.WorkspaceArea
{
    /// <summary>
    /// Interaction logic for WorkspaceAreaView.xaml
    /// </summary>
    public partial class WorkspaceAreaView : UserControl
    {

        public WorkspaceAreaView()
        {
            InitializeComponent();
        }

    }
}
