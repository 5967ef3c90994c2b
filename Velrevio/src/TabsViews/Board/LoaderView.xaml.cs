using System.Windows.Controls;

namespace Velrevio.Views.Board
{
    /// <summary>The loader overlay shown in LoaderRegion while a workspace loads.</summary>
    public partial class LoaderView : UserControl
    {
        public LoaderView()
        {
            InitializeComponent();
        }
    }
}
