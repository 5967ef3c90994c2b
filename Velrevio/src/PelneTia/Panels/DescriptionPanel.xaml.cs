/*
 * Code-behind for a MultiViewPanel that only loads its XAML-declared content and adds no logic.
 */
using System.Windows.Controls;
using Velrevio.Nui;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for DescriptionPanel.xaml
    /// </summary>
    public partial class DescriptionPanel : MultiViewPanel
    {
        public DescriptionPanel()
        {
            this.InitializeComponent();
        }
    }
}
