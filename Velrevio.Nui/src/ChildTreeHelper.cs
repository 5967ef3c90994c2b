using System.Linq;
using System.Windows;

namespace Velrevio.Nui
{
    /// <summary>Finds a named element among the visual descendants of an element.</summary>
    public static class ChildTreeHelper
    {
        /// <summary>Returns the first descendant, parents before children, whose Name is the given name, or null.</summary>
        public static FrameworkElement FindChild(DependencyObject parent, string name)
        {
            return WindowUtilities.GetVisualDescendants<FrameworkElement>(parent).FirstOrDefault(e => e.Name == name);
        }
    }
}
