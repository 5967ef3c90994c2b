/*
 * Forwards a routed command to another command. When attached, a CommandBinding on the element
 * handles SourceCommand by calling TargetCommand's Execute and CanExecute with the routed
 * parameter. Commands raised by the element or its descendants reach this binding as they route
 * upward.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class BindCommandBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Defaults to null and has no change callback, so a value set after attaching does not add
        /// a binding.
        /// </summary>
        public static readonly DependencyProperty SourceCommandProperty =
          DependencyProperty.Register("SourceCommand",
          typeof(ICommand), typeof(BindCommandBehavior), new FrameworkPropertyMetadata((ICommand)null));

        public ICommand SourceCommand
        {
            get { return (ICommand)GetValue(SourceCommandProperty); }
            set { SetValue(SourceCommandProperty, value); }
        }

        public static readonly DependencyProperty TargetCommandProperty =
          DependencyProperty.Register("TargetCommand",
          typeof(ICommand), typeof(BindCommandBehavior), new FrameworkPropertyMetadata((ICommand)null));

        public ICommand TargetCommand
        {
            get { return (ICommand)GetValue(TargetCommandProperty); }
            set { SetValue(TargetCommandProperty, value); }
        }

        protected override void OnAttached()
        {
            // Both commands must be set before attaching. SourceCommand is captured once, while
            // TargetCommand is read again on every call.
            if (SourceCommand != null && TargetCommand != null)
                AssociatedObject.CommandBindings.Add(
                    new CommandBinding(SourceCommand, (o, t) => TargetCommand.Execute(t.Parameter), (o, t) => t.CanExecute = TargetCommand.CanExecute(t.Parameter))
                    );

            base.OnAttached();
        }

    }
}
