/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent; it adds no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using Velrevio.Common.Utils;
using Velrevio.Nui.Behaviors;

namespace Velrevio.Ribbon.Configure
{
    /// <summary>
    /// Interaction logic for ConfigureWorkspaceTab.xaml
    /// </summary>
    public partial class ConfigureWorkspaceTab : UserControl
    {
        public ConfigureWorkspaceTab()
        {
            this.InitializeComponent();
        }
    }
}
