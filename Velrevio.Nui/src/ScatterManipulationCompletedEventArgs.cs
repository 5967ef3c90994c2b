/*
 * Read-only routed event data for ScatterViewItem's manipulation-completed event. It holds the
 * manipulation origin, the horizontal, vertical and rotational change, the scale factor and
 * whether the manipulation was canceled. All values are fixed at construction.
 */
using System.Windows;

namespace Velrevio.Nui
{

    public class ScatterManipulationCompletedEventArgs : RoutedEventArgs
    {
        private readonly bool canceled;
        private readonly Point manipulationOrigin;
        private readonly double horizontalChange;
        private readonly double verticalChange;
        private readonly double rotationalChange;
        private readonly double scaleFactor;


        /// <summary>
        /// The internal constructor binds the args to ScatterManipulationCompletedEvent, so only
        /// this assembly can create them.
        /// </summary>
        internal ScatterManipulationCompletedEventArgs(object source, Point manipulationOrigin, double horizontalChange, double verticalChange, double rotationalChange, double scaleFactor, bool canceled) : base(ScatterViewItem.ScatterManipulationCompletedEvent, source)
        {
            this.manipulationOrigin = manipulationOrigin;
            this.horizontalChange = horizontalChange;
            this.verticalChange = verticalChange;
            this.rotationalChange = rotationalChange;
            this.scaleFactor = scaleFactor;
            this.canceled = canceled;
        }

        public bool Canceled => canceled;

        public Point ManipulationOrigin => manipulationOrigin;

        public double HorizontalChange => horizontalChange;

        public double VerticalChange => verticalChange;

        public double RotationalChange => rotationalChange;

        public double ScaleFactor => scaleFactor;
    }
}
