/*
 * Draws a soft shadow as three nested rounded rectangles filled with one half-alpha brush, and
 * shifts itself by a render translation clamped to MaximumShadowOffset. Color and CornerRadius
 * changes clear the cached brush and re-render, and ShadowVector or MaximumShadowOffset changes
 * recompute the translation. The chrome is not hit-testable by default, so input passes through to
 * what lies beneath.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Velrevio.Nui
{
	public class FastShadowChrome : Decorator
	{
		/// <summary>
		/// Last translation applied, so unchanged vectors skip touching the transform.
		/// </summary>
		private Vector shadowOffset = new Vector(0, 0);
		/// <summary>
		/// Built lazily by EnsureBrush and dropped by ClearBrush when Color or CornerRadius
		/// changes.
		/// </summary>
		private Brush cachedBrush = null;
		public static readonly DependencyProperty ColorProperty;
		public static readonly DependencyProperty CornerRadiusProperty;
		public static readonly DependencyProperty ShadowVectorProperty;
		public static readonly DependencyProperty MaximumShadowOffsetProperty;

		static FastShadowChrome()
		{
			UIElement.IsHitTestVisibleProperty.OverrideMetadata(typeof(FastShadowChrome),
				new UIPropertyMetadata(false));
			// Default alpha 113 becomes 56 in the brush, and the three overlapping layers darken
			// toward the centre.
			ColorProperty = DependencyProperty.Register("Color", typeof(Color),
				typeof(FastShadowChrome), new FrameworkPropertyMetadata(
					Color.FromArgb(113, 0, 0, 0),
					FrameworkPropertyMetadataOptions.AffectsRender, ClearBrush));
			CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius),
				typeof(FastShadowChrome), new FrameworkPropertyMetadata(new CornerRadius(),
					FrameworkPropertyMetadataOptions.AffectsRender, ClearBrush), IsCornerRadiusValid);
			ShadowVectorProperty = DependencyProperty.Register("ShadowVector", typeof(Vector),
				typeof(FastShadowChrome), new FrameworkPropertyMetadata(new Vector(0, 0),
					OnShadowPropertyChanged));
			// The default of 0 clamps any vector to zero length, so no shift happens until a
			// maximum is set.
			MaximumShadowOffsetProperty = DependencyProperty.Register("MaximumShadowOffset",
				typeof(double), typeof(FastShadowChrome), new FrameworkPropertyMetadata((double) (0),
				OnShadowPropertyChanged), OnValidateMaximumShadowOffset);
		}

		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		public CornerRadius CornerRadius
		{
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		public double MaximumShadowOffset
		{
			get { return (double)GetValue(MaximumShadowOffsetProperty); }
			set { SetValue(MaximumShadowOffsetProperty, value); }
		}

		public Vector ShadowVector
		{
			get
			{
				return (Vector)GetValue(ShadowVectorProperty);
			}
			set
			{
				SetValue(ShadowVectorProperty, value);
			}
		}

		private static bool IsCornerRadiusValid(object value)
		{
			CornerRadius cr = (CornerRadius) value;
			// Rejects negative, NaN or infinite values on any corner.
			return cr.TopLeft >= 0 && cr.TopRight >= 0
				&& cr.BottomLeft >= 0 && cr.BottomRight >= 0
				&& !double.IsNaN(cr.TopLeft) && !double.IsNaN(cr.TopRight)
				&& !double.IsNaN(cr.BottomLeft) && !double.IsNaN(cr.BottomRight)
				&& !double.IsInfinity(cr.TopLeft) && !double.IsInfinity(cr.TopRight)
				&& !double.IsInfinity(cr.BottomLeft) && !double.IsInfinity(cr.BottomRight);
		}

		private static bool OnValidateMaximumShadowOffset(object value)
		{
			if (!(value is double))
			{
				return false;
			}

			double offset = (double)value;
			// Passes only values MathUtilities.IsFiniteAndReal accepts that are also not negative.
			return MathUtilities.IsFiniteAndReal(offset) && offset >= 0;
		}

		private static void OnShadowPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			FastShadowChrome fsChrome = d as FastShadowChrome;
			if (fsChrome != null)
				fsChrome.UpdateShadowOffset();
		}

		private void UpdateShadowOffset()
		{
			Vector shadowVector = ShadowVector;
			double maxShadowOffset = MaximumShadowOffset;

			if (MathUtilities.IsFiniteAndReal(maxShadowOffset) &&
				shadowVector.Length > maxShadowOffset)
			{
				// Scales the vector down to the maximum length, keeping its direction: (3,4) has
				// length 5, and with a maximum of 2 it is multiplied by 0.4 to give (1.2,1.6).
				shadowVector *= (maxShadowOffset / shadowVector.Length);
			}

			if (shadowVector != shadowOffset)
			{
				// Reuses an existing TranslateTransform; any other RenderTransform is replaced
				// outright.
				TranslateTransform tt = RenderTransform as TranslateTransform;

				if (tt != null)
				{
					tt.X = shadowVector.X;
					tt.Y = shadowVector.Y;
				}
				else
				{
					RenderTransform = new TranslateTransform(shadowVector.X, shadowVector.Y);
				}

				RenderTransformOrigin = new Point(0.5, 0.5);
				shadowOffset = shadowVector;
			}
		}

		private static void ClearBrush(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			((FastShadowChrome)o).cachedBrush = null;
		}

		private void EnsureBrush(Color c)
		{
			if (cachedBrush == null)
			{
				// Integer division halves the alpha and keeps the colour channels.
				cachedBrush = new SolidColorBrush(Color.FromArgb((byte)(c.A / 2), c.R, c.G, c.B));
				cachedBrush.Freeze();
			}
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			Color color = Color;
			CornerRadius cr = CornerRadius;
			Rect rect = new Rect(new Point(0, 0),
				new Size(RenderSize.Width, RenderSize.Height));
			// Only the top-left radius is read; it rounds every corner of all three layers.
			double rad = cr.TopLeft;
			EnsureBrush(color);
			// Insets per side of 1.5, then 4, then 5.5 with radii rad+4, rad+2 and rad; for 100x50
			// with radius 2 the layers are 97x47 at 6, 92x42 at 4 and 89x39 at 2.
			rect.Inflate(-1.5, -1.5);
			drawingContext.DrawRoundedRectangle(cachedBrush, null,
				rect, rad + 4, rad + 4);
			rect.Inflate(-2.5, -2.5);
			drawingContext.DrawRoundedRectangle(cachedBrush, null,
				rect, rad + 2, rad + 2);
			rect.Inflate(-1.5, -1.5);
			drawingContext.DrawRoundedRectangle(cachedBrush, null,
				rect, rad, rad);
		}
	}
}
