/*
 * Shows a dialog for choosing an import source by placing a new ChooseImportSourceDialog view,
 * bound to the supplied view model, into the top-layer region. The controller replaces the view
 * model's CancelCommand so that cancelling calls HideDialog. HideDialog removes that same view
 * from the region and publishes a PopupClosedEvent carrying the controller. The caller sets the
 * Outlook, file and project commands.
 */
namespace Velrevio.ImportExport.Dialogs
{    
    using System.Windows.Input;
    using Velrevio.Common.Events;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Velrevio.Model;
    
    using Velrevio.Common;

    public partial class ChooseImportSourceDialog : System.Windows.Controls.UserControl
    {
        public ChooseImportSourceDialog()
        {
            this.InitializeComponent();
        }
    }

    public class ChooseImportSourceDialogController
    {
        #region Public Methods 

        private readonly IRegionService regionService;
        private readonly IEventAggregator eventAggregator;
        private const string TOP_REGION = "TopLayerRegion";
        /// <summary>
        /// Holds the view created by the latest ShowImportSourceDialog call, because HideDialog
        /// must deactivate that same instance; a second Show replaces the reference to the first
        /// view.
        /// </summary>
        private ChooseImportSourceDialog view;

        public ChooseImportSourceDialogController(IEventAggregator eventAggregator, IRegionService regionService)
        {
            this.eventAggregator = eventAggregator;
            this.regionService = regionService;
        }

        public void ShowImportSourceDialog(ChooseImportSourceVM viewModel)
        {
            this.view = new ChooseImportSourceDialog();
            viewModel.CancelCommand = new DelegateCommand(HideDialog);
            this.view.DataContext = viewModel;
            this.regionService.ActivateView(view, TOP_REGION);
        }

        public void HideDialog()
        {
            this.regionService.DeactivateView(view, TOP_REGION);
            this.eventAggregator.GetEvent<PopupClosedEvent>().Publish(this);
        }

        #endregion
    }


    public class ChooseImportSourceVM
    {
        public ICommand CancelCommand { get; set; }
        public ICommand OutlookCommand { get; set; }
        public ICommand FileCommand { get; set; }
        public ICommand ProjectCommand { get; set; }
    }
}
