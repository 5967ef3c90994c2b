/*
 * Code-behind for the photo picker control; it adds no logic beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace Velrevio.Dialogs.FotoPickerDialog
{
    /// <summary>
    /// Interaction logic for PhotoPickerView.xaml
    /// </summary>
    public partial class PhotoPickerView : UserControl
    {
        public PhotoPickerView()
        {
            // Named XAML elements stay null until this call has run.
            InitializeComponent();
        }
    }
}
