/*
 * Trigger action that, when invoked, scrolls its associated element, treated as a
 * ZoomScrollViewer, to the bottom; it acts on AssociatedObject rather than on the action's Target.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Nui.Behaviors
{
    public class ScrollAction : System.Windows.Interactivity.TargetedTriggerAction<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }

        protected override void Invoke(object parameter)
        {
            if (this.AssociatedObject is UIElement)
            {
                var scrollViewer = this.AssociatedObject as ZoomScrollViewer;
                scrollViewer.ScrollToBottom();
            }
        }
    }
}
