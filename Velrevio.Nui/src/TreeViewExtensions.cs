using System.Windows.Controls;

namespace Velrevio.Nui
{
    public static class TreeViewExtensions
    {
        /// <summary>Returns the generated TreeViewItem of the item at any depth of the tree, or null.</summary>
        public static TreeViewItem ContainerFromItem(this TreeView treeView, object item)
        {
            return FindContainer(treeView, item);
        }

        private static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem container)
                return container;
            foreach (var child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem childContainer)
                {
                    var found = FindContainer(childContainer, item);
                    if (found != null) return found;
                }
            }
            return null;
        }

        /// <summary>The number of TreeViewItems above the item: 0 for a root item.</summary>
        public static int GetDepth(this TreeViewItem item)
        {
            int depth = 0;
            for (var parent = ItemsControl.ItemsControlFromItemContainer(item); parent is TreeViewItem; parent = ItemsControl.ItemsControlFromItemContainer(parent))
                depth++;
            return depth;
        }
    }
}
