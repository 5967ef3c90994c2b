/*
 * Shows a dialog for editing a task's story points and estimation, then saves them through
 * UpdateTaskCI. SetContext must supply the workspace context before ShowRemainingWorkDialog is
 * called. ShowRemainingWorkDialog looks the task up in that context, builds a fresh view model and
 * activates the single reused view in the loader region. Saving and cancelling both end in
 * HideRemainingWorksDialog, which deactivates the view and publishes PopupClosedEvent.
 */
using System;
using System.Linq;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.BoardModule.Commands;
using Velrevio.BoardModule.Events;
using Velrevio.Model;


namespace Velrevio.RemainingWorkDialog
{
    public class RemainingWorkDialogController
    {
        private readonly IRegionManager regionManager = null;
        private readonly IRegionService regionService = null;
        private readonly IEventAggregator eventAggregator = null;
        private const string AWAY_REGION = "LoaderRegion";
        IVelrevioWorkspaceContext workspaceContext = null;
        /// <summary>
        /// Created once with the controller; each dialog that is shown only swaps its DataContext.
        /// </summary>
        RemainingWorkDialogView view = new RemainingWorkDialogView();
        RemainingWorkDialogViewModel viewModel = null;
        bool isCurentWorkspace;
        Task task;

        public RemainingWorkDialogController(IRegionManager regionManager, IEventAggregator eventAggregator, IRegionService regionService)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.regionService = regionService;
        }


        public void Initialize()
        {
        }

        public void SetContext(IVelrevioWorkspaceContext workspaceContext, bool isCurrentWorkspace)
        {
            this.workspaceContext = workspaceContext;
            this.isCurentWorkspace = isCurrentWorkspace;
        }

        public void ShowRemainingWorkDialog(Guid taskId)
        {
            task = workspaceContext.MemoryContext.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).FirstOrDefault();
            // An unknown task id leaves the dialog hidden, with no notice.
            if (task == null)
                return;
            BuildViewModel();
            // Shown only when there is something to edit. If story points are null and there is no
            // estimation, both sides are 0 and nothing appears. Story points of 0 with an
            // estimation of 3 still show the dialog.
            if((viewModel.StoryPoints.HasValue && viewModel.StoryPoints.Value != 0) || viewModel.EstimationHoursInteger != 0)
            {
                view.DataContext = viewModel;
                regionService.ActivateView(view, AWAY_REGION);
            }
        }

        public void HideRemainingWorksDialog()
        {
            regionService.DeactivateView(view, AWAY_REGION);
            eventAggregator.GetEvent<PopupClosedEvent>().Publish(this);
        }

        public void BuildViewModel()
        {
            viewModel = new RemainingWorkDialogViewModel();
            viewModel.TaskName = task.Name;
            viewModel.CancelChangesCommand = new Command<object>(o => ExecuteCancelChangesCommand());
            viewModel.SaveChangesCommand = new Command<object>(o => ExecuteSaveChangesCommand());
            viewModel.StoryPoints = task.StoryPoints;
            // A missing estimation becomes 0 here; EstimationVisible records that it was missing,
            // and the save path relies on that flag.
            viewModel.EstimationHoursInteger = task.Estimation.HasValue ? task.Estimation.Value : 0;
            viewModel.EstimationVisible = task.Estimation.HasValue ;
            viewModel.StoryPointsVisible = task.StoryPoints.HasValue;
        }

        public void ExecuteCancelChangesCommand()
        {
            HideRemainingWorksDialog();
        }

        public void ExecuteSaveChangesCommand()
        {
            // The board id comes from the task's reference; with no reference the dialog closes
            // without saving.
            TaskReference taskReference = workspaceContext.MemoryContext.GetRepository<TaskReference>().Find(o => o.TaskId == task.Id).FirstOrDefault();
            if (taskReference == null) { HideRemainingWorksDialog(); return; }
            // Every task field is passed back unchanged except story points and estimation. When
            // the estimation was hidden, the task's own value is sent, so the 0 placeholder is
            // never written.
            new UpdateTaskCI(workspaceContext, eventAggregator).Do(taskReference.BoardId, task.Id, task.Name, task.Description, viewModel.StoryPoints, viewModel.EstimationVisible ? viewModel.EstimationHoursInteger : task.Estimation, task.Color, task.Alert, task.AssignedToId, task.CategoryId, task.IsComplete, task.DueDate, task.StartDate, task.EndDate, true);
            // UpdateTaskViewEvent is published only when SetContext marked this as the current
            // workspace.
            if(isCurentWorkspace)
                eventAggregator.GetEvent<UpdateTaskViewEvent>().Publish(task);
            HideRemainingWorksDialog();
        }

    }
}
