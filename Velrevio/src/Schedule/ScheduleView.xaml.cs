/*
 * A WPF user control that loads its markup and hands its inner Canvas to outside code.
 */
namespace Velrevio.Schedule
{
    using Velrevio.Nui;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ScheduleView.xaml
    /// </summary>
    public partial class ScheduleView : UserControl
    {

        /// <summary>
        /// Returns the same Canvas object each call, so changes made by callers show up in this
        /// control.
        /// </summary>
        public Canvas Canvas
        {
            get
            {
                return canvas;
            }
        }

        public ScheduleView()
        {
            InitializeComponent();
        }
    }
}
