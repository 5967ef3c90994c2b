/*
 * Routed event data for ScatterViewItem's manipulation-started event, carrying the point where the
 * manipulation began.
 */
using System.Windows;

namespace Velrevio.Nui
{

    public class ScatterManipulationStartedEventArgs : RoutedEventArgs
    {
        private readonly Point manipulationOrigin;

        /// <summary>
        /// Internal, and bound to ScatterManipulationStartedEvent.
        /// </summary>
        internal ScatterManipulationStartedEventArgs(object source, Point manipulationOrigin) : base(ScatterViewItem.ScatterManipulationStartedEvent, source)
        {
            this.manipulationOrigin = manipulationOrigin;
        }

        public Point ManipulationOrigin => manipulationOrigin;
    }
}
