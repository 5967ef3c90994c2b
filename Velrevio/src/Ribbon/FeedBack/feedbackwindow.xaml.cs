using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Ribbon.FeedBack
{
    /// <summary>
    /// Interaction logic for FeedbackWindow.xaml
    /// </summary>
    public partial class FeedbackWindow : Window
    {
        public FeedbackWindow()
        {
            // Loads the XAML; UserTextBox stays null until this runs.
            InitializeComponent();    
        }
    }
}
