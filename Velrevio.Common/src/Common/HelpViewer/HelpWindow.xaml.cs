/*
 * WPF window code-behind; each constructor chains to the parameterless one, which loads the
 * XAML-defined content.
 */
using System.Windows;

namespace Velrevio.Common.HelpViewer
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {
        public HelpWindow(int categoryId) : this()
        {
        }

        public HelpWindow()
        {
            InitializeComponent();
        }
    }
}
