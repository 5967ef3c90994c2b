using System.Windows.Controls;

namespace Velrevio.Views.Board.Ribbon.SubViews
{
    /// <summary>
    /// A side panel of the board (right menu content region).
    /// </summary>
    public partial class MyTasksView : UserControl
    {
        public MyTasksView()
        {
            InitializeComponent();
        }
    }
}
