/*
 * Code-behind for a MultiViewPanel that scrolls its sc element to the bottom once, during
 * construction.
 */
using System.Windows.Controls;
using Velrevio.Nui;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for CommentsPanel.xaml
    /// </summary>
    public partial class CommentsPanel : MultiViewPanel
    {
        public CommentsPanel()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, since sc is only assigned once the XAML content is
            // built.
            OnLoadScrollToBottom();
        }
        /// <summary>
        /// Public, so callers can repeat the scroll later.
        /// </summary>
        public void OnLoadScrollToBottom()
        {
            sc.ScrollToBottom();
        }
    }
}
