/*
 * Custom control whose static constructor keys its default style to its own type for theme lookup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galdetor.TimeTracker.Views
{
    public class TrackerControl : Control
    {
        static TrackerControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TrackerControl), new FrameworkPropertyMetadata(typeof(TrackerControl)));
        }
    }
}
