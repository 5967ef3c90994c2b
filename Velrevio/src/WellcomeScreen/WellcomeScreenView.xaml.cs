using System.Windows.Controls;

namespace Velrevio.WellcomeScreen
{
    /// <summary>
    /// The welcome screen, in the main region.
    /// </summary>
    public partial class WellcomeScreenView : UserControl
    {
        public WellcomeScreenView()
        {
            InitializeComponent();
        }
    }
}
