/*
 * When the associated element loads, finds its window and adds a CommandBinding there that routes
 * SourceCommand to TargetCommand, with TargetCommand.CanExecute deciding availability.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Velrevio.Nui.Behaviors
{
    public class BindWindowCommandBehavior : BindCommandBehavior
    {
        protected override void OnAttached()
        {
            base.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            var window = GetWindow();
            if (window == null) return;
            if (TargetCommand == null) return;

            window.CommandBindings.Add(new CommandBinding(SourceCommand, (o, t) => TargetCommand.Execute(t), (o, t) => t.CanExecute = TargetCommand.CanExecute(t)));
            // The handler is removed only after a binding is added, so a load with no window or no
            // TargetCommand is tried again on the next Loaded.
            base.AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        private Window GetWindow()
        {
            Window window = Window.GetWindow(base.AssociatedObject);
            // If Window.GetWindow finds nothing, walks up the visual parents until one of them is
            // a Window.
            for (DependencyObject obj = base.AssociatedObject; window == null && obj != null; obj = VisualTreeHelper.GetParent(obj), window = obj as Window) ;
            return window;
        }
    }
}
