namespace Velrevio.Reports
{
    /// <summary>
    /// Interaction logic for ReportsLoader.xaml
    /// </summary>
    public partial class ReportsLoader
    {
        public ReportsLoader()
        {
            // Builds the eight named dots the storyboard targets; their animation starts on
            // Loaded.
            InitializeComponent();
        }
    }
}
