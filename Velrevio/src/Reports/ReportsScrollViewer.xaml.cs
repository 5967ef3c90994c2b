namespace Velrevio.Reports
{
    /// <summary>
    /// Interaction logic for ReportsScrollViewer.xaml
    /// </summary>
    public partial class ReportsScrollViewer
    {
        public ReportsScrollViewer()
        {
            // The scroll and content fields stay null until this builds the XAML tree.
            InitializeComponent();
        }
    }
}
