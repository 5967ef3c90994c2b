using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace Velrevio.Dialogs.BoardLogsDialog
{
    /// <summary>
    /// Interaction logic for BoardLogsDialogView.xaml
    /// </summary>
    public partial class BoardLogsDialogView : UserControl
    {
        public BoardLogsDialogView()
        {
            // Fields root and commentBox stay null until this call loads the markup.
            this.InitializeComponent();
        }
    }
}
