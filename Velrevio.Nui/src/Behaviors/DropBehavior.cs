/*
 * Makes an element a drop target for NuiDragDrop drags. It reports valid or invalid drops through
 * visual states and the drag cursor's look, and runs Command with the dragged data on drop.
 * Command is optional: without it every drag is accepted and a drop does nothing. Enter, leave and
 * drop keep cursorsInside in step with the cursors over the element, and the query handler tells
 * the drag system where a dropped cursor should animate to.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class DropBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Used both as the acceptance test, through CanExecute on the dragged data, and as the
        /// drop action, through Execute.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(DropBehavior),
            new FrameworkPropertyMetadata((ICommand)null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty StateProperty =
            DependencyProperty.RegisterAttached("State", typeof(DropTargetState), typeof(DropBehavior),
            new FrameworkPropertyMetadata(DropTargetState.NoCursors));

        public static DropTargetState GetState(DependencyObject d)
        {
            return (DropTargetState)d.GetValue(StateProperty);
        }

        public static void SetState(DependencyObject d, DropTargetState value)
        {
            d.SetValue(StateProperty, value);
        }

        [CustomPropertyValueEditor(CustomPropertyValueEditor.StateName)]
        public string NormalState { get; set; }

        [CustomPropertyValueEditor(CustomPropertyValueEditor.StateName)]
        public string ValidDropState { get; set; }

        [CustomPropertyValueEditor(CustomPropertyValueEditor.StateName)]
        public string InvalidDropState { get; set; }

        /// <summary>
        /// Cursors currently over the element, added on enter and removed on leave or drop.
        /// List.Remove takes out only the first match, so a cursor added twice stays listed after
        /// one exit.
        /// </summary>
        private List<DragCursor> cursorsInside = new List<DragCursor>();

        protected override void OnAttached()
        {
            base.OnAttached();

            // OnDetaching removes each of these with the same delegate, so every handler added
            // here needs its counterpart there.
            NuiDragDrop.SetAllowDrop(this.AssociatedObject, true);
            NuiDragDrop.AddDragEnterHandler(this.AssociatedObject, this.AssociatedObject_DragEnter);
            NuiDragDrop.AddDragOverHandler(this.AssociatedObject, this.AssociatedObject_DragOver);
            NuiDragDrop.AddDragLeaveHandler(this.AssociatedObject, this.AssociatedObject_DragLeave);
            NuiDragDrop.AddDropHandler(this.AssociatedObject, this.AssociatedObject_Drop);
            NuiDragDrop.AddQueryCursorAnimationTargetHandler(this.AssociatedObject, this.AssociatedObject_QueryTarget);
        }

        protected override void OnDetaching()
        {
            NuiDragDrop.SetAllowDrop(this.AssociatedObject, false);
            NuiDragDrop.RemoveDragEnterHandler(this.AssociatedObject, this.AssociatedObject_DragEnter);
            NuiDragDrop.RemoveDragOverHandler(this.AssociatedObject, this.AssociatedObject_DragOver);
            NuiDragDrop.RemoveDragLeaveHandler(this.AssociatedObject, this.AssociatedObject_DragLeave);
            NuiDragDrop.RemoveDropHandler(this.AssociatedObject, this.AssociatedObject_Drop);
            NuiDragDrop.RemoveQueryCursorAnimationTargetHandler(this.AssociatedObject, this.AssociatedObject_QueryTarget);
            base.OnDetaching();
        }

        private void AssociatedObject_DragEnter(object sender, NuiDragOverEventArgs2 args)
        {
            cursorsInside.Add(args.Cursor);
            // Accepted drags get Move effects and an arrow cursor and are marked handled; rejected
            // ones show the No cursor and stay unhandled, so other handlers can still respond.
            if (CanDrop(args.Cursor.Data))
            {
                VisualStateManager.GoToElementState(this.AssociatedObject, "Valid", true);
                args.Effects = DragDropEffects.Move;
                UpdateState(args.Cursor, args.Effects);
                args.Cursor.Cursor = Cursors.Arrow;
                args.Handled = true;
            }
            else
            {
                VisualStateManager.GoToElementState(this.AssociatedObject, "InValid", true);
                args.Cursor.Cursor = Cursors.No;
            }
            Console.WriteLine(this.AssociatedObject.GetHashCode());
        }

        private void AssociatedObject_DragOver(object sender, NuiDragOverEventArgs2 args)
        {
            if (CanDrop(args.Cursor.Data))
            {
                VisualStateManager.GoToElementState(this.AssociatedObject, "Valid", true);
                args.Effects = DragDropEffects.Move;
                UpdateState(args.Cursor, args.Effects);
                args.Cursor.Cursor = Cursors.Arrow;
                args.Handled = true;
            }
            else
            {
                VisualStateManager.GoToElementState(this.AssociatedObject, "Invalid", true);
                args.Cursor.Cursor = Cursors.No;
            }

            // Opacity 0.7 marks a cursor hovering over the target; DragLeave restores it to 1.0.
            args.Cursor.Opacity = 0.7;
        }

        private void AssociatedObject_DragLeave(object sender, NuiDragOverEventArgs2 args)
        {
            VisualStateManager.GoToElementState(this.AssociatedObject, "None", true);
            cursorsInside.Remove(args.Cursor);
            UpdateState(args.Cursor, args.Effects);
            args.Handled = true;

            args.Cursor.Opacity = 1.0;
        }

        private void AssociatedObject_Drop(object sender, NuiDropEventArgs2 args)
        {
            // Unlike enter, over and leave, the drop switches state without a transition.
            VisualStateManager.GoToElementState(this.AssociatedObject, "None", false);
            cursorsInside.Remove(args.Cursor);

            // CanDrop is not checked again here; Execute runs with whatever data the cursor
            // carries.
            Drop(args.Cursor.Data);

            UpdateState(null, DragDropEffects.None);

            args.DropInertiaMode = DropInertiaMode.UseDropTarget;
        }

        private void AssociatedObject_QueryTarget(object sender, NuiQueryCursorAnimationTargetEventArgs2 args)
        {
            args.RelativeTo = this.AssociatedObject;
            // Aims at the element's centre in its own coordinates, with zero size and orientation;
            // a 200 by 80 element gives (100, 40).
            args.TargetCenter = new Point(this.AssociatedObject.ActualWidth / 2, this.AssociatedObject.ActualHeight / 2);
            args.TargetOrientation = 0d;
            args.TargetWidth = 0d;
            args.TargetHeight = 0d;
            args.TargetAnimationDuration = NuiDragDrop.AnimationDuration;
            args.Handled = true;
        }

        private bool CanDrop(object parameter)
        {
            if (Command != null)
                return Command.CanExecute(parameter);
            return true;
        }

        private void Drop(object parameter)
        {
            if (Command != null)
                Command.Execute(parameter);
        }

        private void UpdateState(DragCursor cursor, DragDropEffects effects)
        {
            var dragOverThis = false;
            // Each listed cursor is judged by its own Effects, except the given one, which uses
            // the effects passed in, because on enter and over the new value is set only on the
            // event args. Drop passes null, so no cursor matches and each uses its own.
            foreach (var c in cursorsInside)
            {
                var dragOver = ((c == cursor ? effects : c.Effects) != DragDropEffects.None);
                dragOverThis |= dragOver;
            }
        }
    }
}
