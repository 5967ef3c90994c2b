/*
 * Content control that reports zero desired width, so its content cannot widen the surrounding
 * layout; it still takes whatever width arrange gives it.
 */
namespace Velrevio.Nui {
    using System.Windows;
    using System.Windows.Controls;

    public class NonGrowingContentControl : ContentControl
    {
        public NonGrowingContentControl()
        {
            this.Focusable = false;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var result = base.MeasureOverride(constraint);
            return new Size(0, result.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Re-measures against the final bounds so the content is measured with the width
            // actually assigned.
            this.Measure(arrangeBounds);
            return base.ArrangeOverride(arrangeBounds);
        }
    }
}
