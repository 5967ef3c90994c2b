using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Velrevio.Nui
{
	/// <summary>
	/// Drag panel is an item container that support drag, reorder operations
	/// </summary>
	public class DragPanel : Panel
	{
		static public readonly DependencyProperty LayoutTypeProperty =
			DependencyProperty.Register(
				"LayoutType", typeof(DragPanelLayoutType), typeof(DragPanel),
				new FrameworkPropertyMetadata(DragPanelLayoutType.VerticalStack, 
					new PropertyChangedCallback(OnLayoutTypeChanged)));

		/// <summary>
		/// Layout type
		/// </summary>
		public DragPanelLayoutType LayoutType
		{
			get { return (DragPanelLayoutType)GetValue(LayoutTypeProperty); }
			set { SetValue(LayoutTypeProperty, value); }
		}

		static private void OnLayoutTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var host = (DragPanel)d;
			DragPanelLayoutType oldLayoutType = (DragPanelLayoutType)e.OldValue;
			DragPanelLayoutType newLayoutType = host.LayoutType;
			host.OnLayoutTypeChanged(oldLayoutType, newLayoutType);
		}

		/// <summary>
		/// Override this to handle layout type change event
		/// </summary>
		/// <param name="oldLayoutType">old layout type</param>
		/// <param name="newLayoutType">new layout type</param>
		protected virtual void OnLayoutTypeChanged(DragPanelLayoutType oldLayoutType, DragPanelLayoutType newLayoutType)
		{
			// Keep the reservation model's layout type in step with the panel; overrides should
			// call the base method.
			Reservations.LayoutType = newLayoutType;
		}

		static public readonly DependencyProperty LastItemFillsPanelProperty =
			DependencyProperty.Register(
				"LastItemFillsPanel", typeof(bool), typeof(DragPanel),
				new FrameworkPropertyMetadata(false));

		/// <summary>
		/// If this property is true, the last item in the panel should fill all empty space in the panel.
		/// This property should only set true when the drag panel is handling a vertical list and 
		/// the desired behavior is to make the last item fill empty space in the panel.
		/// </summary>
		public bool LastItemFillsPanel
		{
			get { return (bool)GetValue(LastItemFillsPanelProperty); }
			set { SetValue(LastItemFillsPanelProperty, value); }
		}

		static public readonly DependencyProperty AnimateSingleAxisProperty =
			DependencyProperty.Register(
				"AnimateSingleAxis", typeof(bool), typeof(DragPanel),
				new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Use this property to control UI item scaling style.
		/// If a item is dragging in y axis, and this property is true, only the item width will be scaled and vice versa.
		/// if the property is false, the item width and height will be scaled at the same time.
		/// </summary>
		public bool AnimateSingleAxis
		{
			get { return (bool)GetValue(AnimateSingleAxisProperty); }
			set { SetValue(AnimateSingleAxisProperty, value); }
		}

		static public readonly DependencyProperty PaddingProperty =
			DependencyProperty.Register(
				"Padding", typeof(Thickness), typeof(DragPanel),
				new FrameworkPropertyMetadata(new Thickness()));

		/// <summary>
		/// Padding
		/// </summary>
		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}

		static public readonly DependencyProperty AnimateInitialItemsProperty =
			DependencyProperty.Register(
				"AnimateInitialItems", typeof(bool), typeof(DragPanel),
				new FrameworkPropertyMetadata(false));

		/// <summary>
		/// When the initial items are added, should they be animated or placed as is?
		/// </summary>
		public bool AnimateInitialItems
		{
			get { return (bool)GetValue(AnimateInitialItemsProperty); }
			set { SetValue(AnimateInitialItemsProperty, value); }
		}

		public DragPanelReservationModel Reservations { get; private set; }

		public DragPanel()
		{
			Reservations = new DragPanelReservationModel() { Now = DateTime.Now };
			NuiDragDrop.AnimationTick += NuiDragDrop_AnimationTick;
			Loaded += (s, e) => { NuiDragDrop.AnimationTick -= NuiDragDrop_AnimationTick; NuiDragDrop.AnimationTick += NuiDragDrop_AnimationTick; };
			Unloaded += (s, e) => NuiDragDrop.AnimationTick -= NuiDragDrop_AnimationTick;
		}

		/// <summary>
		/// Relayout runs on every animation tick, but only while some reservation is still
		/// animating.
		/// </summary>
		private void NuiDragDrop_AnimationTick(object sender, EventArgs e)
		{
			if (Reservations.HasAnimation) InvalidateMeasure();
		}

		TimeSpan measure, arrange;

		protected override Size MeasureOverride(System.Windows.Size availableSize)
		{
			Size resultSize = availableSize;
			// Padding is removed before measuring children and clamped at zero, e.g. width 100
			// with padding 10 and 10 gives 80, and width 15 gives 0.
			resultSize.Width = MathUtilities.EnsureNonNegative(resultSize.Width - Padding.Left - Padding.Right);
			resultSize.Height = MathUtilities.EnsureNonNegative(resultSize.Height - Padding.Top - Padding.Bottom);

			Reservations.BeginLayout();

			DateTime t0 = DateTime.Now;
			
			double maxWidth = 0, maxHeight = 0;

			// Walk the children from last to first so that the following sibling already has a
			// reservation when a new item is registered before it.
			for (int i = Children.Count - 1; i >= 0; i--)
			{
				// Every child must be a FrameworkElement; any other child makes this null and the
				// next line throws.
				FrameworkElement fe = Children[i] as FrameworkElement;
				fe.Measure(resultSize);

				DragPanelReservation node = Reservations.GetItem(fe);
				if (node == null)
				{
					// The next child is the anchor the new item is placed before; the last child
					// gets a null anchor.
					var indexOfElement = Children.IndexOf(fe);
					if (indexOfElement + 1 < Children.Count)
					{
						Reservations.AddItem(fe.DataContext, fe, Children[indexOfElement + 1] as FrameworkElement, fe.DesiredSize, 
							AnimateInitialItems);
					}
					else
					{
						Reservations.AddItem(fe.DataContext, fe, null, fe.DesiredSize, AnimateInitialItems);
					}
					node = Reservations.GetItem(fe);
				}
				// Refresh the stored size on every pass so changes in item content reach the
				// reservation model.
				node.DesiredSize = fe.DesiredSize;
			}
			// Only the first measure pass uses the caller's setting; every item added later is
			// animated.
			AnimateInitialItems = true; // Animate from here forward is required

			// Pass a copy of the children so the model can drop reservations whose elements have
			// left the panel.
			Reservations.CheckForRemovedItems(new System.Collections.Generic.List<FrameworkElement>(Children.Cast<FrameworkElement>()));
			Reservations.Recalculate();

			double offsetToCenterList = 0;
			// Only reservations before the Terminator count toward the panel size.
			foreach (var i in Reservations)
			{
				if (i.Type == DragPanelReservationType.Terminator) {
					break;
				}

				// The stacking axis sums the desired sizes, while the cross axis takes the widest
				// animated size at the current time.
				if (LayoutType == DragPanelLayoutType.VerticalStack)
					maxHeight += i.DesiredSize.Height;
				else
					maxWidth += i.DesiredSize.Width;

				if (LayoutType == DragPanelLayoutType.VerticalStack)
				{
					if (maxWidth < i.SizeAt(Reservations.Now).Width) 
						maxWidth = i.SizeAt(Reservations.Now).Width;
				}
				else
				{
					if (maxHeight < i.SizeAt(Reservations.Now).Height) 
						maxHeight = i.SizeAt(Reservations.Now).Height;
				}
			}

			measure = DateTime.Now - t0;

			double resultWidth = 0, resultHeight = 0;
			if (LayoutType == DragPanelLayoutType.VerticalStack)
			{
				// Padding is added back to the content size, since it was removed before
				// measuring.
				resultWidth = maxWidth + Padding.Left + Padding.Right;
				resultHeight = maxHeight + Padding.Top + Padding.Bottom - offsetToCenterList;
			}
			else
			{
				resultWidth = maxWidth + Padding.Left + Padding.Right - offsetToCenterList;
				resultHeight = maxHeight + Padding.Top + Padding.Bottom;
			}
			if (resultWidth < 0) resultWidth = 0;
			if (resultHeight < 0) resultHeight = 0;
			return new System.Windows.Size(resultWidth, resultHeight);
		}

		protected override System.Windows.Size ArrangeOverride(Size finalSize)
		{
			Size resultSize = finalSize;
			try
			{
				resultSize.Width = MathUtilities.EnsureNonNegative(resultSize.Width - Padding.Left - Padding.Right);
				resultSize.Height = MathUtilities.EnsureNonNegative(resultSize.Height - Padding.Top - Padding.Bottom);
			}
			catch
			{
			}

			DateTime t0 = DateTime.Now;
			List<FrameworkElement> visibleElements = new List<FrameworkElement>();
			for (int i = 0; i < Children.Count; i++)
			{
				FrameworkElement fe = Children[i] as FrameworkElement;
				if (fe.Visibility == System.Windows.Visibility.Visible) visibleElements.Add(fe);
			}

			for (int i = 0; i < visibleElements.Count; i++)
			{
				FrameworkElement fe = visibleElements[i];
				DragPanelReservation node = Reservations.GetItem(fe);
				// Measure must register every child before arrange, so a visible child without a
				// reservation is an error.
				if (node == null) throw new InvalidOperationException();

				Rect rect;
				// The last visible item stretches to the far edge unless it is being dragged or
				// dropped in place, e.g. height 300 with the item at Y 220 gives 80.
				if (node.Type != DragPanelReservationType.InPlaceDroppedItem && node.Type != DragPanelReservationType.InPlaceDraggedItem
					&& LastItemFillsPanel && visibleElements.Last() == fe)
				{
					if (LayoutType == DragPanelLayoutType.VerticalStack)
						rect = new Rect(node.LocationAt(Reservations.Now).X + Padding.Left, node.LocationAt(Reservations.Now).Y + Padding.Top,
							resultSize.Width, MathUtilities.EnsureNonNegative(resultSize.Height - node.LocationAt(Reservations.Now).Y));
					else
						rect = new Rect(node.LocationAt(Reservations.Now).X + Padding.Left, node.LocationAt(Reservations.Now).Y + Padding.Top,
							MathUtilities.EnsureNonNegative(resultSize.Width - node.LocationAt(Reservations.Now).X), resultSize.Height);
				}
				else
				{
					// when no animation, bottom reservation items will not be arranged at last, the actual size will be larger than final size, causing co-ordinate issue
					// force reservation items to be exact desired size, can solve the issue
					if (LayoutType == DragPanelLayoutType.VerticalStack)
					{
						rect = new Rect(node.LocationAt(Reservations.Now).X + Padding.Left, node.LocationAt(Reservations.Now).Y + Padding.Top,
							resultSize.Width, node.DesiredSize.Height);
					}
					else
					{
						rect = new Rect(node.LocationAt(Reservations.Now).X + Padding.Left, node.LocationAt(Reservations.Now).Y + Padding.Top,
							node.DesiredSize.Width, resultSize.Height);
					}
				}

				// Arrange only when the rectangle moved or WPF invalidated it, so still items are
				// not rearranged on every tick.
				if (node.arrangeRect != rect || !fe.IsArrangeValid)
				{
					fe.Arrange(rect);
					node.arrangeRect = rect;
				}

				// A render transform that is not a ScaleTransform is replaced, not combined.
				ScaleTransform st = fe.RenderTransform as ScaleTransform;
				// A scale of 1 means the item has settled; any other value turns off hit testing
				// so animating items take no input.
				double value = node.ScaleAt(Reservations.Now);

				// set item enabled or disabled
				if (value == 1)
					fe.IsHitTestVisible = true;
				else
					fe.IsHitTestVisible = false;

				if (AnimateSingleAxis)
				{
					if (LayoutType == DragPanelLayoutType.VerticalStack)
					{
						if (st == null)
						{
							fe.RenderTransform = new ScaleTransform(1, value);
							// Vertical lists scale height from the top edge, and horizontal lists
							// scale width from the left edge.
							fe.RenderTransformOrigin = new Point(0.5, 0);
						}
						else
						{
							st.ScaleX = 1;
							st.ScaleY = value;
						}
					}
					else
					{
						if (st == null)
						{
							fe.RenderTransform = new ScaleTransform(value, 1);
							fe.RenderTransformOrigin = new Point(0.0, 0.5);
						}
						else
						{
							st.ScaleX = value;
							st.ScaleY = 1;
						}
					}
				}
				else
				{
					if (st == null)
					{
						fe.RenderTransform = new ScaleTransform(value, value);
						// Uniform scaling grows and shrinks around the item centre.
						fe.RenderTransformOrigin = new Point(0.5, 0.5);
					}
					else
					{
						st.ScaleX = value;
						st.ScaleY = value;
					}
				}

				// Z order
				if (node.Type == DragPanelReservationType.InPlaceDroppedItem)
					Panel.SetZIndex(fe, 1);
				else if (node.Type == DragPanelReservationType.InPlaceDraggedItem || node.Type == DragPanelReservationType.InPlaceDraggedItemWaitingCursor)
					Panel.SetZIndex(fe, 2);
				else
					Panel.SetZIndex(fe, 0);
			}

			arrange = DateTime.Now - t0;
			return finalSize;
		}

		#region Drag /drop operation

		/// <summary>
		/// Get cursor center relative to this drag panel pos
		/// </summary>
		/// <param name="cursor"></param>
		/// <returns></returns>
		private Point GetCursorCenter(DragCursor cursor)
		{
			// Reservation coordinates exclude padding, and arrange adds padding back, so the
			// cursor point is shifted to match; the cursor's parent must be a UIElement.
			return (cursor.Parent as UIElement).TranslatePoint(cursor.Center, this)
				- new Vector(Padding.Left, Padding.Top);
		}

		private Size GetCursorSize(DragCursor cursor)
		{
			double rotate;
			Vector translate;
			// The scale factors start at 1 so that if decomposing the transform fails before they
			// are set, the cursor's unscaled size is used.
			double scaleX = 1;
			double scaleY = 1;
			try
			{
				MathUtilities.GetRotateScaleTranslateForTransform(cursor.TransformToVisual(this), out rotate, out scaleX, out scaleY, out translate);
			}
			catch
			{
			}
			// The cursor size is given in this panel's scale, so a zoomed cursor reserves a slot
			// of its on-screen size.
			return new Size(cursor.ActualWidth * scaleX, cursor.ActualHeight * scaleY);
		}

		/// <summary>
		/// Drag cursor move into this panel
		/// </summary>
		/// <param name="cursor"></param>
		public void CursorIn(DragCursor cursor)
		{
			// Every drag operation opens with BeginOperation and ends by invalidating measure so
			// the next layout pass applies the new reservations.
			Reservations.BeginOperation();
			Reservations.CursorIn(cursor, GetCursorCenter(cursor), GetCursorSize(cursor));
			InvalidateMeasure();
		}

		/// <summary>
		/// Drag cursor move in this panel
		/// </summary>
		/// <param name="cursor"></param>
		public void CursorMove(DragCursor cursor)
		{
			Reservations.BeginOperation();
			Reservations.CursorMove(cursor, GetCursorCenter(cursor), GetCursorSize(cursor));
			InvalidateMeasure();
		}

		/// <summary>
		/// Drag cursor move out of this panel
		/// </summary>
		/// <param name="cursor"></param>
		public void CursorOut(DragCursor cursor)
		{
			Reservations.BeginOperation();
			Reservations.CursorOut(cursor, GetCursorCenter(cursor), GetCursorSize(cursor));
			InvalidateMeasure();
		}

		/// <summary>
		/// Hit test return the item index under cursor
		/// </summary>
		/// <param name="cursor"></param>
		/// <returns></returns>
		public int HitTest(DragCursor cursor)
		{
			// Unlike the other cursor calls, this one does not invalidate layout.
			return Reservations.HitTest(cursor, GetCursorCenter(cursor), GetCursorSize(cursor));
		}

		/// <summary>
		/// Does the drop, pass expected items if possible
		/// </summary>
		/// <param name="cursor"></param>
		/// <param name="expectedItems"></param>
		public void PerformDrop(DragCursor cursor, IList<Object> expectedItems)
		{
			Reservations.BeginOperation();
			Reservations.DropItems(cursor, GetCursorCenter(cursor), GetCursorSize(cursor), expectedItems);
			InvalidateMeasure();
		}

		/// <summary>
		/// Get cursor target scale layout relative to drag panel
		/// </summary>
		/// <param name="cursor"></param>
		/// <param name="elementName"></param>
		/// <param name="location"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		internal bool GetCursorTargetLayout(DragCursor cursor, string elementName, out Point location, out Size size)
		{
			// With no target reservation, return false with an empty location and size.
			var node = Reservations.GetTargetItem(cursor);
			if (node == null)
			{
				location = new Point();
				size = new Size();
				return false;
			}

			location = node.DesiredLocation;
			// The target spans the full panel width and the item's desired height.
			size = new Size(ActualWidth, node.DesiredSize.Height);

			if (!string.IsNullOrEmpty(elementName))
			{
				// The named element must exist inside the item container, since its position and
				// size are read with no null check.
				FrameworkElement itemDataTemplate = ChildTreeHelper.FindChild(node.ItemContainer, elementName);

				// Move the location back by the named element's offset inside its container.
				location += new Point() - itemDataTemplate.TranslatePoint(new Point(), node.ItemContainer);
				size = new Size(itemDataTemplate.ActualWidth, itemDataTemplate.ActualHeight);
			}

			return true;
		}

		/// <summary>
		/// Perform drag operation on an existing item in the list
		/// </summary>
		/// <param name="container"></param>
		/// <param name="cursor"></param>
		/// <param name="inPlaceDrag"></param>
		internal void DragItem(FrameworkElement container, DragCursor cursor, bool inPlaceDrag)
		{
			Reservations.BeginOperation();
			Reservations.BeginDragItem(container, cursor, inPlaceDrag);
			InvalidateMeasure();
		}

		internal void CancelDrag(DragCursor dragCursor)
		{
			Reservations.BeginOperation();
			Reservations.CancelDragItem(dragCursor);
			InvalidateMeasure();
		}

		internal void CompleteDrag(DragCursor dragCursor)
		{
			Reservations.BeginOperation();
			Reservations.CompleteDragItem(dragCursor);
			InvalidateMeasure();
		}

		internal void CursorDisappearComplete(DragCursor dragCursor)
		{
			Reservations.BeginOperation();
			Reservations.CursorDisappearComplete(dragCursor);
			InvalidateMeasure();
		}

		#endregion
	}
}
