// Stand-in for ICSharpCode.AvalonEdit, written from the project's calls: a plain-text code editor
// on a TextBox (fixed-width font, tabs and returns accepted, no wrapping), its text also reachable
// through Document.
using System.Windows.Controls;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            Document = new Document.TextDocument(this);
            AcceptsReturn = true;
            AcceptsTab = true;
            TextWrapping = System.Windows.TextWrapping.NoWrap;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            FontFamily = new FontFamily("Consolas, Courier New");
        }

        public Document.TextDocument Document { get; }

        /// <summary>Offset of the caret in the text.</summary>
        public int CaretOffset
        {
            get => CaretIndex;
            set => CaretIndex = value;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>The text of an editor.</summary>
    public sealed class TextDocument
    {
        readonly TextEditor editor;

        internal TextDocument(TextEditor editor)
        {
            this.editor = editor;
        }

        public string Text
        {
            get => editor.Text;
            set => editor.Text = value;
        }
    }
}
