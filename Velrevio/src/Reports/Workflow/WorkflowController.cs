/*
 * Builds a workflow transition report for the current board. Each lane becomes a column holding
 * one cell per lane of the whole board, and a cell lists the tasks moved from that source lane
 * into the column's lane. BuildViewModel sets the headers, then QueryMoveLogs fills
 * filteredMoveLogs, which BuildTasks reads deep inside BuildSections, so the query must run first.
 * Each non-blank cell gets a command that opens its task list through ReportLogController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Dialogs.ReportLogDialog;
using Velrevio.ImportExport.ViewModels;
using Velrevio.Model;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.ImportExport;
using Velrevio.BoardModule;
using Velrevio.Common;
using Velrevio.Common.Utils;

namespace Velrevio.Reports.Workflow
{
    public class WorkflowController : ReportControllerBase<WorkflowView, WorkflowReportVM>
    {
        public WorkflowController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) : base(unity, eventAggregator, regionService, statisticsController)
        {
            CHART_REGION = RegionNames.WORKFLOW_REGION;
        }

        protected override WorkflowReportVM BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            ViewModel = new WorkflowReportVM() { Title = StatisticsUtilityMethods.GetWorkflowTitle(_context.MemoryContext, reportFilterVM), DateHeader = StatisticsUtilityMethods.GetDateRangeHeader(reportFilterVM) };

            QueryMoveLogs(reportFilterVM);

            BuildSections();

            return ViewModel;
        }

        /// <summary>
        /// Shared between QueryMoveLogs and BuildTasks. It holds a materialized list, so every cell
        /// filters in memory.
        /// </summary>
        IEnumerable<TaskMoveLog> filteredMoveLogs;
        private void QueryMoveLogs(ReportFilterViewModel filterVM)
        {
            // Keeps logs for the current board that pass GetStateForMoveLog, have both lanes set,
            // and fall within the filter days inclusive with times ignored, so a log at 23:50 on
            // FilterEndDate is kept. A log must also touch a row in rowIds on either side.
            filteredMoveLogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l => l.BoardId.Equals(_currentBoard.Id) &&
            GetStateForMoveLog(l) &&
            l.LaneFromId.HasValue && l.LaneToId.HasValue &&
             (l.Date.Date >= filterVM.FilterStartDate.Date && l.Date.Date <= filterVM.FilterEndDate.Date)
             && ((l.RowFromId.HasValue && rowIds.Contains(l.RowFromId.Value)) || (l.RowToId.HasValue && rowIds.Contains(l.RowToId.Value)))
            ).ToList();
        }




        private void BuildSections()
        {
            ViewModel.Sections = new List<WorkflowSectionVM>();
            for (var j = 0; j < _currentBoard.OrderedSections.Count(); j++)
            {
                var section = _currentBoard.OrderedSections[j];
                WorkflowSectionVM sectionVm = new WorkflowSectionVM() { Header = section.Name };
                BuildColumns(sectionVm, section);
                ViewModel.Sections.Add(sectionVm);
            }
        }

        private void BuildColumns(WorkflowSectionVM sectionVm, BoardSection section)
        {
            sectionVm.Columns = new List<WorkflowColumnVM>();

            // Lanes are flattened across every section in board order, so an index is a board-wide
            // position. For example, sections A(a1, a2) and B(b1) give [a1, a2, b1], where b1 is
            // at index 2.
            var columns = _currentBoard.OrderedSections.SelectMany(s => s.OrderedLanes).ToList();

            for (var i = 0; i < section.OrderedLanes.Count(); i++)
            {
                var column = section.OrderedLanes[i];
                WorkflowColumnVM columnVM = new WorkflowColumnVM() { Header = column.Name };
                sectionVm.Columns.Add(columnVM);

                BuildCells(columns, columns.IndexOf(column), columnVM, column);
            }
        }

        private void BuildCells(List<BoardLane> columns, int columnIndex, WorkflowColumnVM columnVM, BoardLane column)
        {
            columnVM.Values = new List<CellVM>();
            for (var k = 0; k < columns.Count; k++)
            {
                CellVM columnCell = new CellVM();
                columnCell.IsForSubtasks = false;
                // Cell k holds moves from columns[k] into this lane. A source index above the
                // target's own index is marked negative: moving into a2 (1) from b1 (2) is
                // negative, while moving from a1 (0) is not.
                columnCell.IsNegative = columnIndex < k;
                if (columnIndex == k)
                {
                    // On the diagonal, no Tasks list or command is built.
                    columnCell.IsBlank = true;
                }
                else
                    BuildTasks(columns[k], column, columnCell);
                columnVM.Values.Add(columnCell);
            }

        }


        private void BuildTasks(BoardLane sourceColumn, BoardLane targetColumn, CellVM cellVM)
        {
            // Newest first. A task moved several times between the same pair of lanes appears once
            // per move.
            List<TaskMoveLog> logs = filteredMoveLogs.Where(l => l.LaneFromId.Equals(sourceColumn.Id) && l.LaneToId.Equals(targetColumn.Id)).OrderByDescending(l => l.Date).ToList();

            cellVM.Tasks = new List<TaskVM>();
            // The lambda captures the cell's list, so the dialog shows whatever that list holds
            // when the command runs.
            cellVM.ShowTaskListCommand = new DelegateCommand(() => ExecuteShowTaskList(cellVM.Tasks, sourceColumn.Name, targetColumn.Name));

            for (var i = 0; i < logs.Count; i++)
            {
                TaskMoveLog task = logs[i];
                var taskFromMovelog = GetTaskById(task.TaskId);

                // A task is dropped only when the board does not count subtasks and either both
                // sections allow subtasks and the task's parent has its own parent, or a section
                // disallows subtasks and the task has any parent.
                if (!((sourceColumn.Section.AllowSubtasks && targetColumn.Section.AllowSubtasks && taskFromMovelog.ParentTaskId.HasValue && taskFromMovelog.ParentTask.ParentTaskId.HasValue && !_currentBoard.CountSubTasks) ||
                    ((!sourceColumn.Section.AllowSubtasks || !targetColumn.Section.AllowSubtasks) && taskFromMovelog.ParentTaskId.HasValue && !_currentBoard.CountSubTasks)
                    ))
                {
                    var id = BoardController.GetTaskID(!string.IsNullOrEmpty(taskFromMovelog.SyncId), taskFromMovelog.ItemId.ToString() , taskFromMovelog.SyncId);
                    // An empty id shows as "#xxx". The date uses the current culture's short date
                    // format.
                    var taskVM = new TaskVM()
                    {
                        Id = "#" + (string.IsNullOrEmpty(id) ? "xxx" : id),
                        Title = taskFromMovelog.Name,
                        Date = task.Date.ToString("d")
                    };
                    if (!taskFromMovelog.Id.Equals(Guid.Empty))
                        taskVM.TaskId = taskFromMovelog.Id;
                    cellVM.Tasks.Add(taskVM);
                }
            }
        }


        private void ExecuteShowTaskList(List<TaskVM> tasks, string from, string to)
        {
            var controller = _unity.Resolve<ReportLogController>();
            controller.ShowWorkflowMovelogs(tasks, from, to);
        }

        public override void ExportToExcel()
        {
            var controller = _unity.Resolve<ExportWizzardController>();
            controller.ExportWorkflow(ViewModel);
        }


    }
}
