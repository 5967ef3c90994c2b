/*
 * UserControl code-behind for this step: the constructor just runs InitializeComponent, and the
 * class adds no handlers or state.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.WellcomeScreen
{
    /// <summary>
    /// Interaction logic for FirstTimeWellcomeScreenStep3View.xaml
    /// </summary>
    public partial class FirstTimeWellcomeScreenStep3View : UserControl
    {
        public FirstTimeWellcomeScreenStep3View()
        {
            InitializeComponent();
        }
    }
}
