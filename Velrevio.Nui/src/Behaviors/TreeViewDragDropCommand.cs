/*
 * Provides a tree-view drag-and-drop behavior whose allow and perform decisions come from
 * two-argument commands. ITreeViewDragDropCommand receives the dragged data and the data under the
 * pointer, and TreeViewDragDropCommand builds one from delegates. TreeViewDragDropBehavior extends
 * the threshold detection of TreeViewDragBehaviorBase: when the base hands over devices, it starts
 * a NuiDragDrop drag of the pressed item's data. As a drop target, it highlights the item under
 * the pointer through the IsDragOver attached property, asks DropCommand whether a drop is
 * allowed, and runs it on drop.
 */
namespace Velrevio.Nui.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using Velrevio.Nui.Advanced;

	/// <summary>
	/// source is the dragged item's data and target is the DataContext of the element under the
	/// pointer; either may be null, and drag-side calls always pass a null target.
	/// </summary>
	public interface ITreeViewDragDropCommand
	{
		bool CanExecute(object source, object target);
		bool Execute(object source, object target);
	}

	public class TreeViewDragDropCommand : ITreeViewDragDropCommand
	{
		#region Fields
		private readonly Func<object, object, bool> _execute;
		private readonly Func<object, object, bool> _canExecute;
		#endregion

		#region Constructors
		/// <summary>
		/// execute is required; canExecute may be null, which makes CanExecute always return true.
		/// </summary>
		public TreeViewDragDropCommand(Func<object, object, bool> execute, Func<object, object, bool> canExecute)
		{
			if (execute == null)
				throw new ArgumentNullException("Execute can not be null");

			_execute = execute;
			_canExecute = canExecute;
		}
		#endregion

		#region Methods
		[DebuggerStepThrough]
		public bool CanExecute(object source, object target)
		{
			return _canExecute == null || _canExecute(source, target);
		}

		public bool Execute(object source, object target)
		{
			return _execute(source, target);
		}
		#endregion
	}

	public sealed class TreeViewDragDropBehavior : TreeViewDragBehaviorBase
	{
		#region Fields
		/// <summary>
		/// Attached flag set true on the TreeViewItem under a drag and back to false when the
		/// pointer moves to another item or off the items, leaves the tree, or drops.
		/// </summary>
		public static readonly DependencyProperty IsDragOverProperty = DependencyProperty.RegisterAttached("IsDragOver", typeof(bool), typeof(TreeViewDragDropBehavior), new UIPropertyMetadata(false));
		public static readonly DependencyProperty ContentTemplateProperty;
		public static readonly DependencyProperty DropCommandProperty;
		public static readonly DependencyProperty DragCommandProperty;

		private Point _startPoint;
		#endregion

		#region Properties
		public static bool GetIsDragOver(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDragOverProperty);
		}

		public static void SetIsDragOver(DependencyObject obj, bool value)
		{
			obj.SetValue(IsDragOverProperty, value);
		}

		public DataTemplate ContentTemplate
		{
			get { return (DataTemplate)GetValue(ContentTemplateProperty); }
			set { SetValue(ContentTemplateProperty, value); }
		}

		/// <summary>
		/// Consulted on every drag-over and run on drop, with the dragged data and the data under
		/// the pointer.
		/// </summary>
		public ITreeViewDragDropCommand DropCommand
		{
			get { return (ITreeViewDragDropCommand)GetValue(DropCommandProperty); }
			set { SetValue(DropCommandProperty, value); }
		}

		/// <summary>
		/// Consulted before a drag starts and run as it starts, with the dragged data and a null
		/// target.
		/// </summary>
		public ITreeViewDragDropCommand DragCommand
		{
			get { return (ITreeViewDragDropCommand)GetValue(DragCommandProperty); }
			set { SetValue(DragCommandProperty, value); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Registers the tree as a NuiDragDrop drop target, on top of the base's press and move
		/// tracking that supplies the drag start.
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();

			NuiDragDrop.SetAllowDrop(AssociatedObject, true);
			NuiDragDrop.AddDragOverHandler(AssociatedObject, new EventHandler<NuiDragOverEventArgs2>(AssociatedObject_DragOver));
			NuiDragDrop.AddDropHandler(AssociatedObject, new EventHandler<NuiDropEventArgs2>(AssociatedObject_Drop));
			NuiDragDrop.AddDragLeaveHandler(AssociatedObject, new EventHandler<NuiDragOverEventArgs2>(AssociatedObject_DragLeave));
		}

		protected override void OnDetaching()
		{
			NuiDragDrop.SetAllowDrop(AssociatedObject, false);
			NuiDragDrop.RemoveDragOverHandler(AssociatedObject, new EventHandler<NuiDragOverEventArgs2>(AssociatedObject_DragOver));
			NuiDragDrop.RemoveDropHandler(AssociatedObject, new EventHandler<NuiDropEventArgs2>(AssociatedObject_Drop));
            base.OnDetaching();
		}

		private void AssociatedObject_DragOver(object sender, NuiDragOverEventArgs2 args)
		{
			object target = null;
			Point pos;

			// StartDrag stores the dragging device as the cursor's DataContext, so that device's
			// position is used; any other cursor falls back to the mouse position.
			if (args.Cursor.DataContext is InputDevice)
				pos = GetInputDevicePosition(args.Cursor.DataContext as InputDevice);
			else
				pos = Mouse.GetPosition(AssociatedObject);

			var hitTestResult = AssociatedObject.InputHitTest(pos) as FrameworkElement;
			// The highlight follows the TreeViewItem around the hit element, while the drop target
			// below uses the hit element's own DataContext.
			var hitTreeViewItem = DependencyObjectExtensions.TryFindParent<TreeViewItem>(hitTestResult, "");

			// Set / clear the drop "target" state for visual feedback
			if (hitTreeViewItem != null)
			{
				if( _lastDragOverTreeItem != hitTestResult)
				{
					
					if( _lastDragOverTreeItem != null)
					{
						SetIsDragOver(_lastDragOverTreeItem, false);
					}
					
					SetIsDragOver(hitTreeViewItem, true);
				
					_lastDragOverTreeItem = hitTreeViewItem;
				}
			}
			else
			{
				if (_lastDragOverTreeItem != null) {
					SetIsDragOver(_lastDragOverTreeItem, false);
				}
			}


			// Also get the element that is being dragged over
			if (hitTestResult != null)
				target = hitTestResult.DataContext;

			// source is the item data that StartDrag placed in the cursor.
			object source = args.Cursor.Data;

			// Can the data context in the drag source be dropped on this element?
			var canExecuteDropCommand = CanExecuteDropCommand(source, target);
			// Allowed drops show a Move effect with the arrow cursor, and refused ones show None
			// with the No cursor; the dragged visual is drawn at 70% opacity either way.
			if (canExecuteDropCommand)
			{
				args.Effects = DragDropEffects.Move;
				args.Cursor.Cursor = Cursors.Arrow;
			}
			else
			{
				args.Effects = DragDropEffects.None;
				args.Cursor.Cursor = Cursors.No;
			}
			args.Cursor.Opacity = 0.7;
			args.Handled = true;
		}

		/// <summary>
		/// Finds the data under the drop point the same way as the drag-over handler, runs
		/// DropCommand with it, and clears the highlight.
		/// </summary>
		private void AssociatedObject_Drop(object sender, NuiDropEventArgs2 args)
		{
			object target = null;
			Point pos;

			if (args.Cursor.DataContext is InputDevice)
				pos = GetInputDevicePosition(args.Cursor.DataContext as InputDevice);
			else
				pos = Mouse.GetPosition(AssociatedObject);


			args.AnimateCursor = false;

			// Get the element that is being dragged over
			var hitTestResult = AssociatedObject.InputHitTest(pos) as FrameworkElement;
			if (hitTestResult != null)
				target = hitTestResult.DataContext;

			object source = args.Cursor.Data;

			ExecuteDropCommand(source, target);

			if (_lastDragOverTreeItem != null)
			{
				SetIsDragOver(_lastDragOverTreeItem, false);
			}
		}

		/// <summary>
		/// Clears the highlight when the drag leaves the tree.
		/// </summary>
		private void AssociatedObject_DragLeave(object sender, NuiDragOverEventArgs2 args)
		{
			// Clear the "target" state
			if (_lastDragOverTreeItem != null)
			{
				SetIsDragOver(_lastDragOverTreeItem, false);
			}
		}

		private void AssociatedObject_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed && _startPoint != default(Point))
			{
				var relativePosition = e.GetPosition(AssociatedObject);
				if (Math.Abs(relativePosition.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance
				 || Math.Abs(relativePosition.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
				{
					StartDrag(sender, e);
				}
			}
		}

		private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
				_startPoint = e.GetPosition(AssociatedObject);
		}

		private void AssociatedObject_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			_startPoint = default(Point);
			if (_lastDragOverTreeItem != null)
			{
				SetIsDragOver(_lastDragOverTreeItem, false);
			}
		}

		private void AssociatedObject_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			_startPoint = default(Point);
		}

		/// <summary>
		/// Called by the base after all tracking is cleared. It starts one drag per device at that
		/// device's current position relative to the tree, and it always reports success, so the
		/// base's detach-on-failure path never runs afterwards.
		/// </summary>
		protected override bool StartDragDrop(System.Collections.Generic.List<InputDevice> devices, Vector offset)
		{
			devices.ForEach(d =>
			{
				StartDrag(GetInputDevicePosition(d), d);
			});
			return true;
		}

		/// <summary>
		/// Starts a drag only when DragCommand allows the data of the TreeViewItem under the point
		/// and that data has a container in the tree; otherwise it returns false. The cursor
		/// carries the data, the tree as drag source and the device, and renders the data with
		/// ContentTemplate or, failing that, the tree's ItemTemplate.
		/// </summary>
		private bool StartDrag(Point dragPosition, InputDevice device)
		{
			// Get the element at the location of the point that has been grabbed by the user
			var hitTestResult = AssociatedObject.InputHitTest(dragPosition) as FrameworkElement;
			var treeViewItem = DependencyObjectExtensions.TryFindParent<TreeViewItem>(hitTestResult, "");

			object data = null;
			if (treeViewItem != null)
				data = treeViewItem.DataContext;
			if (CanExecuteDragCommand(data, null))
			{
				var cursor = new DragCursor
				{
					Data = data,
					DragSource = AssociatedObject,
					Style = null,
					ItemContainer = new ContentControl(),
					ItemContainerStyle = null,
					DataContext = device,
					ItemContent = data,
					ItemTemplate = ContentTemplate ?? AssociatedObject.ItemTemplate
				};

				var item = TreeViewExtensions.ContainerFromItem(AssociatedObject, data);

				if (item == null)
					return false;

				var header = GetHeaderControl(item);

				var draggingDevices = new List<InputDevice>();

				var window = WindowUtilities.GetWindow(AssociatedObject);
				var rootVisual = WindowUtilities.GetContentPresenter(window);

				// Both centres are translated from the item into the window's content presenter,
				// the same space in which the device position is read below.
				var itemCenter = item.TranslatePoint(new Point(item.ActualWidth / 2.0, item.ActualHeight / 2.0), rootVisual);
				var headerCenter = item.TranslatePoint(new Point(header.ActualWidth / 2.0, header.ActualHeight / 2.0), rootVisual);
				var mousePosition = GetInputDevicePosition(device, rootVisual);
				// Example: an item 200 by 60 at the origin gives itemCenter (100,30), and a header
				// 120 by 20 gives headerCenter (60,10). With the device at (150,12), the offset is
				// (-100+150-30, 10-30) = (20,-20), which is passed on to BeginDragDrop.
				var offset = new Vector(-itemCenter.X + mousePosition.X - (header.ActualWidth / 4.0), headerCenter.Y - itemCenter.Y);

				draggingDevices.Add(device);

				// DragCommand runs before the drag begins, with the dragged data and no target.
				ExecuteDragCommand(data, null);
				NuiDragDrop.BeginDragDrop(cursor, item, draggingDevices, offset);

				
				return true;
			}
			else
				return false;
		}

		private void StartDrag(object sender, MouseEventArgs e)
		{
            StartDrag( Mouse.GetPosition( AssociatedObject), Mouse.PrimaryDevice);
		}

		/// <summary>
		/// Without a DragCommand any item may be dragged, whereas CanExecuteDropCommand refuses
		/// every drop when no DropCommand is set.
		/// </summary>
		private bool CanExecuteDragCommand(object source, object target)
		{
			if (DragCommand != null)
				return DragCommand.CanExecute(source, target);

			return true;
		}

		private bool ExecuteDragCommand(object source, object target)
		{
			if (DragCommand != null)
				return DragCommand.Execute(source, target);

			return false;
		}

		private bool CanExecuteDropCommand(object source, object target)
		{
			if( DropCommand != null)
				return DropCommand.CanExecute(source, target);

			return false;
		}

		private bool ExecuteDropCommand(object source, object target)
		{
			if (DropCommand != null)
				return DropCommand.Execute(source, target);

			return false;
		}

		private Point GetInputDevicePosition(InputDevice device)
		{
			return GetInputDevicePosition(device, AssociatedObject);
		}

		/// <summary>
		/// Mouse and touch positions are read relative to relativeTo; any other device kind yields
		/// the point (0,0).
		/// </summary>
		private Point GetInputDevicePosition(InputDevice device, IInputElement relativeTo)
		{
			if (device is MouseDevice)
			{
				return (device as MouseDevice).GetPosition(relativeTo);
			}

			if (device is TouchDevice)
			{
				return (device as TouchDevice).GetTouchPoint(relativeTo).Position;
			}

			return default(Point);
		}

		private FrameworkElement GetHeaderControl(TreeViewItem item)
		{
			// Returns the header presenter of the tree view item.
			return (FrameworkElement)item.Template.FindName("PART_Header", item);
		}
		/// <summary>
		/// The item whose IsDragOver was last set true, kept so the flag can be cleared when the
		/// pointer moves on or the drag ends.
		/// </summary>
		private TreeViewItem _lastDragOverTreeItem = null;
		#endregion
		#region Constructors
		public TreeViewDragDropBehavior() { }
		/// <summary>
		/// Registers the three instance properties with null defaults; IsDragOverProperty is
		/// registered by its field initializer instead.
		/// </summary>
		static TreeViewDragDropBehavior()
		{
			ContentTemplateProperty = DependencyProperty.Register("ContentTemplate",
				typeof (DataTemplate), typeof (TreeViewDragDropBehavior),
				new UIPropertyMetadata(null));

			DropCommandProperty = DependencyProperty.Register("DropCommand", 
				typeof (ITreeViewDragDropCommand), typeof (TreeViewDragDropBehavior),
				new FrameworkPropertyMetadata(null));
			
			DragCommandProperty = DependencyProperty.Register("DragCommand",
				typeof (ITreeViewDragDropCommand), typeof (TreeViewDragDropBehavior),
				new FrameworkPropertyMetadata(null));
		}
		#endregion
	}
}
