/*
 * Builds a per-board daily report. It finds every task on the board that has a change or move log
 * dated today, and turns each one into a BoardLog that holds numbered change lines, the item's
 * path from its root, its comments and its state. The finished list goes back through the event
 * args. OnGetBoardLogs is the entry point. For each task it first asks other subscribers for the
 * hierarchy through GetHierarchyEvent, and builds the path from parent links only when nobody
 * processed it. BuildTaskChangelogs also serves one task's full history with no date filter,
 * listing each move separately.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velrevio.BoardModule.TaskDetails;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Model;
using Velrevio.Model.Entities;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.BoardModule.BoardUtils
{
    public static class ChangeLogProvider
    {
        private const string NEW_COMMENTS = "_____New comments_____";
        private const string OLD_COMMENTS = "_____Old comments_____";

        public static void OnGetBoardLogs(GetBoardLogsEventArgs args, Velrevio.Model.Board board, IEventAggregator eventAggregator, IVelrevioWorkspaceContext context)
        {
            // When the board is null or belongs to another board id, args.Logs is left untouched.
            if (board == null || !board.Id.Equals(args.BoardId))
                return;
            var todayChangedTasks = GetTodayChangedTasks(board, context);
            var itemStateLogs = new List<BoardLog>();
            foreach (var t in todayChangedTasks)
            {
                // Changes only lists user-invoked entries, while the task selection counts any log
                // dated today, so a task can come back with no change lines and be dropped here.
                var log = GetBoardLog(t, board, eventAggregator, context);
                if (!string.IsNullOrEmpty(log.Changes))
                    itemStateLogs.Add(log);
            }
            args.Logs = itemStateLogs;
        }
        private static IEnumerable<Task> GetTodayChangedTasks(Velrevio.Model.Board board, IVelrevioWorkspaceContext context)
        {
            var boardTasks = BoardStructureHelper.GetBoardTasks(board);
            var taskIds = boardTasks.Select(t => t.Id);
            // "Today" is taken from the local clock each time the filter runs, and both
            // user-invoked and other logs count.
            var tcLogsHashed = context.MemoryContext.GetRepository<TaskChangeLog>()
                .Find(l => l.Date.Date.Equals(DateTime.Now.Date) && taskIds.Contains(l.TaskId))
                .Select(t => t.TaskId).Distinct();
            var tmlLogsHashed = context.MemoryContext.GetRepository<TaskMoveLog>()
                .Find(l => l.Date.Date.Equals(DateTime.Now.Date) && taskIds.Contains(l.TaskId))
                .Select(t => t.TaskId).Distinct();
            // Union already removes ids found in both repositories, so ToDictionary never sees a
            // duplicate key.
            var union = tcLogsHashed.Union(tmlLogsHashed).ToDictionary(t => t);
            // Filtering boardTasks keeps the board's own task order.
            var filtered = boardTasks.Where(t => union.ContainsKey(t.Id));
            return filtered;
        }
        private static BoardLog GetBoardLog(Task t, Velrevio.Model.Board board, IEventAggregator eventAggregator, IVelrevioWorkspaceContext context)
        {
            var l = new BoardLog
            {
                BoardId = board.Id,
                Category = t.Category != null ? t.Category.NamePath : string.Empty,
                Structure = t.Name
            };
            // Lines are numbered from 1 in the order returned, which is newest first. For example,
            // two changes "a" and "b" give "1. a", then "2. b", each ending in a newline.
            var changes = BuildTaskChangelogs(t, DateTime.Now.Date, context).Select(c => c.Action);
            var i = 1;
            foreach (var change in changes)
            {
                // Changes starts out null, so a task with no changes keeps null, which the
                // caller's IsNullOrEmpty check catches.
                l.Changes += string.Format("{0}. {1}{2}", i, change, Environment.NewLine);
                i++;
            }
            var args = new GetHierarchyEventArgs { BoardId = board.Id, T = t };
            // args is read as soon as Publish returns, so a subscriber has to set IsProcessed,
            // Result and CurrentItemState before then for them to be used.
            eventAggregator.GetEvent<GetHierarchyEvent>().Publish(args);
            if (!args.IsProcessed)
            {
                var items = new List<ItemLog>();
                BuildItemHierarchy(t, items);
                args.Result = items;
            }
            l.Items = args.Result;
            l.Comments = GetTaskComments(DateTime.Now, t);
            // The state only comes from a subscriber; on the fallback path it keeps its default.
            l.State = args.CurrentItemState;
            return l;
        }
        private static void BuildItemHierarchy(Task t, List<ItemLog> items)
        {
            // Each ancestor is inserted at index 0 while walking up, so the root comes first.
            // Grandparent G, parent P and task T give [G, P, T].
            items.Insert(0, new ItemLog { Id = t.ItemId.ToString(), Name = t.Name });
            if (t.ParentTask != null)
                BuildItemHierarchy(t.ParentTask, items);
        }
        private static string GetTaskComments(DateTime date, Task t)
        {
            string comments = string.Empty;
            // Only the calendar day is compared. Today's comments come first under the new
            // heading, then older ones under the old heading, each group newest first, and a
            // heading appears only when its group is non-empty.
            var newComments = t.Comments.Where(c => c.Date.Date == date.Date).OrderByDescending(c => c.Date);
            if (newComments.Any())
                comments += string.Format("{0}{1}", NEW_COMMENTS, Environment.NewLine);
            foreach (var comment in newComments)
            {
                comments += string.Format("{0}{1}", comment.Content, Environment.NewLine);
            }
            var oldComments = t.Comments.Where(c => c.Date.Date != date.Date).OrderByDescending(c => c.Date);
            if (oldComments.Any())
                comments += string.Format("{0}{1}", OLD_COMMENTS, Environment.NewLine);
            foreach (var comment in oldComments)
            {
                comments += string.Format("{0}{1}", comment.Content, Environment.NewLine);
            }
            return comments;
        }
        /// <summary>
        /// Passing no date returns the task's full history, including logs that are not
        /// user-invoked.
        /// </summary>
        public static ObservableCollection<ChangelogViewModel> BuildTaskChangelogs(Task task, IVelrevioWorkspaceContext context)
        {
            return BuildTaskChangelogs(task, null, context);
        }

        private static ObservableCollection<ChangelogViewModel> BuildTaskChangelogs(Task task, DateTime? date, IVelrevioWorkspaceContext context)
        {
            var taskChangeLogs = new List<ChangelogViewModel>();
            IEnumerable<TaskChangeLog> taskChangelogs;
            IEnumerable<TaskMoveLog> taskMoves;
            if (date.HasValue)
            {
                // With a date, only user-invoked logs from that calendar day are kept, in
                // chronological order.
                taskMoves = context.MemoryContext.GetRepository<TaskMoveLog>().Find(a => a.TaskId.Equals(task.Id) && a.IsUserInvoked && a.Date.Date.Equals(date.Value)).OrderBy(a => a.Date);
                taskChangelogs = context.MemoryContext.GetRepository<TaskChangeLog>().Find(a => a.TaskId.Equals(task.Id) && a.IsUserInvoked && a.Date.Date.Equals(date.Value)).OrderBy(a => a.Date);
            }
            else
            {
                taskMoves = context.MemoryContext.GetRepository<TaskMoveLog>().Find(a => a.TaskId.Equals(task.Id)).OrderBy(a => a.Date);
                taskChangelogs = context.MemoryContext.GetRepository<TaskChangeLog>().Find(a => a.TaskId.Equals(task.Id)).OrderBy(a => a.Date);
            }
            // Lanes, rows and boards are loaded once so every move log can resolve its targets
            // against the same lists.
            var allLanes = context.MemoryContext.GetRepository<BoardLane>().GetAll().ToList();
            var allRows = context.MemoryContext.GetRepository<BoardRow>().GetAll().ToList();
            var allBoards = context.MemoryContext.GetRepository<Velrevio.Model.Board>().GetAll().ToList();

            // A single change log can expand into several view models, which is why AddRange is
            // used.
            taskChangelogs.Do(tcl => taskChangeLogs.AddRange(ChangeLogParserUtility.BuildTaskUpdateChangeLogViewModels(context.MemoryContext, tcl)));

            if (date.HasValue)
            {
                // On the dated path all of the day's moves collapse into one entry, which is added
                // only when the builder returns one.
                var groupedMoveLog = ChangeLogParserUtility.BuildGroupedMoveLog(context.MemoryContext, taskMoves, allLanes, allRows);
                if (groupedMoveLog != null)
                    taskChangeLogs.Add(groupedMoveLog);
            }
            else
                taskMoves.Do(tml =>
                {
                    // On the undated path each move becomes its own entry, and null results are
                    // skipped.
                    var moveCl = ChangeLogParserUtility.BuildTaskMoveChangeLogViewModel(context.MemoryContext, allLanes, allRows, allBoards, tml);
                    if (moveCl != null)
                        taskChangeLogs.Add(moveCl);
                });

            // The final list is sorted newest first by ChangeDate, whatever order the entries were
            // added in.
            return new ObservableCollection<ChangelogViewModel>(taskChangeLogs.OrderByDescending(tc => tc.ChangeDate));
        }
    }
}
