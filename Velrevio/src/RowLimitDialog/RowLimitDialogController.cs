/*
 * Lets the user change a board row's limit in a dialog shown in the top layer region. Initialize
 * subscribes to WorkspaceOpenedEvent to remember the latest workspace context, and to
 * ShowRowLimitDialogEvent to open the dialog for a row id; SetContext can also set the context
 * directly. Each show builds a new view model and view. Saving or cancelling ends in
 * HideRowLimitDialog, which deactivates that view and publishes PopupClosedEvent.
 */
using System;
using System.Linq;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Model;
using Velrevio.Events;
using Velrevio.Model.Commands.BoardCommands;

namespace Velrevio.RowLimitDialog
{
    public class RowLimitDialogController
    {
        private readonly IRegionManager regionManager = null;
        private readonly IRegionService regionService = null;
        private readonly IEventAggregator eventAggregator = null;
        private const string AWAY_REGION = "TopLayerRegion";

        RowLimitDialogView view = null;

        // Reference to workspace context
        IVelrevioWorkspaceContext workspaceContext = null;
        RowLimitDialogViewModel viewModel = null;
        bool isCurentWorkspace;
        BoardRow row;

        public RowLimitDialogController(IRegionManager regionManager, IEventAggregator eventAggregator, IRegionService regionService)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.regionService = regionService;
        }


        public void Initialize()
        {
            // The most recently opened workspace replaces any context stored earlier, including
            // one given to SetContext.
            eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe(c => this.workspaceContext = c);
            eventAggregator.GetEvent<ShowRowLimitDialogEvent>().Subscribe(ShowRowLimitDialog);
        }

        public void SetContext(IVelrevioWorkspaceContext workspaceContext, bool isCurrentWorkspace)
        {
            this.workspaceContext = workspaceContext;
            this.isCurentWorkspace = isCurrentWorkspace;
        }

        public void ShowRowLimitDialog(Guid rowId)
        {
            // Requests that come before any workspace is known, or name a row id not in the
            // repository, are dropped silently.
            if (workspaceContext == null)
                return;
            row = workspaceContext.MemoryContext.GetRepository<BoardRow>().Find(t => t.Id.Equals(rowId)).FirstOrDefault();
            if (row == null)
                return;
            BuildViewModel();
            // A new view is made for each show; HideRowLimitDialog deactivates whichever view was
            // created last.
            view = new RowLimitDialogView { DataContext = this.viewModel };
            regionService.ActivateView(view, AWAY_REGION);
        }

        public void HideRowLimitDialog()
        {
            regionService.DeactivateView(view, AWAY_REGION);
            eventAggregator.GetEvent<PopupClosedEvent>().Publish(this);
        }

        public void BuildViewModel()
        {
            viewModel = new RowLimitDialogViewModel();
            viewModel.RowName = row.Name;
            viewModel.CancelChangesCommand = new Command<object>(o => ExecuteCancelChangesCommand());
            viewModel.SaveChangesCommand = new Command<object>(o => ExecuteSaveChangesCommand());
            viewModel.Limit = row.Limit;
        }

        public void ExecuteCancelChangesCommand()
        {
            HideRowLimitDialog();
        }

        public void ExecuteSaveChangesCommand()
        {
            // Every row field goes back unchanged except the limit taken from the dialog.
            new UpdateRowCI(workspaceContext, eventAggregator).Do(row.BoardId, row.Id, row.Name, row.StartDate, row.EndDate, viewModel.Limit, row.SyncId);
            // Records the limit change as an analytics event under Board/Row/ChangeLimit.
            eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Row/ChangeLimit" });
            HideRowLimitDialog();
        }
    }
}
