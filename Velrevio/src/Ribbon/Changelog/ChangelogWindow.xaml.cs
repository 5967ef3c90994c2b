/*
 * Code-behind for the changelog dialog window. The constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Ribbon.Changelog
{
    public partial class ChangelogWindow : Window
    {
        public ChangelogWindow()
        {
            InitializeComponent();
        }
    }
}
