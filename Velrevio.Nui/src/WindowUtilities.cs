using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Velrevio.Nui
{
    /// <summary>
    /// Visual tree helpers: the window of an element, the presenter of a window's content, and
    /// searches up and down the visual tree.
    /// </summary>
    public static class WindowUtilities
    {
        /// <summary>Returns the window that hosts the element, or null when it is in none.</summary>
        public static Window GetWindow(DependencyObject element)
        {
            return element == null ? null : Window.GetWindow(element);
        }

        /// <summary>Returns the presenter of the window's content from the window's template.</summary>
        public static ContentPresenter GetContentPresenter(Window window)
        {
            if (window == null) return null;
            var presenters = GetVisualDescendants<ContentPresenter>(window);
            return presenters.FirstOrDefault(p => p.TemplatedParent == window) ?? presenters.FirstOrDefault();
        }

        /// <summary>Yields the visual descendants of type T, each parent before its children.</summary>
        public static IEnumerable<T> GetVisualDescendants<T>(DependencyObject element) where T : DependencyObject
        {
            if (!(element is Visual) && !(element is System.Windows.Media.Media3D.Visual3D)) yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T found) yield return found;
                foreach (var descendant in GetVisualDescendants<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>Finds the nearest visual ancestor of type T, the element itself excluded.</summary>
        public static bool TryGetFirstVisualParent<T>(DependencyObject element, out T parent) where T : DependencyObject
        {
            parent = null;
            while (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                element = VisualTreeHelper.GetParent(element);
                if (element is T found)
                {
                    parent = found;
                    return true;
                }
            }
            return false;
        }
    }
}
