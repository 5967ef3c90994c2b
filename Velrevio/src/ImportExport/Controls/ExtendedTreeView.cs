/*
 * A TreeView that copies each non-null selection into the SelectedItem_ dependency property, so
 * bindings can read the selected item. The setter only stores a value. It does not change which
 * node the tree shows as selected.
 */
using System.Windows;
using System.Windows.Controls;


namespace Velrevio.ImportExport.Controls
{
    public class ExtendedTreeView : TreeView
    {
        public ExtendedTreeView()
        {
            this.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(ExtendedTreeView_SelectedItemChanged);
        }

        private void ExtendedTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // When the selection clears to null, SelectedItem_ keeps the last item rather than
            // being reset.
            if (this.SelectedItem != null)
                this.SetValue(ExtendedTreeView.SelectedItem_Property, this.SelectedItem);
        }

        public object SelectedItem_
        {
            get { return this.GetValue(ExtendedTreeView.SelectedItem_Property); }
            set { this.SetValue(ExtendedTreeView.SelectedItem_Property, value); }
        }

        public static readonly DependencyProperty SelectedItem_Property = DependencyProperty.Register("SelectedItem_", typeof(object), typeof(ExtendedTreeView), new UIPropertyMetadata(null));


    }
}
