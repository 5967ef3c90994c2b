/*
 * Code-behind for a user control that does nothing beyond loading its markup in
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Velrevio.Common
{
    public partial class BackgroundView : UserControl
    {
        public BackgroundView()
        {
            InitializeComponent();
        }
    }
}
