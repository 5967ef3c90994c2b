using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Velrevio.BoardModule.Printing.Views
{
    /// <summary>
    /// Interaction logic for HeaderTemplate.xaml
    /// </summary>
    public partial class HeaderTemplate : UserControl
    {
        /// <summary>
        /// The XAML declares no content, so this control renders an empty header.
        /// </summary>
        public HeaderTemplate()
        {
            InitializeComponent();           
        }

    }
}
