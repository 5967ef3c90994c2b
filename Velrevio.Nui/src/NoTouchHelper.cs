/*
 * Decides whether an element sits inside an interactive control that handles input itself.
 * Starting from the given element, it climbs logical parents, falling back to the templated parent
 * when there is none. It reports true as soon as it finds a button, check box, text box, radio
 * button, scroll bar, combo box or combo box item.
 */
namespace Velrevio.Nui {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public static class NoTouchHelper
    {
        private static bool IsIgnorant(FrameworkElement element)
        {
            if (element is Button) return true;
            if (element is CheckBox) return true;
            if (element is TextBox) return true;
            if (element is RadioButton) return true;
            if (element is ScrollBar) return true;

            if (element is ComboBox) return true;
            if (element is ComboBoxItem) return true;

            return false;
        }

        private static FrameworkElement GetTemplatedParent(FrameworkElement element)
        {
            while (element != null)
            {
                if (IsIgnorant(element))
                    return element;

                // A parent that is not a FrameworkElement becomes null and ends the climb.
                if (element.Parent != null)
                    element = element.Parent as FrameworkElement;
                else if (element.TemplatedParent != null)
                    element = element.TemplatedParent as FrameworkElement;
                else
                    element = null;
            }

            // Reached when the climb runs out, or at once for null or non-FrameworkElement input;
            // IsIgnorant then returns false for null.
            return null;
        }

        public static bool IsTouchIgnorant(object element)
        {
            var action = GetTemplatedParent(element as FrameworkElement);
            return IsIgnorant(action);
        }
    }
}
