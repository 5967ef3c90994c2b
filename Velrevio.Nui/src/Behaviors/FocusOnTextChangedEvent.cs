/*
 * While a TextBox2's Text equals DefaultText, each text change, load, mouse press or touch focuses
 * the box if needed, selects all of its text and marks the event handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class FocusOnTextChangedEvent : Behavior<TextBox2>
    {
        public static readonly DependencyProperty DefaultTextProperty = DependencyProperty.Register("DefaultText", typeof(string), typeof(FocusOnTextChangedEvent), new FrameworkPropertyMetadata(null));
        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }
        protected override void OnAttached()
        {
            AssociatedObject.TextChanged += (o, e) => FocusTextBox(e);
            AssociatedObject.Loaded += (o, e) => FocusTextBox(e);
            AssociatedObject.MouseDown += (o, e) => FocusTextBox(e);
            // When the text matches, marking this tunnelling press handled keeps later handlers
            // that skip handled events, MouseDown included, from running.
            AssociatedObject.PreviewMouseDown += (o, e) => FocusTextBox(e);
            AssociatedObject.TouchDown += (o, e) => FocusTextBox(e);
            base.OnAttached();
        }

        private void FocusTextBox(RoutedEventArgs e)
        {
            var textBox = this.AssociatedObject;
            // The match is ordinal and case-sensitive; once the text differs from DefaultText,
            // none of the five events does anything.
            if (DefaultText != null && textBox != null && DefaultText.Equals(textBox.Text))
            {
                // Focus is moved only when it is not already within, so repeated events just
                // reselect.
                if (!textBox.IsKeyboardFocusWithin)
                {
                    this.AssociatedObject.Focus();
                    Keyboard.Focus(this.AssociatedObject);
                }
                textBox.SelectAll();

                //Evita dejar en handled=false y que provoque TextChanged infinitos
                e.Handled = true;
            }
        }
    }
}
