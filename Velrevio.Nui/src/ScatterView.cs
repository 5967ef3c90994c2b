/*
 * An ItemsControl that lays items out on a ScatterCanvas and wraps each in a ScatterViewItem; an
 * item that already is a ScatterViewItem serves as its own container. When the control shrinks,
 * movable items are pulled back into bounds, and Activate and Deactivate toggle an item
 * container's IsActive.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Nui
{

    public class ScatterView : ItemsControl
    {
        /// <summary>
        /// Builds the ScatterCanvas panel template in code and seals it before it becomes this
        /// type's default ItemsPanel; a single instance can still set its own panel.
        /// </summary>
        static ScatterView()
        {
            var factory = new FrameworkElementFactory(typeof(ScatterCanvas));
            var template = new ItemsPanelTemplate(factory);
            template.Seal();
            
            ItemsPanelProperty.OverrideMetadata(typeof(ScatterView), new FrameworkPropertyMetadata(template));
        }
        
        
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ScatterViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ScatterViewItem;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Runs only when a dimension shrinks; growing leaves items where they are.
            if (sizeInfo.NewSize.Width < sizeInfo.PreviousSize.Width || sizeInfo.NewSize.Height < sizeInfo.PreviousSize.Height)
            {
                foreach (var item in Items)
                {
                    // Items without a generated container get null here and are skipped, as are
                    // items that cannot move.
                    if (ItemContainerGenerator.ContainerFromItem(item) is ScatterViewItem svi && svi.CanMove)
                        svi.BringIntoBounds();
                }
            }
        }

        /// <summary>
        /// Does nothing when the item has no ScatterViewItem container.
        /// </summary>
        public void Activate(object item)
        {
            if (ItemContainerGenerator.ContainerFromItem(item) is ScatterViewItem svi)
                svi.IsActive = true;
        }

        public void Deactivate(object item)
        {
            if (ItemContainerGenerator.ContainerFromItem(item) is ScatterViewItem svi)
                svi.IsActive = false;
        }

    }
}
