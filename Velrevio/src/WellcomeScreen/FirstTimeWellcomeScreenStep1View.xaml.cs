/*
 * UserControl code-behind whose constructor only calls InitializeComponent to build the
 * markup-defined content and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.WellcomeScreen
{
    /// <summary>
    /// Interaction logic for FirstTimeWellcomeScreenStep1View.xaml
    /// </summary>
    public partial class FirstTimeWellcomeScreenStep1View : UserControl
    {
        public FirstTimeWellcomeScreenStep1View()
        {
            InitializeComponent();
        }
    }
}
