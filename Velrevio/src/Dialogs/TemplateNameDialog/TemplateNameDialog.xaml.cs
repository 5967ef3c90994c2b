/*
 * Code-behind for the template name dialog; it only loads the markup defined alongside it.
 */
using Velrevio.Common;
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Dialogs.TemplateNameDialog
{
    /// <summary>
    /// Interaction logic for TemplateNameDialog.xaml
    /// </summary>
    public partial class TemplateNameDialog : UserControl
    {
        public TemplateNameDialog()
        {
            InitializeComponent();
        }
    }
}
