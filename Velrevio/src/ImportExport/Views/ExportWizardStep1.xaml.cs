/*
 * Code-behind for a WPF UserControl whose constructor only calls InitializeComponent to load the
 * content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeOpenXml;
using Velrevio.ImportExport.ViewModels;

namespace Velrevio.ImportExport.Views
{
    /// <summary>
    /// Interaction logic for ExportWizardStep1.xaml
    /// </summary>
    public partial class ExportWizardStep1 : UserControl
    {
        public ExportWizardStep1()
        {
            InitializeComponent();
        }
    }
}
