/*
 * Selects all text in a TextBox whenever it gains keyboard focus, captures the mouse or gets a
 * left press. If focus is elsewhere, it focuses the box first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class FocusAllBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.GotKeyboardFocus += AssociatedObject_GotFocus;
            base.AssociatedObject.GotMouseCapture += AssociatedObject_GotFocus;
            base.AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_MouseDown;
        }

        private void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e)
        {
            FocusAll();
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            FocusAll();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            base.AssociatedObject.GotKeyboardFocus -= AssociatedObject_GotFocus;
            base.AssociatedObject.GotMouseCapture -= AssociatedObject_GotFocus;
            base.AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_MouseDown;
        }

        private void FocusAll()
        {
            // Focus is taken only when it is not already within, so a press inside a focused box
            // just reselects. SelectAll runs in every case, including after a mouse capture that
            // follows the press.
            if (!base.AssociatedObject.IsKeyboardFocusWithin)
                base.AssociatedObject.Focus();
            base.AssociatedObject.SelectAll();
        }
    }
}
