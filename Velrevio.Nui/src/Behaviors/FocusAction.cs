using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    /// <summary>
    /// Controls focus of the element
    /// </summary>
    public class FocusAction : TargetedTriggerAction<DependencyObject>
    {
        bool invokeOnConnect = false;

        protected override void OnAttached()
        {
            base.OnAttached();
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
        /// <summary>
        /// Focuses the target if it is a visible UIElement without keyboard focus inside it;
        /// otherwise remembers the request.
        /// </summary>
        protected override void Invoke(Object parameter)
        {
            var elementWithFocus = Target as UIElement;
            if (elementWithFocus != null && elementWithFocus.Visibility == Visibility.Visible)
            {
                if (!elementWithFocus.IsKeyboardFocusWithin)
                    elementWithFocus.Focus();
                    
            }
            else // element with focus is not loded yet, so it's null, or not visible on UI
                // - waiting OnTarget chaged, and then call the Focus method
                invokeOnConnect = true;
        }
        /// <summary>
        /// A remembered request is retried once when the target changes; if the new target still
        /// cannot take focus, it is remembered again.
        /// </summary>
        protected override void OnTargetChanged(DependencyObject oldTarget, DependencyObject newTarget)
        {
            base.OnTargetChanged(oldTarget, newTarget);
            if (invokeOnConnect)
            {
                invokeOnConnect = false;
                Invoke(null);
            }
        }
    }
}
