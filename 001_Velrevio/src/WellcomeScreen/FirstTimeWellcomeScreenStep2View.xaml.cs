using System.Windows;
using System.Windows.Controls;

namespace Velrevio.WellcomeScreen
{
    /// <summary>
    /// Interaction logic for FirstTimeWellcomeScreenStep2View.xaml
    /// </summary>
    public partial class FirstTimeWellcomeScreenStep2View : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the second wizard page from its XAML.
        /// </summary>
        public FirstTimeWellcomeScreenStep2View()
        {
            InitializeComponent();
        }
    }
}
