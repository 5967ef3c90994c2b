using System.Windows.Controls;

namespace Velrevio.Views
{
    /// <summary>
    /// A view of the workspace's categories (CategoriesController).
    /// </summary>
    public partial class CategorySelectInTaskDetailsView : UserControl
    {
        public CategorySelectInTaskDetailsView()
        {
            InitializeComponent();
        }
    }
}
