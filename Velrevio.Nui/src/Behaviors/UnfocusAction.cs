/*
 * Removes keyboard focus and the attached object's logical focus when the trigger fires.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class UnfocusAction : TriggerAction<DependencyObject>
    {
        protected override void Invoke(object parameter)
        {
            Keyboard.ClearFocus();

            var scope = FocusManager.GetFocusScope(AssociatedObject);
            // ClearFocus changes keyboard focus only, so the focus scope's focused element is
            // reset separately.
            if (scope != null) FocusManager.SetFocusedElement(scope, null);
        }
    }
}
