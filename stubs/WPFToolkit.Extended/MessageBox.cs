// Stand-in for the Extended WPF Toolkit (WPFToolkit.Extended), written from the project's calls.
using System.Windows;

namespace Microsoft.Windows.Controls
{
    /// <summary>The toolkit's message box, shown here as WPF's own.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button);
        }
    }
}
