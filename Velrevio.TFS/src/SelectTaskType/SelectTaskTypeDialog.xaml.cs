/*
 * Code-behind of the item type picker view; the constructor only loads its markup-defined layout.
 */
using System.Windows.Controls;

namespace Velrevio.TFS.SelectTaskType
{
    public partial class SelectTaskTypeDialog : UserControl
    {
        public SelectTaskTypeDialog()
        {
            InitializeComponent();
        }
    }
}
