/*
 * Read-only routed event data for ScatterViewItem's manipulation-delta event. It holds the origin,
 * the horizontal, vertical and rotational change and the scale factor, all set once in the
 * constructor.
 */
using System.Windows;

namespace Velrevio.Nui
{

    public class ScatterManipulationDeltaEventArgs : RoutedEventArgs
    {
        private readonly Point manipulationOrigin;
        private readonly double horizontalChange;
        private readonly double verticalChange;
        private readonly double rotationalChange;
        private readonly double scaleFactor;

        /// <summary>
        /// Internal, and always bound to ScatterManipulationDeltaEvent, so only this assembly
        /// raises it.
        /// </summary>
        internal ScatterManipulationDeltaEventArgs(object source, Point manipulationOrigin, double horizontalChange, double verticalChange, double rotationalChange, double scaleFactor)
            : base(ScatterViewItem.ScatterManipulationDeltaEvent, source)
        {
            this.manipulationOrigin = manipulationOrigin;
            this.horizontalChange = horizontalChange;
            this.verticalChange = verticalChange;
            this.rotationalChange = rotationalChange;
            this.scaleFactor = scaleFactor;
        }

        public Point ManipulationOrigin => manipulationOrigin;

        public double HorizontalChange => horizontalChange;

        public double VerticalChange => verticalChange;

        public double RotationalChange => rotationalChange;

        public double ScaleFactor => scaleFactor;
    }
}
