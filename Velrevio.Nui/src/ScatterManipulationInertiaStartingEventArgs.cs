/*
 * Routed event data for ScatterViewItem's inertia-starting event; it carries only the source.
 */
using System.Windows;

namespace Velrevio.Nui
{

    public class ScatterManipulationInertiaStartingEventArgs : RoutedEventArgs
    {
        internal ScatterManipulationInertiaStartingEventArgs(object source) : base(ScatterViewItem.ScatterManipulationInertiaStartingEvent, source) { }
    }
}
