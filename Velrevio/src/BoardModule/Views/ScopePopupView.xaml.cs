using System.Windows.Controls;

namespace Velrevio.BoardModule.Views
{
    /// <summary>
    /// The popup choosing which rows the board shows.
    /// </summary>
    public partial class ScopePopupView : UserControl
    {
        public ScopePopupView()
        {
            InitializeComponent();
        }
    }
}
