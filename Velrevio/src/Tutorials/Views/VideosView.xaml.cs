using System.Windows.Controls;

namespace Velrevio.Tutorials.Views
{
    /// <summary>
    /// The tutorial videos, in the TutorialsVideoRegion.
    /// </summary>
    public partial class VideosView : UserControl
    {
        public VideosView()
        {
            InitializeComponent();
        }
    }
}
