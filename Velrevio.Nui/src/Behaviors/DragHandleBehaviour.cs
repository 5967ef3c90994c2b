/*
 * Runs a bound command with a null parameter from mouse moves over the attached element while the
 * left button is held.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class DragHandleBehaviour: Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(DragHandleBehaviour), new FrameworkPropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseMove += MouseMove;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseMove -= MouseMove;
        }

        private void MouseMove(object sender, MouseEventArgs e)
        {
            // This fires on every move event while the button is down, not once per press, so one
            // gesture can run the command many times.
            if (e.LeftButton == MouseButtonState.Pressed && Command != null)
                Command.Execute(null);
        }
    }
}
