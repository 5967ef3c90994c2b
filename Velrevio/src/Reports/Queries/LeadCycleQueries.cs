using Velrevio.Model;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Reports.Queries
{
    /// <summary>
    /// Provides queries for lead and cycle times
    /// </summary>
    public static class LeadCycleQueries
    {
        /// <summary>
        /// Calculates the amount of time a task has been blocked during its time at the board
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static TimeSpan GetBlockedTimeForTask(Guid taskId, IObjectContext context)
        {
            //only get the logs that set blocked days/hours/minutes or reset
            var logs = context.GetRepository<TaskChangeLog>()
                .Find(l => l.TaskId.Equals(taskId))
                .Where(l => (String.IsNullOrEmpty(l.AlertFrom) && !String.IsNullOrEmpty(l.AlertTo))
                || (!String.IsNullOrEmpty(l.AlertFrom) && String.IsNullOrEmpty(l.AlertTo)))
                .OrderBy(l => l.Date);

            // Only logs that set an alert from empty or clear it to empty survive the filter, so
            // the loop sees a sequence of block starts and block ends in date order.
            TimeSpan blockedTime = new TimeSpan(0, 0, 0);
            DateTime? lastUpdatedOnDate = null;
            foreach (TaskChangeLog log in logs)
            {
                // A clear that arrives while no block is open is ignored, so a leading reset never
                // subtracts time.
                if (lastUpdatedOnDate == null && String.IsNullOrEmpty(log.AlertTo))
                {
                    continue; // 'reset' flag set even though not blocked, continue
                }
                else if (lastUpdatedOnDate != null && String.IsNullOrEmpty(log.AlertTo))
                { // 'reset' flag set, time unblocked, stop timer
                    // Example: a block set at 09:00 and cleared at 11:30 adds 2h30m.
                    blockedTime = blockedTime.Add(log.Date - lastUpdatedOnDate.Value);
                    lastUpdatedOnDate = null;
                }
                else if (lastUpdatedOnDate == null && !String.IsNullOrEmpty(log.AlertTo))
                { // start blocked time
                    // A second block start while one is already open matches no branch, so the
                    // earliest start is kept.
                    lastUpdatedOnDate = log.Date;
                }
            }

            // A block still open after the last log is not counted, because only a clear closes
            // the interval.
            return blockedTime;
        }

        /// <summary>
        /// Same pairing as the unbounded overload, but only logs whose date falls between
        /// start.Date and end.Date are read. A block that began before the range therefore never
        /// opens here, and its clearing log is skipped as a reset.
        /// </summary>
        public static TimeSpan GetBlockedTimeForTask(Guid taskId, IObjectContext context, DateTime start, DateTime end)
        {
            //only get the logs that set blocked days/hours/minutes or reset
            var logs = context.GetRepository<TaskChangeLog>()
                .Find(l => l.TaskId.Equals(taskId))
                .Where(l => (l.Date.Date <= end.Date && l.Date >= start.Date))
                .Where(l => (String.IsNullOrEmpty(l.AlertFrom) && !String.IsNullOrEmpty(l.AlertTo))
                || (!String.IsNullOrEmpty(l.AlertFrom) && String.IsNullOrEmpty(l.AlertTo)))
                .OrderBy(l => l.Date);

            TimeSpan blockedTime = new TimeSpan(0, 0, 0);
            DateTime? lastUpdatedOnDate = null;
            foreach (TaskChangeLog log in logs)
            {
                if (lastUpdatedOnDate == null && String.IsNullOrEmpty(log.AlertTo))
                {
                    continue; // 'reset' flag set even though not blocked, continue
                }
                else if (lastUpdatedOnDate != null && String.IsNullOrEmpty(log.AlertTo))
                { // 'reset' flag set, time unblocked, stop timer
                    blockedTime = blockedTime.Add(log.Date - lastUpdatedOnDate.Value);
                    lastUpdatedOnDate = null;
                }
                else if (lastUpdatedOnDate == null && !String.IsNullOrEmpty(log.AlertTo))
                { // start blocked time
                    lastUpdatedOnDate = log.Date;
                }
            }

            return blockedTime;
        }

        /// <summary>
        /// Item1 is time in the column minus blocked time and Item2 is the blocked time. A stay
        /// that is still open at the last log adds nothing to either.
        /// </summary>
        public static Tuple<TimeSpan, TimeSpan> GetTaskTimeInColumn(IObjectContext context, Guid taskId, Guid boardId, Guid columnId, DateTime startDate, DateTime endDate, IEnumerable<Guid> rowIds, IEnumerable<TaskMoveLog> moveLogs = null)
        {
            double totalInColumnDays = 0;
            double totalInBlockedDays = 0;
            var logs = moveLogs;
            // When move logs are supplied they are filtered only by task and column. The date
            // range and rowIds apply only to the repository query, and the supplied logs are used
            // in the order given.
            if (moveLogs == null)
            {
                logs = context.GetRepository<TaskMoveLog>()
                    .Find(l => l.TaskId.Equals(taskId)
                    && l.Date.Date >= startDate.Date
                    && l.Date.Date <= endDate.Date
                    && l.LaneFromId != l.LaneToId
                    && ((l.LaneFromId.HasValue && l.LaneFromId.Value.Equals(columnId)) || (l.LaneToId.HasValue && l.LaneToId.Value.Equals(columnId)))
                    && ((l.RowFromId.HasValue && rowIds.Contains(l.RowFromId.Value)) || (l.RowToId.HasValue && rowIds.Contains(l.RowToId.Value))))
                    .OrderBy(l => l.Date).ToList();
            }
            else
            {
                logs = moveLogs
                    .Where(l =>
                        l.TaskId.Equals(taskId) &&
                        !l.LaneFromId.Equals(l.LaneToId) &&
                        ((l.LaneFromId.HasValue && l.LaneFromId.Value.Equals(columnId)) ||
                        (l.LaneToId.HasValue && l.LaneToId.Value.Equals(columnId)))).ToList();
            }

            // A move out is counted only after a matching move in, so a log that leaves the column
            // with no earlier entry is ignored.
            bool isTaskInColumn = false;
            DateTime moveInDate = DateTime.MinValue;


            foreach (TaskMoveLog log in logs)
            {
                if (log.LaneToId.HasValue && log.LaneToId.Value.Equals(columnId) && !isTaskInColumn)
                {
                    moveInDate = log.Date;
                    isTaskInColumn = true;
                }
                else if (isTaskInColumn && log.LaneFromId.HasValue && log.LaneFromId.Value.Equals(columnId))
                {
                    isTaskInColumn = false;
                    // Blocked time is measured across each stay and then subtracted from the
                    // column total in the return.
                    totalInBlockedDays += GetBlockedTimeForTask(taskId, context, moveInDate, log.Date).TotalMinutes;
                    totalInColumnDays += (log.Date - moveInDate).TotalMinutes;
                }
            }


            // Example: a 600-minute stay with 120 blocked minutes returns 480 and 120.
            return new Tuple<TimeSpan, TimeSpan>(TimeSpan.FromMinutes(totalInColumnDays - totalInBlockedDays), TimeSpan.FromMinutes(totalInBlockedDays));
        }

        /// <summary>
        /// Calculates the amount of time a task has been in the wip columns
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="board"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static TimeSpan GetCycleTimeForTask(Guid taskId, Board board, IObjectContext context, bool excludeBlockedTime = false)
        {
            // MinValue and MaxValue make the date filter take in every log.
            return GetCycleTimeForTask(taskId, board, context, DateTime.MinValue, DateTime.MaxValue, excludeBlockedTime);
        }

        /// <summary>
        /// Calculates the amount of time a task has been in the wip columns
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="board"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static TimeSpan GetCycleTimeForTask(Guid taskId, Board board, IObjectContext context, DateTime startDate, DateTime endDate, bool excludeBlockedTime = false)
        {
            var lanesInInputIds = BoardStructureHelper.GetLanesInInputIds(board).ToList();
            var lanesInWipIds = BoardStructureHelper.GetLanesInWipIds(board).ToList();
            var lanesInClosedIds = BoardStructureHelper.GetLanesInClosedIds(board).ToList();
            // Move logs are limited to this board, this task and calendar days from startDate to
            // endDate inclusive.
            var logs = context.GetRepository<TaskMoveLog>()
                .Find(l => l.BoardId.Equals(board.Id) && l.TaskId.Equals(taskId) && l.Date.Date >= startDate.Date && l.Date.Date <= endDate.Date).ToList();
            // first log where the task was pulled into the wip columns
            var logsIn = logs
                .Where(l => l.LaneToId.HasValue
                && lanesInWipIds.Contains(l.LaneToId.Value)
                && l.Date.Date >= startDate.Date
                && l.Date.Date <= endDate.Date
                && (!l.LaneFromId.HasValue || !lanesInWipIds.Contains(l.LaneFromId.Value)))
                .OrderBy(l => l.Date).ToList();
            // first log where the task was completed
            var logsOut = logs
                .Where(l => l.LaneFromId.HasValue
                && lanesInWipIds.Contains(l.LaneFromId.Value)
                && l.Date.Date >= startDate.Date
                && l.Date.Date <= endDate.Date
                && (!l.LaneToId.HasValue || !lanesInWipIds.Contains(l.LaneToId.Value)))
                .OrderBy(l => l.Date).ToList();

            double cycleTimeInMinutes = 0;

            TimeSpan totalBlocked = new TimeSpan(0, 0, 0);
            // A task that never entered or never left the wip columns in the range gets zero.
            if (logsOut.Count == 0 || logsIn.Count == 0)
                return TimeSpan.FromMinutes(0);

            // The span runs from the first entry into wip to the last exit from wip, so time spent
            // outside wip between visits is included.
            DateTime moveInDate = logsIn.First().Date;
            DateTime moveOutDate = logsOut.Last().Date;
            while (true)
            {
                if (logsOut.Count == 0 || logsIn.Count == 0)
                {
                    break;
                }
                // Entries and exits are paired by position, and the loop stops when either list
                // runs out, so unmatched extras add nothing.
                var log1 = logsIn.First();
                var log2 = logsOut.First();
                // Blocked time is added only when excludeBlockedTime is true.
                if (excludeBlockedTime)
                    totalBlocked = totalBlocked.Add(GetBlockedTimeForTask(taskId, context, log1.Date, log2.Date));
                // Each pass recomputes the total from the whole span minus all blocked time
                // gathered so far.
                cycleTimeInMinutes = (moveOutDate - moveInDate - totalBlocked).TotalMinutes;
                // remove the 2 logs and pull the top ones if they exist
                logsIn.Remove(log1);
                logsOut.Remove(log2);
            }
            return TimeSpan.FromMinutes(cycleTimeInMinutes);
        }

        /// <summary>
        /// Calculates the amount of time a task has been in the board
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="board"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static TimeSpan GetLeadTimeForTask(Guid taskId, Board board, IObjectContext context, bool excludeBlockedTime = false)
        {
            // MinValue and MaxValue make the date filter take in every log.
            return GetLeadTimeForTask(taskId, board, context, DateTime.MinValue, DateTime.MaxValue, excludeBlockedTime);
        }

        /// <summary>
        /// Calculates the amount of time a task has been in the board
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="board"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static TimeSpan GetLeadTimeForTask(Guid taskId, Board board, IObjectContext context, DateTime startDate, DateTime endDate, bool excludeBlockedTime = false)
        {
            var lanesInInputIds = BoardStructureHelper.GetLanesInInputIds(board).ToList();
            var lanesInWipIds = BoardStructureHelper.GetLanesInWipIds(board).ToList();
            var lanesInClosedIds = BoardStructureHelper.GetLanesInClosedIds(board).ToList();

            // Unlike cycle time, every log for the task on this board is loaded, and the date
            // range is applied in each filter below.
            var logs = context.GetRepository<TaskMoveLog>()
                .Find(l => l.BoardId.Equals(board.Id) && l.TaskId.Equals(taskId)).ToList();
            var logsIn = logs
                .Where(l => l.LaneToId.HasValue
                && lanesInInputIds.Contains(l.LaneToId.Value)
                && l.Date.Date >= startDate.Date
                && l.Date.Date <= endDate.Date
                && (!l.LaneFromId.HasValue || !lanesInInputIds.Contains(l.LaneFromId.Value)))
                .OrderBy(l => l.Date).ToList();
            // With no entry into an input lane, the earliest log that has no source lane marks the
            // start.
            if (logsIn.Count == 0) // task did not start from in input or move from backlog to input
                logsIn = logs
                    .Where(l => !l.LaneFromId.HasValue && l.Date.Date >= startDate.Date && l.Date.Date <= endDate.Date)
                    .OrderBy(l => l.Date).ToList();
            // An exit counts only when the task moves from a lane outside the closed lanes into a
            // closed lane.
            var logsOut = logs
                .Where(l => l.LaneFromId.HasValue
                && !lanesInClosedIds.Contains(l.LaneFromId.Value)
                && l.Date.Date >= startDate.Date
                && l.Date.Date <= endDate.Date
                && l.LaneToId.HasValue
                && lanesInClosedIds.Contains(l.LaneToId.Value))
                .OrderBy(l => l.Date).ToList();

            double leadTimeInMinutes = 0;
            if (logsIn.Count == 0 || logsOut.Count == 0)
                return TimeSpan.FromMinutes(0);
            DateTime moveInDate = logsIn.First().Date;
            // The last arrival in closed lanes is used, so a task that is reopened and closed
            // again is measured to its final close.
            DateTime moveOutDate = logsOut.Last().Date;
            // Blocked time is taken out only when excludeBlockedTime is true.
            TimeSpan timeInBlock = excludeBlockedTime ? GetBlockedTimeForTask(taskId, context, moveInDate, moveOutDate) : TimeSpan.Zero;
            leadTimeInMinutes = (moveOutDate - moveInDate - timeInBlock).TotalMinutes;
            return TimeSpan.FromMinutes(leadTimeInMinutes);
        }

    }
}
