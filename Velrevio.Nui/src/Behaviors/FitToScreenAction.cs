/*
 * Zooms a ZoomScrollViewer so its content fits inside the viewer minus a 40-unit margin on each
 * side, taking the smaller of the width and height ratios. It then widens the zoom limits if
 * needed and toggles the viewer's FitToScreen flag.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    /// <summary>
    /// Fit of the content to scren
    /// </summary>
    public class FitToScreenAction : TargetedTriggerAction<DependencyObject>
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
            // Any target that is not a ZoomScrollViewer makes the action do nothing.
            var scroll = Target as ZoomScrollViewer;
            if (scroll == null)
                return;

            var drawingBrushwScene = scroll.Content as FrameworkElement;

            double targetWidthFloat = scroll.ActualWidth - 2 * 40;
            double elementWidth = drawingBrushwScene.DesiredSize.Width;

            double targetHeightFloat = scroll.ActualHeight - 2 * 40;
            double elementHeight = drawingBrushwScene.DesiredSize.Height;

            double fitToScreenWidth = targetWidthFloat / elementWidth;
            double fitToScreenHeight = targetHeightFloat / elementHeight;

            // The smaller ratio keeps both dimensions inside. For a 1000 x 700 viewer and 1840 x
            // 620 content, width gives (1000 - 80) / 1840 = 0.5 and height gives (700 - 80) / 620
            // = 1.0, so fitLevel is 0.5.
            double fitLevel = fitToScreenWidth > fitToScreenHeight ? fitToScreenHeight : fitToScreenWidth;
            scroll.FitToScreenLevel = fitLevel;

            // set min or max zoom level to satisfy the selected value
            if (scroll.MinZoom > fitLevel)
                scroll.MinZoom = scroll.FitToScreenLevel;
            else if (scroll.MaxZoom < fitLevel)
                scroll.MaxZoom = scroll.FitToScreenLevel;

            scroll.Zoom = fitLevel;

            // The flag is flipped rather than set, so its value alternates on each invocation
            // while Zoom is set to the fit level every time.
            scroll.FitToScreen = !scroll.FitToScreen;

        }
        protected override void OnTargetChanged(DependencyObject oldTarget, DependencyObject newTarget)
        {
            base.OnTargetChanged(oldTarget, newTarget);
        }
    }
}
