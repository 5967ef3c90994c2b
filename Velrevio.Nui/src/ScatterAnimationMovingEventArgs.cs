/*
 * Routed event data for ScatterViewItem's animation-moving event, carrying a settable Center
 * point.
 */
using System.Windows;

namespace Velrevio.Nui
{

    public class ScatterAnimationMovingEventArgs : RoutedEventArgs
    {
        internal ScatterAnimationMovingEventArgs(object source) : base(ScatterViewItem.ScatterAnimationMovingEvent, source) { }
        public Point Center { get; set; }
    }
}
