/*
 * Keeps a TextEditor's document text and the bindable Text property in step in both directions.
 * While attached, each editor TextChanged copies the document text into Text. Setting Text, for
 * example from a binding, runs the static callback, which writes a non-null value into the
 * document only when it differs and then restores the caret.
 */
using System;
using System.Windows;
using ICSharpCode.AvalonEdit;
using System.Windows.Interactivity;

namespace Velrevio.TFS.ConfigEditor
{
    /// <summary>
    /// Exposes the editor's text as a bindable Text property that binds two-way by default.
    /// </summary>
    public sealed class AvalonEditBehavior : Behavior<TextEditor>
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(AvalonEditBehavior),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropertyChangedCallback));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // The same handler is removed in OnDetaching, so edits stop reaching Text once the
            // behavior is detached.
            if (AssociatedObject != null)
                AssociatedObject.TextChanged += AssociatedObjectOnTextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
                AssociatedObject.TextChanged -= AssociatedObjectOnTextChanged;
        }

        private void AssociatedObjectOnTextChanged(object sender, EventArgs eventArgs)
        {
            var textEditor = sender as TextEditor;
            if (textEditor != null)
            {
                // With no document, Text keeps its last value.
                if (textEditor.Document != null)
                    Text = textEditor.Document.Text;
            }
        }

        private static void PropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var behavior = dependencyObject as AvalonEditBehavior;

            // If no editor is attached, the new value is only stored on the property.
            if (behavior.AssociatedObject != null)
            {
                var editor = behavior.AssociatedObject;
                if (editor.Document != null)
                {
                    // Replacing Document.Text moves the caret, so the previous offset is put back.
                    var caretOffset = editor.CaretOffset;
                    // A null value leaves the editor text as it is.
                    if (dependencyPropertyChangedEventArgs.NewValue != null
                        && editor.Document.Text != dependencyPropertyChangedEventArgs.NewValue.ToString())
                    {
                        // This write raises TextChanged, which sets Text to the same string; the
                        // inequality check above prevents a second write back into the document.
                        editor.Document.Text = dependencyPropertyChangedEventArgs.NewValue.ToString();
                        editor.CaretOffset = caretOffset;
                    }
                }
            }
        }
    }
}
