/*
 * Builds a grid of tracked time per task over the filter range; subclasses define the time columns
 * between the estimation and total columns. BuildViewModel creates a fresh view model and adds the
 * Estimation and Total headers, then lets BuildHeaders add the rest. It then walks each top-level
 * task and its descendants, and finally sums every column. BuildTask adds the estimation cell,
 * calls BuildCell once per subclass column, and inserts the total at index 1 so the cells line up
 * with the headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Data;
using Velrevio.Reports.GridViewModels;
using Velrevio.Reports.TimeReport.Views;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace Velrevio.Reports.TimeReport.TotalTimeReports
{
    public abstract class TotalTimeControllerBase
        : ReportControllerBase<TotalTimeReport, TotalTimeReportVM>
    {
        protected string _reportTitle;

        public TotalTimeControllerBase(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) : base(unity, eventAggregator, regionService, statisticsController)
        {
            CHART_REGION = RegionNames.TIME_REPORTS;
        }

        protected override TotalTimeReportVM BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            ViewModel = new TotalTimeReportVM
            {
                Rows = new List<GridRowVM<TimeSpan>>(),
                Headers = new List<GridCellVM<string>>(),
                Totals = new List<GridCellVM<TimeSpan>>()
            };

            ViewModel.FilterStartDate = reportFilterVM.FilterStartDate;
            ViewModel.FilterEndDate = reportFilterVM.FilterEndDate;
            ViewModel.ReportTitle = _reportTitle;

            if (this.categoryIds == null)
                this.categoryIds = new List<Guid>();

            // Only root tasks are selected here. Their descendants are reached through
            // BuildParentTask, so no task is listed twice.
            var tasks = _context.MemoryContext.GetRepository<TaskReference>()
                .Find(t => t.SectionRow != null && this.rowIds.Contains(t.SectionRow.RowId) && t.Task.ParentTask == null && GetStateForTask(t.Task)).Select(tr => tr.Task)
                .OrderBy(t => t.Name).ToList();
            
            // These two headers must come first, matching cell 0 (estimation) and cell 1 (total)
            // built in BuildTask.
            ViewModel.Headers.Add(new GridCellVM<string>(ResourceManager.Current.GetString("estimation_header")));
            ViewModel.Headers.Add(new GridCellVM<string>(ResourceManager.Current.GetString("TrackerPanel.TotalTime")));

            // BuildHeaders must add one header per cell that BuildCell produces, because BuildTask
            // loops Headers.Count minus 2 times.
            BuildHeaders(reportFilterVM.FilterStartDate, reportFilterVM.FilterEndDate);

            foreach (Task task in tasks)            
                BuildParentTask(task, reportFilterVM.FilterStartDate, reportFilterVM.FilterEndDate);            

            //calculate totals
            for (int i = 0; i < ViewModel.Headers.Count; i++)
                ViewModel.Totals.Add(new GridCellVM<TimeSpan>(TimeSpan.FromSeconds(ViewModel.Rows.Select(r => r.Cells[i].Value.TotalSeconds).Sum())));

            return ViewModel;
        }

        protected abstract void BuildHeaders(DateTime startDate, DateTime endDate);

        /// <summary>
        /// The root task gets no state check here because the query already applied GetStateForTask
        /// to it.
        /// </summary>
        protected void BuildParentTask(Task task, DateTime startDate, DateTime endDate)
        {
            BuildTask(task, startDate, endDate, true);            
            foreach(Task t in task.ChildTasks)
                BuildChildTask(t, startDate, endDate);            
        }

        protected void BuildChildTask(Task task, DateTime startDate, DateTime endDate)
        {
            // A child that fails the state check gets no row, but the recursion below still visits
            // its children, so a passing grandchild can still appear.
            if(GetStateForTask(task))
                BuildTask(task, startDate, endDate, false);

            foreach (Task t in task.ChildTasks)
                BuildChildTask(t, startDate, endDate);
        }

        protected void BuildTask(Task task, DateTime startDate, DateTime endDate, bool isParent)
        {
            GridRowVM<TimeSpan> row = new GridRowVM<TimeSpan>();
            row.IsSpecial = isParent;
            row.Header = task.Name;
            // Matches activities of this task whose end date falls within the filter range, both
            // ends included; only the date part is compared.
            IEnumerable<LoggedActivity> activities = _context.MemoryContext.GetRepository<LoggedActivity>()
                .Find(l => l.TaskId.Equals(task.Id) && l.EndTime.Date >= startDate.Date && l.EndTime.Date <= endDate.Date).ToList();

            // A task with no activity in range gets no row. For a parent, its children are still
            // processed by BuildParentTask.
            if (!activities.Any()) return;

            // Adds the activities found to the shared _loggedActivities list held by the base
            // class.
            _loggedActivities.AddRange(activities);
            
            //estimation column
            row.Cells.Add(new GridCellVM<TimeSpan>(task.EstimationTimeSpan));

            // The two fixed headers are skipped. For example, 7 day headers plus the 2 fixed ones
            // give 9, so BuildCell runs for indexes 0 to 6.
            for (int i = 0; i < ViewModel.Headers.Count - 2; i++)
                BuildCell(task, row, i, activities);
            
            //total column
            row.Cells.Insert(1, new GridCellVM<TimeSpan>(TimeSpan.FromSeconds(row.Cells.Skip(1).Sum(c => c.Value.TotalSeconds))));

            this.ViewModel.Rows.Add(row);
        }

        /// <summary>
        /// Each call must add exactly one cell to the row, or the cells shift out of line with the
        /// headers and the totals.
        /// </summary>
        protected abstract void BuildCell(Task task, GridRowVM<TimeSpan> row, int index, IEnumerable<LoggedActivity> activities);

    }
}
