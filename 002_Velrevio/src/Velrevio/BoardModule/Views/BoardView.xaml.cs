using System.Windows.Controls;

namespace Velrevio.BoardModule.Views
{
    /// <summary>
    /// The board: section and lane headers, then each row with its cells and cards.
    /// </summary>
    public partial class BoardView : UserControl
    {
        public BoardView()
        {
            InitializeComponent();
        }
    }
}
