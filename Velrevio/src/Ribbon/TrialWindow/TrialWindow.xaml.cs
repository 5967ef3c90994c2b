/*
 * Code-behind for the trial notice view; the constructor just loads its XAML layout.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Ribbon.TrialWindow
{
	public partial class TrialWindow : UserControl
	{
        public TrialWindow()
        {
            this.InitializeComponent();
        }
    }
}
