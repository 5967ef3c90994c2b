using System.Windows;
using System.Windows.Media;

namespace Velrevio.Nui.Advanced
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Searches for parent that is type of T.
        /// </summary>
        /// <typeparam name="T">The parent object type.</typeparam>
        /// <param name="child">The child object.</param>
        /// <param name="parentName">The complete name of parent, can be null.</param>
        /// <returns>The parent object that is type of T.</returns>
        public static T TryFindParent<T>(this DependencyObject child, string parentName = "") where T : DependencyObject
        {
            var parentObject = child.GetParentObject();
            if (parentObject == null)
            {
                return null;
            }

            // A null or empty parentName accepts the first ancestor of type T. Otherwise its Name
            // must match exactly, case-sensitive.
            if (parentObject is T oT && 
                (string.IsNullOrEmpty(parentName) ||
                 (parentObject as FrameworkElement).Name.Equals(parentName)))
            {
                return oT;
            }
            // Climbs one level per call and returns null at the root.
            return parentObject.TryFindParent<T>(parentName);
        }

        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }

            // VisualTreeHelper.GetParent accepts only visuals, so content elements always return
            // from this branch.
            if (child is ContentElement contentElement)
            {
                var parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                {
                    return parent;
                }

                return (contentElement as FrameworkContentElement)?.Parent;
            }

            // The logical parent is preferred. Elements without one, such as template parts, fall
            // through to the visual parent.
            if (child is FrameworkElement frameworkElement)
            {
                var parent = frameworkElement.Parent;
                if (parent != null)
                {
                    return parent;
                }
            }

            return VisualTreeHelper.GetParent(child);
        }
    }
}
