/*
 * A trigger that runs its attached actions whenever the button it is attached to is clicked. It
 * subscribes in OnAttached and unsubscribes in OnDetaching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Velrevio.Nui
{
    public class ButtonClickTrigger : TriggerBase<ButtonBase>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Click += AssociatedObject_Click;
        }

        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled keeps ordinary Click handlers on ancestors from seeing it.
            e.Handled = true;
            InvokeActions(null);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Click -= AssociatedObject_Click;
        }
    }
}
