/*
 * Builds the lead/cycle grid for the current board. It makes one column per lane, grouped under
 * its section, and one row per task that has a qualifying move log in the filter's date range.
 * Each row holds the time spent in each lane plus lead, cycle and blocked sums, and the grid adds
 * a totals row and an averages row. BuildViewModel sets the order: headers first, then rows, then
 * totals and averages. The row cells, the flattened column list and the totals and averages lists
 * all share one index order, and Redraw relies on it when a column's selection is toggled.
 */
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Utils;
using Velrevio.Reports.LeadCycleGrid.ViewModels;
using Velrevio.Reports.Queries;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Reports.LeadCycleGrid
{
    public class LeadCycleGridController : ReportControllerBase<LeadCycleGridView, LeadCycleGridVM>
    {
        protected const double CHART_HEIGHT = 400;

        public LeadCycleGridController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) : base(unity, eventAggregator, regionService, statisticsController)
        {
            // Points the base class's chart region at the lead/cycle grid region.
            CHART_REGION = RegionNames.LEAD_CYCLE_GRID;
        }

        protected override LeadCycleGridVM BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            // The same view model instance is reused on later rebuilds, but every list is replaced
            // below, so nothing from a previous filter carries over.
            if (ViewModel == null)
                ViewModel = new LeadCycleGridVM();

            ViewModel.Sections = new List<LeadCycleGridSectionVM>();
            ViewModel.Averages = new List<CellVM>();
            ViewModel.Rows = new List<LeadCycleGridRowVM>();
            ViewModel.Totals = new List<CellVM>();
            ViewModel.FilterEndDate = reportFilterVM.FilterEndDate;
            ViewModel.FilterStartDate = reportFilterVM.FilterStartDate;
            // Stored so BuildRows and BuildRowVM can read the filter dates and flags from it.
            _reportFilterViewModel = reportFilterVM;

            // Headers must be built before rows, because BuildRowVM reads ViewModel.Sections to
            // decide which cells count toward cycle time.
            var columnIds = BuildColumnHeaders();
            BuildRows(columnIds);
            // With no rows the totals and averages stay empty, and skipping them also keeps
            // BuildAverages from dividing by a zero row count.
            if (ViewModel.Rows.Any())
            {
                BuildTotals(columnIds);
                BuildAverages(columnIds);
            }

            return ViewModel;
        }

        private IList<Guid> BuildColumnHeaders()
        {
            // The lanes in WIP, used only to flag cycle columns; the list this method returns is a
            // different one.
            IList<Guid> columnIds = _currentBoard.GetLanesInWipIds().ToList();
            LeadCycleGridSectionVM sectionVM;

            foreach (var section in _currentBoard.OrderedSections)
            {
                sectionVM = new LeadCycleGridSectionVM {Header = section.Name};
                sectionVM.Columns = new List<LeadCycleGridColumnVM>();
                foreach (var lane in section.OrderedLanes)
                {
                    // Every lane counts toward lead time, but only WIP lanes count toward cycle
                    // time. Redraw is passed in so that unticking a column recomputes the grid.
                    sectionVM.Columns.Add(new LeadCycleGridColumnVM(Redraw) {Header = lane.Name, IsLead = true, IsCycle = columnIds.Contains(lane.Id)});
                }
                ViewModel.Sections.Add(sectionVM);
            }

            // All lanes flattened in section-then-lane order, the same order as the columns added
            // above, so index i names the same lane in both.
            IList<Guid> lanesIds = _currentBoard.OrderedSections.SelectMany(s => s.OrderedLanes).Select(c => c.Id).ToList();

            return lanesIds;
        }

        private void BuildRows(IList<Guid> columnIds)
        {
            // Keeps move logs on the current board whose date part falls within the filter dates
            // (both ends inclusive), that move into or out of a row listed in rowIds, and that
            // GetStateForMoveLog accepts.
            List<TaskMoveLog> moveLogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(tl => tl.BoardId.Equals(_currentBoardId)
                                    && tl.Date.Date >= _reportFilterViewModel.FilterStartDate.Date && tl.Date.Date <= _reportFilterViewModel.FilterEndDate.Date
                                    && ((tl.RowToId.HasValue && rowIds.Contains(tl.RowToId.Value)) || (tl.RowFromId.HasValue && rowIds.Contains(tl.RowFromId.Value)))
                                    && GetStateForMoveLog(tl)).ToList();
            // A task moved several times still yields one row.
            List<Guid> taskIds = moveLogs.Select(t => t.TaskId).Distinct().ToList();

            foreach (var taskId in taskIds)
            {
                var row = BuildRowVM(taskId, columnIds, moveLogs);
                // BuildRowVM returns null for skipped tasks. With the underestimated filter on, a
                // task with a 2 h estimation and a 3 h cycle time is kept, while one with a 3 h
                // estimation is dropped.
                if (row != null && (!_reportFilterViewModel.IsOnlyUderestimated || row.Estimation.TotalSeconds < row.CycleTime.TotalSeconds))
                    ViewModel.Rows.Add(row);
            }
            // Rows are sorted by task name, whatever the order of the move logs.
            ViewModel.Rows = ViewModel.Rows.OrderBy(r => r.TaskName).ToList();
        }

        /// <summary>
        /// Totals layout: index 0 is estimation, then one entry per lane in column order, then
        /// cycle, lead and blocked time. With 3 lanes that makes 7 entries, with cycle at 4, lead
        /// at 5 and blocked at 6. Sums are taken in hours as doubles and converted back to
        /// TimeSpan.
        /// </summary>
        private void BuildTotals(IEnumerable<Guid> columnIds)
        {
            ViewModel.Totals.Add(new CellVM {Value = TimeSpan.FromHours(ViewModel.Rows.Sum(r => r.Estimation.TotalHours))});
            for (int i = 0; i < columnIds.Count(); i++)
                ViewModel.Totals.Add(new CellVM {Value = TimeSpan.FromHours(ViewModel.Rows.Sum(r => r.Cells[i].Value.TotalHours))});
            
            ViewModel.Totals.Add(new CellVM {Value = TimeSpan.FromHours(ViewModel.Rows.Sum(r => r.CycleTime.TotalHours))});
            ViewModel.Totals.Add(new CellVM {Value = TimeSpan.FromHours(ViewModel.Rows.Sum(r => r.LeadTime.TotalHours))});
            ViewModel.Totals.Add(new CellVM {Value = TimeSpan.FromHours(ViewModel.Rows.Sum(r => r.BlockedTime.TotalHours))});
        }

        private void BuildAverages(IEnumerable<Guid> columnIds)
        {
            // One average per total, in the same order, each equal to the total divided by the row
            // count; for example, 10 h over 4 rows gives 2.5 h.
            for (int i = 0; i < ViewModel.Totals.Count; i++)
                ViewModel.Averages.Add(new CellVM {Value = TimeSpan.FromHours(ViewModel.Totals[i].Value.TotalHours / ViewModel.Rows.Count)});
        }

        /// <summary>
        /// Returns null if the task is not found, or if it has no estimation while the filter
        /// requires one; otherwise a missing estimation shows as zero.
        /// </summary>
        private LeadCycleGridRowVM BuildRowVM(Guid taskId, IList<Guid> columnIds, IEnumerable<TaskMoveLog> moveLogs)
        {
            LeadCycleGridRowVM row = new LeadCycleGridRowVM();
            row.Cells = new List<CellVM>();
            var columns = ViewModel.Sections.SelectMany(s => s.Columns).ToList();

            row.TaskName = BoardStructureQueries.GetTaskName(_context.MemoryContext, taskId);
            Model.Task task = BoardStructureQueries.GetTask(_context.MemoryContext, taskId);
            if (task == null || !task.Estimation.HasValue && _reportFilterViewModel.IsOnlyWithEstimation)
                return null;
            row.Estimation = TimeSpan.FromHours(task.Estimation.HasValue ? task.Estimation.Value : 0);
            for (int i = 0; i < columnIds.Count(); i++)
            {
                var laneId = columnIds[i];
                // Item1 becomes the cell value and is added to lead time; Item2 becomes both the
                // cell's and the row's blocked time.
                var time = LeadCycleQueries.GetTaskTimeInColumn(_context.MemoryContext, taskId, _currentBoardId, laneId, _reportFilterViewModel.FilterStartDate, _reportFilterViewModel.FilterEndDate, rowIds, null);
                CellVM cellVM = new CellVM() {Value = time.Item1};
                row.Cells.Add(cellVM);
                row.BlockedTime += time.Item2;
                cellVM.BlockedTime = time.Item2;
                row.LeadTime += time.Item1;
                // columns[i] and columnIds[i] name the same lane because both follow
                // section-then-lane order.
                if (columns[i].IsCycle)
                {
                    row.CycleTime += time.Item1;
                    cellVM.IsCycle = true;
                }
            }

            return row;
        }

        /// <summary>
        /// Called from a column's IsSelected setter. With no rows the totals and averages lists are
        /// empty, so the method returns before indexing them.
        /// </summary>
        private void Redraw()
        {
            if (ViewModel.Rows.Count == 0)
                return;

            var cycleColumns = ViewModel.Sections.SelectMany(s => s.Columns).ToList();
            for (int i = 0; i < cycleColumns.Count; i++)
            {
                bool isSelected = cycleColumns[i].IsSelected;
                foreach (var row in ViewModel.Rows)
                {
                    row.Cells[i].IsSelected = isSelected;
                }
                // Totals and averages are offset by one because index 0 holds the estimation.
                ViewModel.Averages[i + 1].IsSelected = isSelected;
                ViewModel.Totals[i + 1].IsSelected = isSelected;
            }
            // Cycle, lead and blocked time are recomputed from selected cells only; estimation and
            // the per-lane totals keep the values they were built with.
            foreach (var row in ViewModel.Rows)
            {
                row.CycleTime = TimeSpan.FromHours(row.Cells.Where(c => c.IsSelected && c.IsCycle).Sum(r => r.Value.TotalHours));
                row.LeadTime = TimeSpan.FromHours(row.Cells.Where(c => c.IsSelected).Sum(r => r.Value.TotalHours));
                row.BlockedTime = TimeSpan.FromHours(row.Cells.Where(c => c.IsSelected).Sum(r => r.BlockedTime.TotalHours));
            }

            // The last three entries are cycle, lead and blocked, in the order BuildTotals
            // appended them; with 3 lanes the count is 7 and blocked sits at index 6.
            var totalCount = ViewModel.Totals.Count;
            ViewModel.Totals[totalCount - 1].Value = TimeSpan.FromHours(ViewModel.Rows.Sum(r => r.BlockedTime.TotalHours));
            ViewModel.Totals[totalCount - 2].Value = TimeSpan.FromHours(ViewModel.Rows.Sum(r => r.LeadTime.TotalHours));
            ViewModel.Totals[totalCount - 3].Value = TimeSpan.FromHours(ViewModel.Rows.Sum(r => r.CycleTime.TotalHours));

            ViewModel.Averages[totalCount - 1].Value = TimeSpan.FromHours(ViewModel.Totals[totalCount - 1].Value.TotalHours / ViewModel.Rows.Count);
            ViewModel.Averages[totalCount - 2].Value = TimeSpan.FromHours(ViewModel.Totals[totalCount - 2].Value.TotalHours / ViewModel.Rows.Count);
            ViewModel.Averages[totalCount - 3].Value = TimeSpan.FromHours(ViewModel.Totals[totalCount - 3].Value.TotalHours / ViewModel.Rows.Count);
        }
    }
}
