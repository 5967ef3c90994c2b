using System.Windows;

namespace Velrevio.Nui
{
    public static class VisibilityHelper
    {
        /// <summary>True when the element is shown and at least part of it lies inside the window's client area.</summary>
        public static bool IsUserVisible(FrameworkElement element, Window window)
        {
            if (element == null || window == null || !element.IsVisible || !window.IsAncestorOf(element))
                return false;
            Rect bounds = element.TransformToAncestor(window).TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
            return new Rect(0, 0, window.ActualWidth, window.ActualHeight).IntersectsWith(bounds);
        }
    }
}
