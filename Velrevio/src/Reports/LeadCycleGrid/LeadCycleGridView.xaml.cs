/*
 * Code-behind for a WPF user control whose visual content is defined entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Microsoft.Practices.Unity;

namespace Velrevio.Reports.LeadCycleGrid
{
    /// <summary>
    /// Interaction logic for LeadCycleGridView.xaml
    /// </summary>
    public partial class LeadCycleGridView : UserControl
    {
        public LeadCycleGridView()
        {
            // Must run before any named element from the markup is accessed.
            InitializeComponent();
        }
    }
}
