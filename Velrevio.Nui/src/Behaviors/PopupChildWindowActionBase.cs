/*
 * Turns an interaction request into a modal child window. The derived class builds the window from
 * the request context. This class makes the associated element's window its owner, shows it as a
 * dialog, and runs the request callback once it closes.
 */
namespace Velrevio.Nui.Behaviors {
    using System;
    using System.Windows;
    using System.Windows.Interactivity;

    public abstract class PopupChildWindowActionBase : TriggerAction<FrameworkElement> {
        protected abstract Window GetChildWindow(object context);

        protected override void Invoke(object parameter) {
            var args = parameter as InteractionRequestedEventArgs;
            if (args == null) return;

            var childWindow = GetChildWindow(args.Context);
            var callback = args.Callback;
            EventHandler handler = null;
            // The handler removes itself before calling back, so the callback runs a single time
            // per shown window.
            handler = (o, e) => {
                childWindow.Closed -= handler;
                callback();
            };

            childWindow.Closed += handler;
            childWindow.Owner = WindowUtilities.GetWindow(this.AssociatedObject);

            childWindow.ShowDialog();
        }
    }
}
