/*
 * Opens a dialog that lists tasks between a from and a to label, and lets the user jump from a
 * listed task to that task on the board. Views are shown and hidden through the region service in
 * the dialog layer, and the view model is set as the data context before activation. Jumping
 * closes the dialog and switches the main view model to the board tab. Half a second later, on a
 * background task, it publishes an event carrying the task id.
 */
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.ImportExport.ViewModels;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;

namespace Velrevio.Dialogs.ReportLogDialog
{
    public class ReportLogController
    {
        private readonly IRegionService _regionService;
        private readonly IUnityContainer _unity;
        private readonly IEventAggregator _eventAggregator;

        public void ShowWorkflowMovelogs(List<TaskVM> tasks, string from, string to)
        {
            WorkflowMovelogsView wmView = new WorkflowMovelogsView();
            WorkflowMoveLogsVM wmViewModel = new WorkflowMoveLogsVM();

            // Each task gets its own command tied to this dialog instance. The command can only
            // execute when the task has an id, and the later read of taskId.Value depends on that
            // guard.
            tasks.Do(t => t.ShowTaskOnBoardCommand = new DelegateCommand(() => ExecuteShowTaskOnBoard(t.TaskId, wmView), ()=> t.TaskId.HasValue));

            wmViewModel.Tasks = tasks;
            wmViewModel.From = from;
            wmViewModel.To = to;
            wmViewModel.CloseCommand = new DelegateCommand(() => ExecuteCloseDialog(wmView));

            ShowDialog(wmView, wmViewModel);

        }

        public ReportLogController( IRegionService regionService, IUnityContainer unity, IEventAggregator eventAggregator)
        {
            _regionService = regionService;
            _unity = unity;
            _eventAggregator = eventAggregator;
        }

        private void ShowDialog(UserControl view, object viewModel)
        {
            view.DataContext = viewModel;
            _regionService.ActivateView(view, RegionNames.DIALOG_LAYER);
        }

        private void ExecuteCloseDialog(UserControl view)
        {
            _regionService.DeactivateView(view, RegionNames.DIALOG_LAYER);
        }

        private void ExecuteShowTaskOnBoard(Guid? taskId, UserControl view)
        {
            // The dialog is deactivated before the board tab is selected and the task event is
            // published.
            ExecuteCloseDialog(view);
            ShowTaskLink(taskId);
        }

        private void ShowTaskLink(Guid? taskId)
        {
            VelrevioController controller = _unity.Resolve<VelrevioController>();
            controller.ViewModel.IsBoardTabSelected = true;
            System.Windows.Input.Keyboard.ClearFocus();
            Task.Factory.StartNew(() =>
            {
                // Runs on a thread-pool task, so the UI thread is not blocked while waiting, and
                // the publish happens off the UI thread after the tab switch above.
                Thread.Sleep(500);
                _eventAggregator.GetEvent<ActivateTaskEvent>().Publish(taskId.Value);
            });
        }
    }
}
