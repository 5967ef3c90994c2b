/*
 * Zooms a ZoomScrollViewer so its content's width fits inside the viewer minus a 40-unit margin on
 * each side, ignoring height. It then widens the zoom limits if needed and toggles the viewer's
 * FitToScreen flag.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    /// <summary>
    /// Fit of the content to screen width
    /// </summary>
    public class FitToWidthAction : TargetedTriggerAction<DependencyObject>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
        protected override void Invoke(Object parameter)
        {
            var scroll = Target as ZoomScrollViewer;
            if (scroll == null)
                return;

            var drawingBrushwScene = scroll.Content as FrameworkElement;

            double targetWidthFloat = scroll.ActualWidth - 2 * 40;
            double elementWidth = drawingBrushwScene.DesiredSize.Width;

            // Example: an ActualWidth of 680 and a content width of 1200 give (680 - 80) / 1200 =
            // 0.5; tall content can then extend past the bottom.
            double fitToScreenWidth = targetWidthFloat / elementWidth;

            double fitLevel = fitToScreenWidth;
            scroll.FitToScreenLevel = fitLevel;

            // set min or max zoom level to satisfy the selected value
            if (scroll.MinZoom > fitLevel)
                scroll.MinZoom = scroll.FitToScreenLevel;
            else if (scroll.MaxZoom < fitLevel)
                scroll.MaxZoom = scroll.FitToScreenLevel;

            scroll.Zoom = fitLevel;

            // Same toggle as the fit-to-screen action, so both actions flip the one shared flag.
            scroll.FitToScreen = !scroll.FitToScreen;

        }
        protected override void OnTargetChanged(DependencyObject oldTarget, DependencyObject newTarget)
        {
            base.OnTargetChanged(oldTarget, newTarget);
        }
    }
}
