using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velrevio.Ribbon.Configure
{
    public partial class ConfigureResources : ResourceDictionary
    {
        /// <summary>
        /// Assumes the DataContext is a LaneViewModel. Any other DataContext gives null and the
        /// next line throws.
        /// </summary>
        private void Grid_MouseDown(object sender, RoutedEventArgs e)
        {
            LaneViewModel lane = ((FrameworkElement)sender).DataContext as LaneViewModel;           
            lane.IsOpen = true;   
            // Stops the click from reaching parent elements after the lane's popup is opened.
            e.Handled = true;
        }
                
        private void colorPopup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //This stops the popup from disappearing if you click inside it.
            e.Handled = true;
        }

        /// <summary>
        /// Marking the move handled keeps it from bubbling on from the popup to the lane below.
        /// </summary>
        private void colorPopup_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }
    }
}
