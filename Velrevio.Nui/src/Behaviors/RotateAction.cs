/*
 * Forwards a trigger to the bound Command. The command parameter is the element the action is
 * attached to, not the trigger's parameter, and Execute runs only when CanExecute accepts that
 * element.
 */
namespace Velrevio.Nui.Behaviors {
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    public class RotateAction : TriggerAction<FrameworkElement> {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(RotateAction), new FrameworkPropertyMetadata(null));

        public ICommand Command {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        protected override void Invoke(object parameter) {
            var fwe = this.AssociatedObject;
            if (this.Command.CanExecute(fwe)) this.Command.Execute(fwe);
        }
    }
}
