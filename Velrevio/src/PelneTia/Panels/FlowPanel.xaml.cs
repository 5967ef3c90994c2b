/*
 * Code-behind for a MultiViewPanel whose constructor only builds the controls declared in its
 * XAML.
 */
using System.Windows.Controls;
using Velrevio.Nui;
using Velrevio.BoardModule.ViewModels;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for FlowPanel.xaml
    /// </summary>
    public partial class FlowPanel : MultiViewPanel
    {
        public FlowPanel()
        {
            this.InitializeComponent();
        }

    }

}
