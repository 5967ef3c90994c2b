/*
 * A Panel that places ScatterViewItem children freely by attached Center and Orientation values.
 * Changing either value marks the item as needing a render update and invalidates the canvas's
 * arrange pass. The next ArrangeOverride then rebuilds a rotate-plus-translate RenderTransform for
 * the marked items, taking a missing centre or angle from the item's actual values or from random
 * ones. Children are measured at their required size and arranged at the origin, so all
 * positioning happens through RenderTransform. Z-order helpers raise an item above all others or
 * just above the inactive ones.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Velrevio.Nui
{
    public class ScatterCanvas : Panel
    {
        /// <summary>
        /// One Random shared by all canvases, used to place and turn items that have no position or
        /// angle yet.
        /// </summary>
        static Random rand = new Random();

        public static readonly DependencyProperty CenterProperty;
        public static readonly DependencyProperty OrientationProperty;
        public static readonly DependencyProperty KeepItemsInBoundsProperty;


        // Constructors.  

        static ScatterCanvas()
        {
            // Inherits and defaults to true, so a value set on an ancestor flows down to the item
            // containers.
            KeepItemsInBoundsProperty = DependencyProperty.RegisterAttached(
                "KeepItemsInBounds", typeof(bool), typeof(ScatterCanvas),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

            // The default (NaN, NaN) means no centre has been set, and SetItemTransform then falls
            // back per axis. Validation rejects infinities but lets NaN through.
            CenterProperty = DependencyProperty.RegisterAttached(
                "Center", typeof(Point), typeof(ScatterCanvas),
                new FrameworkPropertyMetadata(new Point(Double.NaN, Double.NaN), OnItemPositioningChanged),
                ScatterCanvas.ValidateCenter);

            // A NaN default means no orientation has been set, and GetItemOrientation then falls
            // back.
            OrientationProperty = DependencyProperty.RegisterAttached(
                "Orientation", typeof(double), typeof(ScatterCanvas),
                new FrameworkPropertyMetadata(double.NaN, OnItemPositioningChanged),
                ScatterCanvas.ValidateOrientation);
        }

        // Methods

        #region Public Methods

        public static Point GetCenter(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Point)element.GetValue(ScatterCanvas.CenterProperty);
        }

        public static void SetCenter(UIElement element, Point center)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(ScatterCanvas.CenterProperty, center);
        }

        public static double GetOrientation(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (double)element.GetValue(ScatterCanvas.OrientationProperty);
        }

        public static void SetOrientation(UIElement element, double angle)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(ScatterCanvas.OrientationProperty, angle);
        }
        #endregion Public Methods

        #region Internal Methods
        internal static bool ValidateCenter(object o)
        {
            Point pt = (Point)o;
            return !(Double.IsInfinity(pt.X) || Double.IsInfinity(pt.Y));
        }

        internal static bool ValidateOrientation(object o)
        {
            double angle = (double)o;
            return !Double.IsInfinity(angle);
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Only ScatterViewItem instances react; the attached values on other elements are stored
        /// but ignored.
        /// </summary>
        private static void OnItemPositioningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateItemPositioning(d as ScatterViewItem);
        }

        public static bool GetKeepItemsInBounds(DependencyObject d)
        {
            return (bool)d.GetValue(KeepItemsInBoundsProperty);
        }

        public static void SetKeepItemsInBounds(DependencyObject d, bool value)
        {
            d.SetValue(KeepItemsInBoundsProperty, value);
        }

        /// <summary>
        /// Skips items whose render updates are disabled or whose visual parent is not a
        /// ScatterCanvas. Several changes before one layout pass collapse into a single transform
        /// rebuild.
        /// </summary>
        internal static void UpdateItemPositioning(ScatterViewItem svi)
        {
            if (svi != null && !svi.RenderUpdateDisabled)
            {
                ScatterCanvas scatterCanvas = VisualTreeHelper.GetParent(svi) as ScatterCanvas;
                if (scatterCanvas != null)
                {
                    svi.RenderUpdateNeeded = true;
                    scatterCanvas.InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Ignores the element's own z-index. For example, with the other children at 0, 3 and 5,
        /// the element gets 6. Because the maximum starts at 0, the result is at least 1 even when
        /// every other child is negative.
        /// </summary>
        public void BringToTop(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            var maxZIndex = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (child == null || child == element)
                    continue;

                var zIndex = GetZIndex(child);
                if (zIndex > maxZIndex)
                    maxZIndex = zIndex;
            }

            SetZIndex(element, maxZIndex + 1);
        }

        /// <summary>
        /// Counts only inactive ScatterViewItems, so the element lands just above them and
        /// InsertZIndex shifts anything at or above that slot up. For example, with inactive items
        /// at 1 and 2 and an active one at 3, the element takes 3 and the active item moves to 4.
        /// Nothing changes if the element already holds that slot.
        /// </summary>
        public void BringAboveInactive(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            var maxZIndex = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (child == null || child == element)
                    continue;

                var childScatterViewItem = child as ScatterViewItem;
                if (childScatterViewItem == null || childScatterViewItem.IsActive)
                    continue;

                var zIndex = GetZIndex(child);
                if (zIndex > maxZIndex)
                    maxZIndex = zIndex;
            }

            if (GetZIndex(element) != maxZIndex + 1)
                InsertZIndex(element, maxZIndex + 1);
        }

        private void InsertZIndex(UIElement element, int zIndex)
        {
            var deferFocus = new List<UIElement>();
            foreach (UIElement child in InternalChildren)
            {
                if (child == null || child == element)
                    continue;

                var childZIndex = GetZIndex(child);
                if (childZIndex >= zIndex)
                    SetZIndex(child, childZIndex + 1);
            }
            SetZIndex(element, zIndex);
        }

        /// <summary>
        /// Only items whose measure is invalid are measured again. A NaN dimension in RequiredSize
        /// is replaced by the constraint clamped to MinWidth/MaxWidth or MinHeight/MaxHeight. For
        /// example, a width of NaN with a constraint of 800 and no limits measures at 800. The
        /// panel asks for the constraint, or 0 for an infinite dimension.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            foreach (UIElement element in InternalChildren)
            {
                ScatterViewItem svi = element as ScatterViewItem;
                if (element != null && svi != null)
                {
                    if (!svi.IsMeasureValid)
                    {
                        Size sz = svi.RequiredSize;
                        if (Double.IsNaN(sz.Width))
                            sz.Width = Math.Max(svi.MinWidth, Math.Min(svi.MaxWidth, constraint.Width));
                        if (Double.IsNaN(sz.Height))
                            sz.Height = Math.Max(svi.MinHeight, Math.Min(svi.MaxHeight, constraint.Height));
                        element.Measure(sz);
                    }
                }
            }

            return new Size(MathUtilities.IsFiniteAndReal(constraint.Width) ? constraint.Width : 0,
                            MathUtilities.IsFiniteAndReal(constraint.Height) ? constraint.Height : 0);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {

            foreach (UIElement element in InternalChildren)
            {
                ScatterViewItem svi = element as ScatterViewItem;
                if (element != null && svi != null)
                {
                    // Rect(Size) sits at (0,0); the item's place on screen comes only from the
                    // transform set next.
                    if (!svi.IsArrangeValid)
                        svi.Arrange(new Rect(svi.DesiredSize));

                    SetItemTransformIfNeeded(svi, arrangeSize);
                }
            }

            return arrangeSize;
        }

        /// <summary>
        /// Falls back in order: the explicit Orientation, then ActualOrientation, then a random
        /// value from NextDoubleWithinRange bounded by 360 and 0 for items that can rotate, else 0.
        /// </summary>
        private static double GetItemOrientation(ScatterViewItem svi)
        {
            double metaData = svi.Orientation;
            if (!Double.IsNaN(metaData))
                return metaData;

            metaData = svi.ActualOrientation;
            if (!Double.IsNaN(metaData))
                return metaData;

            return svi.CanRotate ? MathUtilities.NextDoubleWithinRange(rand, 360, 0) : 0;
        }

        private static void SetItemTransformIfNeeded(ScatterViewItem svi, Size parentSize)
        {
            if (svi.RenderUpdateNeeded)
                SetItemTransform(svi, parentSize);
        }

        private static void SetItemTransform(ScatterViewItem svi, Size parentSize)
        {
            double angleOfOrientation = GetItemOrientation(svi);
            double itemWidth = svi.ActualWidth;
            double itemHeight = svi.ActualHeight;
            Point center = svi.Center;

            // Each axis falls back on its own: the set centre, then ActualCenter, then a random
            // position within the parent size drawn through NextDoubleWithinRange with 48.
            if (Double.IsNaN(center.X))
            {
                center.X = svi.ActualCenter.X;
                if (Double.IsNaN(center.X))
                    center.X = MathUtilities.NextDoubleWithinRange(rand, parentSize.Width, 48);
            }

            if (Double.IsNaN(center.Y))
            {
                center.Y = svi.ActualCenter.Y;
                if (Double.IsNaN(center.Y))
                    center.Y = MathUtilities.NextDoubleWithinRange(rand, parentSize.Height, 48);
            }

            Vector offset = CalculateRenderOffset(center, angleOfOrientation,
                itemWidth, itemHeight, svi.RenderTransformOrigin);

            // An existing group of exactly two children is reused, and a child of the wrong type
            // is swapped out. Any other RenderTransform is replaced outright. The rotation comes
            // first, then the translation moves the rotated item.
            TransformGroup transformGroup = svi.RenderTransform as TransformGroup;
            if (transformGroup != null && transformGroup.Children.Count == 2)
            {
                RotateTransform rt = transformGroup.Children[0] as RotateTransform;
                if (rt != null)
                {
                    rt.Angle = angleOfOrientation;
                }
                else
                {
                    transformGroup.Children[0] = new RotateTransform(angleOfOrientation);
                }

                TranslateTransform tt = transformGroup.Children[1] as TranslateTransform;
                if (tt != null)
                {
                    tt.X = offset.X;
                    tt.Y = offset.Y;
                }
                else
                {
                    transformGroup.Children[1] = new TranslateTransform(offset.X, offset.Y);
                }
            }
            else
            {
                transformGroup = new TransformGroup();
                transformGroup.Children.Add(new RotateTransform(angleOfOrientation));
                transformGroup.Children.Add(new TranslateTransform(offset.X, offset.Y));
                svi.RenderTransform = transformGroup;
            }

            // Clears the flag so later arrange passes skip this item until a Center or Orientation
            // change sets it again.
            svi.RenderUpdateNeeded = false;
            svi.UpdatePositioning(parentSize);
        }

        /// <summary>
        /// Rotates the item's own centre around its render transform origin and returns the shift
        /// that carries that rotated centre onto the wanted centre. For example, width 100, height
        /// 50, origin (0,0) and angle 0 give a rotated centre of (50,25), so a centre of (300,200)
        /// needs an offset of (250,175). With origin (0.5,0.5) the centre does not move at any
        /// angle.
        /// </summary>
        internal static Vector CalculateRenderOffset(Point center, double angle, double width, double height, Point renderTransformOrigin)
        {
            Point rotatedCenter = MathUtilities.RotateAt(
                new Point(width * 0.5, height * 0.5),
                angle,
                new Point(width * renderTransformOrigin.X, height * renderTransformOrigin.Y));

            return center - rotatedCenter;
        }

        #endregion Private Methods

    }
}
