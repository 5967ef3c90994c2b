using System.Windows.Controls;

namespace Velrevio.Views.Board.Ribbon.SubViews
{
    /// <summary>
    /// A view of the workspace's categories (CategoriesController).
    /// </summary>
    public partial class CategoriesView : UserControl
    {
        public CategoriesView()
        {
            InitializeComponent();
        }
    }
}
