/*
 * Trigger action that, when invoked, selects all text in its associated element, treated as a
 * TextBox2; it acts on AssociatedObject rather than on the action's Target.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Nui.Behaviors
{
    public class SelectTextAction : System.Windows.Interactivity.TargetedTriggerAction<UIElement>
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
                var textBox = this.AssociatedObject as TextBox2;
                textBox.SelectAll();  // Select all text
            }
        }
    }
}
