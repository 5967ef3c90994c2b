/*
 * Closes the window containing the associated element when the action is invoked, and does nothing
 * when WindowUtilities.GetWindow returns null.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class CloseWindowAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            Window parentWindow = WindowUtilities.GetWindow(base.AssociatedObject);
            if (parentWindow != null)
                parentWindow.Close();
        }
    }
}
