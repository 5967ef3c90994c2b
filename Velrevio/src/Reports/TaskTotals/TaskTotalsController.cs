/*
 * Builds the task totals grid: one row per task with five TimeSpan cells, then per-column totals
 * and averages. BuildViewModel clears the lists and stores the filter. BuildRows gathers tasks
 * referenced from the selected rows, removes duplicates, sorts them by name and hands each to
 * BuildRowVM, which can drop it under the filter flags. Totals and averages read cells by position
 * 0 to 4, so they rely on BuildRowVM adding exactly five cells in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Data;
using Velrevio.Reports.GridViewModels;
using Velrevio.Reports.Queries;
using Velrevio.Reports.TaskTotals.ViewModels;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace Velrevio.Reports.TaskTotals
{
    public class TaskTotalsController : ReportControllerBase<TaskTotalsView, TaskTotalsVM>
    {
        protected const double CHART_HEIGHT = 400;
        
        public TaskTotalsController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) : base(unity, eventAggregator, regionService, statisticsController)
        {
            CHART_REGION = RegionNames.TASK_TOTALS_REGION;
        }

        protected override TaskTotalsVM BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            // The view model instance is kept between builds, but its lists are replaced below so
            // rows from an earlier build do not pile up.
            if (ViewModel == null)
                ViewModel = new TaskTotalsVM();

            ViewModel.Rows = new List<GridRowVM<TimeSpan>>();
            ViewModel.Averages = new List<GridCellVM<TimeSpan>>();
            ViewModel.Totals = new List<GridCellVM<TimeSpan>>();
            ViewModel.FilterStartDate = reportFilterVM.FilterStartDate;
            ViewModel.FilterEndDate = reportFilterVM.FilterEndDate;
            // BuildRowVM reads the filter flags and dates from this field, so it must be set
            // before BuildRows runs.
            _reportFilterViewModel = reportFilterVM;

            BuildRows();
            // Average throws on an empty sequence, so totals and averages are built only when rows
            // exist; otherwise both lists stay empty.
            if (ViewModel.Rows.Any())
            {
                BuildTotals();
                BuildAverages();
            }

            return ViewModel;
        }

        private void BuildRows()
        {
            List<TaskReference> tasks = new List<TaskReference>();
            // Keeps references that sit in one of the selected section rows and whose task passes
            // GetStateForTask.
            tasks = _context.MemoryContext.GetRepository<TaskReference>()
                .Find(t => t.SectionRow != null && this.rowIds.Contains(t.SectionRow.RowId) && GetStateForTask(t.Task)).ToList();

            List<Task> allTaskList = new List<Task>();

            // Fills allTaskList from the referenced tasks, starting with an empty id list.
            StatisticsUtilityMethods.CollectTaskIds(tasks.Select(t => t.Task), new List<Guid>(), allTaskList);

            // Distinct uses the default equality comparer for Task, so a task reached more than
            // once appears in one row only.
            allTaskList = allTaskList.Distinct().OrderBy(t => t.Name).ToList();

            foreach (Task task in allTaskList)
            {
                GridRowVM<TimeSpan> rowVM = BuildRowVM(task);
                if(rowVM != null)
                    ViewModel.Rows.Add(rowVM);
            }

        }

        private GridRowVM<TimeSpan> BuildRowVM(Task task)
        {
            // With the only-with-estimation filter, tasks whose estimation is missing or zero get
            // no row.
            if (_reportFilterViewModel.IsOnlyWithEstimation && (!task.Estimation.HasValue || task.Estimation.Value == 0))
                return null;
            else
            {
                // Estimation is in hours, since it is compared with TotalHours and turned into a
                // TimeSpan with FromHours. A missing estimation counts as 0.
                var estimation = task.Estimation.HasValue ? task.Estimation.Value : 0;
                var trackedTime = TrackedTimeQueries.GetTrackedTimeForTask(task.Id, _context.MemoryContext, _reportFilterViewModel.FilterStartDate, _reportFilterViewModel.FilterEndDate);

                // With the only-underestimated filter, a row is kept only when tracked time is
                // above the estimation. For example, with an estimation of 4, tracking 5h keeps
                // the row, while tracking 3h or 0h drops it.
                if ((trackedTime.TotalSeconds == 0 || trackedTime.TotalHours <= estimation) && _reportFilterViewModel.IsOnlyUderestimated)
                    return null;
                else
                {
                    // Blocked time is queried with the filter dates cut to midnight, while lead
                    // and cycle time get the dates as given.
                    var blockedTime = LeadCycleQueries.GetBlockedTimeForTask(task.Id, this._context.MemoryContext, _reportFilterViewModel.FilterStartDate.Date, _reportFilterViewModel.FilterEndDate.Date);                        
                    TimeSpan leadTime = LeadCycleQueries.GetLeadTimeForTask(task.Id, this._currentBoard, this._context.MemoryContext, _reportFilterViewModel.FilterStartDate, _reportFilterViewModel.FilterEndDate, false);
                    TimeSpan cycleTime = LeadCycleQueries.GetCycleTimeForTask(task.Id, this._currentBoard, this._context.MemoryContext, _reportFilterViewModel.FilterStartDate, _reportFilterViewModel.FilterEndDate, false);
                    GridRowVM<TimeSpan> rowVM = new GridRowVM<TimeSpan>();

                    // The cells go in this order: 0 estimation, 1 tracked, 2 cycle, 3 lead, 4
                    // blocked. BuildTotals and BuildAverages depend on it.
                    rowVM.Header = task.Name;
                    rowVM.Cells.Add(new GridCellVM<TimeSpan>(TimeSpan.FromHours(estimation)));
                    rowVM.Cells.Add(new GridCellVM<TimeSpan>(trackedTime));
                    rowVM.Cells.Add(new GridCellVM<TimeSpan>(cycleTime));
                    rowVM.Cells.Add(new GridCellVM<TimeSpan>(leadTime));
                    rowVM.Cells.Add(new GridCellVM<TimeSpan>(blockedTime));

                    return rowVM;
                }
            }
        }

        private void BuildTotals()
        {
            // Sums each column in seconds. For example, tracked cells of 1h30 and 2h give a total
            // of 3h30.
            for (int i = 0; i < 5; i++)
                ViewModel.Totals.Add(new GridCellVM<TimeSpan>(TimeSpan.FromSeconds(ViewModel.Rows.Sum(r => r.Cells[i].Value.TotalSeconds))));
        }

        private void BuildAverages()
        {
            // Averages over all rows, zero cells included. For example, blocked cells of 2h and 0
            // give 1h.
            for (int i = 0; i < 5; i++)
                ViewModel.Averages.Add(new GridCellVM<TimeSpan>(TimeSpan.FromSeconds(ViewModel.Rows.Average(r => r.Cells[i].Value.TotalSeconds))));
        }
    }
}
