/*
 * Scales the content by putting its own ContentPresenter, zoomHost, between the template's scroll
 * presenter and the content. OnApplyTemplate makes zoomHost the content of
 * PART_ScrollContentPresenter. OnContentChanged forwards each new content into zoomHost. Each
 * change of Zoom replaces zoomHost's layout transform. Zoom is coerced into the MinZoom to MaxZoom
 * range, and changing either limit coerces it again. FitToScreenLevel, FitToScreen and
 * ZoomToNormalSize have no callbacks, and nothing in this class reads them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Velrevio.Nui
{
    /// <summary>
    /// A ScrollViewer that scales its content by Zoom, kept between MinZoom and MaxZoom. The scale is
    /// a layout transform on a presenter between the viewer and its content, so the content's
    /// DesiredSize is unzoomed while offsets, extent and viewport are in zoomed pixels. FitToScreen and
    /// ZoomToNormalSize are flags the zoom actions flip each time they run, so bindings see each run.
    /// </summary>
    public class ZoomScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Created once per viewer and reused when the template is applied again.
        /// </summary>
        private readonly ContentPresenter zoomHost = new ContentPresenter();

        /// <summary>
        /// The default of 1 means no scaling. Zoom binds two-way by default, so changes made on the
        /// viewer reach a bound source.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(ZoomScrollViewer),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZoomChanged, CoerceZoom));
        /// <summary>
        /// The two limits are not checked against each other. If MinZoom is above MaxZoom,
        /// CoerceZoom returns MinZoom. For example, min 5, max 4 and zoom 3 give Max(5, Min(4, 3))
        /// = 5.
        /// </summary>
        public static readonly DependencyProperty MinZoomProperty = DependencyProperty.Register("MinZoom", typeof(double), typeof(ZoomScrollViewer),
            new FrameworkPropertyMetadata(0.1, OnZoomLimitChanged));
        public static readonly DependencyProperty MaxZoomProperty = DependencyProperty.Register("MaxZoom", typeof(double), typeof(ZoomScrollViewer),
            new FrameworkPropertyMetadata(4.0, OnZoomLimitChanged));
        public static readonly DependencyProperty FitToScreenLevelProperty = DependencyProperty.Register("FitToScreenLevel", typeof(double), typeof(ZoomScrollViewer),
            new FrameworkPropertyMetadata(1.0));
        public static readonly DependencyProperty FitToScreenProperty = DependencyProperty.Register("FitToScreen", typeof(bool), typeof(ZoomScrollViewer),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ZoomToNormalSizeProperty = DependencyProperty.Register("ZoomToNormalSize", typeof(bool), typeof(ZoomScrollViewer),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public double MinZoom
        {
            get { return (double)GetValue(MinZoomProperty); }
            set { SetValue(MinZoomProperty, value); }
        }

        public double MaxZoom
        {
            get { return (double)GetValue(MaxZoomProperty); }
            set { SetValue(MaxZoomProperty, value); }
        }

        public double FitToScreenLevel
        {
            get { return (double)GetValue(FitToScreenLevelProperty); }
            set { SetValue(FitToScreenLevelProperty, value); }
        }

        public bool FitToScreen
        {
            get { return (bool)GetValue(FitToScreenProperty); }
            set { SetValue(FitToScreenProperty, value); }
        }

        public bool ZoomToNormalSize
        {
            get { return (bool)GetValue(ZoomToNormalSizeProperty); }
            set { SetValue(ZoomToNormalSizeProperty, value); }
        }

        private static object CoerceZoom(DependencyObject d, object value)
        {
            var viewer = (ZoomScrollViewer)d;
            double zoom = (double)value;
            // NaN, infinite, zero or negative requests become 1. Finite positive requests are
            // clamped: with the default limits, 0.05 gives 0.1 and 6 gives 4.
            if (!MathUtilities.IsFiniteAndReal(zoom) || zoom <= 0) return 1.0;
            return Math.Max(viewer.MinZoom, Math.Min(viewer.MaxZoom, zoom));
        }

        private static void OnZoomLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Coercion starts again from the requested base value. So raising MinZoom above the
            // current Zoom lifts it, and lowering MinZoom later brings back the requested value.
            d.CoerceValue(ZoomProperty);
        }

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomScrollViewer)d).ApplyZoom();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Setting the presenter's Content here means the viewer's content reaches the screen
            // only through zoomHost. Without this template part, zoomHost is never shown and Zoom
            // has no visible effect.
            if (GetTemplateChild("PART_ScrollContentPresenter") is ScrollContentPresenter presenter)
                presenter.Content = zoomHost;
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // Forwarded on every change, including to null, because zoomHost, not the template
            // presenter, displays the content.
            zoomHost.Content = newContent;
        }

        private void ApplyZoom()
        {
            // A zoom of exactly 1 uses the shared identity transform. Any other value scales the
            // layout size. For example, 2 doubles the content's size, and with it the scroll
            // extent.
            zoomHost.LayoutTransform = Zoom == 1.0 ? Transform.Identity : new ScaleTransform(Zoom, Zoom);
        }
    }
}
