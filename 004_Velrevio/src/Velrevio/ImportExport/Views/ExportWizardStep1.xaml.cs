using System.Windows;
using System.Windows.Controls;
using OfficeOpenXml;
using Velrevio.ImportExport.ViewModels;
using Velrevio.Model.Managers;
using Velrevio.Model.XMLSerialization;
using Velrevio.ImportExport.Controllers;
using Velrevio.Model.Environment;
using EylSerializers = Velrevio.Model.XMLSerialization.EylSerializers;
using Velrevio.Model.ExcelDataHelper;
using Velrevio.Model.ViewModels.Common.Entities;
using Velrevio.Model.ViewModels.Common.Entities.XMLModels;
using Velrevio.Model.Constants;
using Velrevio.Model.XMLSerialization.EylSerializers;

namespace Velrevio.ImportExport.Views
{
    /// <summary>
    /// Interaction logic for ExportWizardStep1.xaml
    /// </summary>
    public partial class ExportWizardStep1 : UserControl
    {
        /// <summary>
        /// This only loads the XAML. The page is an empty grid named root and has no logic of its
        /// own.
        /// </summary>
        public ExportWizardStep1()
        {
            InitializeComponent();
        }
    }
}
