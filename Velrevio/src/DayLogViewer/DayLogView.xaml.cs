using System.Windows;
using System.Windows.Controls;

namespace Velrevio.DayLogViewer
{
    /// <summary>
    /// Interaction logic for DayLogView.xaml
    /// </summary>
    public partial class DayLogView : UserControl
    {
        /// <summary>
        /// Loads the XAML that defines the DateText block; nothing else runs here.
        /// </summary>
        public DayLogView()
        {
            InitializeComponent();
        }
    }
}
