/*
 * Each time a TextBox's visibility changes, focuses it and selects all of its text, but only while
 * its Text still equals DefaultText. Despite the name, loading itself plays no part.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class FocusOnLoadBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty DefaultTextProperty = DependencyProperty.Register("DefaultText", typeof(string), typeof(FocusOnLoadBehavior), new FrameworkPropertyMetadata(null));
        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }

        protected override void OnAttached()
        {
            base.AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
            base.OnAttached();
        }

        private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = base.AssociatedObject as TextBox;
            // Equals here is ordinal and case-sensitive: a DefaultText of "Search" matches Text
            // "Search" but not "search". A null DefaultText, or an element that is not a TextBox,
            // does nothing. The check runs when the box is hidden as well as when it is shown.
            if (DefaultText != null && textBox != null && DefaultText.Equals(textBox.Text))
            {
                base.AssociatedObject.Focus();
                Keyboard.Focus(base.AssociatedObject);
                textBox.CaretIndex = 0;
                textBox.SelectAll();
            }
        }
    }
}
