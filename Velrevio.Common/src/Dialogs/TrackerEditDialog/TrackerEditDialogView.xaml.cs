/*
 * Code-behind for the tracker edit dialog that only loads its markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Velrevio.Dialogs.TrackerEditDialog
{
    public partial class TrackerEditDialogView : UserControl
    {
        public TrackerEditDialogView()
        {
            InitializeComponent();
        }
    }
}
