/*
 * WPF user control whose content is defined entirely in XAML markup.
 */
using System.Windows.Controls;

namespace Velrevio.Reports.CFD.Views
{
    public partial class CFDView : UserControl
    {
        public CFDView()
        {
            // Loads and wires up the XAML-declared content.
            InitializeComponent();
        }
    }
}
