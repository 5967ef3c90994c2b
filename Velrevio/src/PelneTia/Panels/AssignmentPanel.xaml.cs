/*
 * Code-behind for a MultiViewPanel whose constructor only loads the XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;
using Velrevio.Model;
using Velrevio.Nui;
using Velrevio.BoardModule.ViewModels;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for AssignmentPanel.xaml
    /// </summary>
    public partial class AssignmentPanel : MultiViewPanel
    {

        public AssignmentPanel()
        {
            // Builds the controls declared in the paired XAML, so it must run before any named
            // element is used.
            InitializeComponent();
        }

    }
}
