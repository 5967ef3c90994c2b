using System.Windows.Controls;

namespace Velrevio.Views.Configure
{
    /// <summary>
    /// A view of the workspace's categories (CategoriesController).
    /// </summary>
    public partial class CategoriesConfigurationView : UserControl
    {
        public CategoriesConfigurationView()
        {
            InitializeComponent();
        }
    }
}
