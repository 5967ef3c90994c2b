/*
 * Exposes a TreeView's selection as a two-way bindable SelectedItem. The tree's
 * SelectedItemChanged event copies each new selection into the property. A value set from a
 * binding selects the item only when that value is itself a TreeViewItem.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class BindableSelectedItemBehavior : Behavior<TreeView>
    {
        #region SelectedItem Property

        /// <summary>
        /// Binds two-way by default, so a plain binding in markup carries tree selections back to
        /// the source.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(BindableSelectedItemBehavior),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                              OnSelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Data items that are not TreeViewItem containers are ignored, so setting one from the
            // source leaves the tree's selection unchanged.
            var item = e.NewValue as TreeViewItem;
            if (item != null)
            {
                item.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
        }

        #endregion //SelectedItem Property

        #region Event Wireups

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectedItemChanged += this.OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Skips the unhook when no tree is attached.
            if (this.AssociatedObject != null)
            {
                this.AssociatedObject.SelectedItemChanged -= this.OnTreeViewSelectedItemChanged;
            }
        }

        void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.SelectedItem = e.NewValue;
        }

        #endregion //Event Wireups
    }
}
