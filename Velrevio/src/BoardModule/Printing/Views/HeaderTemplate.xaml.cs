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
        /// The XAML holds the "@BoardName" placeholder that the paginator replaces with the board name.
        /// </summary>
        public HeaderTemplate()
        {
            InitializeComponent();           
        }

    }
}
