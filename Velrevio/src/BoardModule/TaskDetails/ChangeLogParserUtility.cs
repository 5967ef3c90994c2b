/*
 * Turns stored task change records and move records into ChangelogViewModel entries that carry
 * localized action text, a date and the acting user's display name.
 * BuildTaskUpdateChangeLogViewModels compares each from/to field pair of one TaskChangeLog,
 * BuildTaskMoveChangeLogViewModel describes a single move, and BuildGroupedMoveLog folds a
 * sequence of moves into one lane path and row path. Every builder resolves the author through
 * GetUser and uses DEFAULT_ACTION as a marker meaning nothing worth reporting. Lanes, rows and
 * boards are looked up in lists the caller passes in, while users, workspace members and
 * categories are queried from the context's repositories on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Common.Localization;
using Velrevio.Model;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Model.Data;

namespace Velrevio.BoardModule.TaskDetails
{
    public static class ChangeLogParserUtility
    {
        /// <summary>
        /// Read once when the class is initialized, so it keeps the text from the culture active at
        /// that moment. Each field check starts from this value and adds an entry only when the
        /// action text no longer equals it.
        /// </summary>
        private static string DEFAULT_ACTION = ResourceManager.Current.GetString("ChangeLogParserUtility.DefaultAction");
        /// <summary>
        /// Builds "Firstname Lastname", or just Firstname when Lastname is null. With IsMember true
        /// the id is a WorkspaceMember id that is first mapped to its UserId; otherwise it is
        /// matched directly against User ids. Returns an empty string when no record matches, and
        /// SingleOrDefault throws if more than one record shares the id.
        /// </summary>
        public static string GetUser(IObjectContext context, Guid? id, bool IsMember)
        {
            User user = null;
            string userName = "";

            if (IsMember)
            {
                WorkspaceMember userMember = context.GetRepository<WorkspaceMember>().GetAll().SingleOrDefault(u => u.Id.Equals(id));
                if (userMember != null)
                {
                    user = context.GetRepository<User>().GetAll().SingleOrDefault(u => u.Id.Equals(userMember.UserId));
                }
            }
            else
            {
                IEnumerable<User> users = context.GetRepository<User>().GetAll();
                user = users.SingleOrDefault(u => u.Id.Equals(id));
            }
            
            if (user != null )
            {
                // Example: Firstname "Ana" with Lastname null gives "Ana"; with Lastname "Ruiz" it
                // gives "Ana Ruiz".
                userName = user.Firstname + (user.Lastname != null ? " " + user.Lastname : string.Empty);
            }
            
            return userName;
        }

        /// <summary>
        /// Checks eight field groups in a fixed order (alert, assignee, category, description,
        /// story points, estimation, name, due date) and adds at most one entry per group, each
        /// with the record's date and author. The list is empty when no pair differs.
        /// </summary>
        public static List<ChangelogViewModel> BuildTaskUpdateChangeLogViewModels(IObjectContext context, TaskChangeLog tcl)
        {
            List<ChangelogViewModel> result = new List<ChangelogViewModel>();

            // alert change log
            var action = DEFAULT_ACTION;

            // Alerts use IsNullOrEmpty, so null and "" are treated alike: going from null to ""
            // adds nothing, and "changed" needs both sides non-empty and different.
            if (!string.IsNullOrEmpty(tcl.AlertFrom) && !string.IsNullOrEmpty(tcl.AlertTo) && tcl.AlertFrom != tcl.AlertTo)
            {
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.AlertChanged");
            }
            else if (string.IsNullOrEmpty(tcl.AlertFrom) && !string.IsNullOrEmpty(tcl.AlertTo))
            {
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.AlertAdded");
            }
            else if (!string.IsNullOrEmpty(tcl.AlertFrom) && string.IsNullOrEmpty(tcl.AlertTo))
            {
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.AlertDeleted");
            }

            if (action != DEFAULT_ACTION) result.Add(new ChangelogViewModel { Action = action, ChangeDate = tcl.Date, Username = GetUser(context, tcl.UserId, false) });

            // assignedTo change log
            action = DEFAULT_ACTION;

            // A different or newly set assignee names the new member; clearing names the previous
            // one. These ids are workspace member ids, hence IsMember true, while the author
            // tcl.UserId is looked up as a plain user.
            if ((tcl.AssignedToIdTo != null && tcl.AssignedToIdFrom != null && !tcl.AssignedToIdTo.Value.Equals(tcl.AssignedToIdFrom.Value)) || (tcl.AssignedToIdTo != null && tcl.AssignedToIdFrom == null))
            {
                action = string.Format( ResourceManager.Current.GetString("ChangeLogParserUtility.AssignedForUser"), GetUser(context, tcl.AssignedToIdTo, true));
            }
            else if (tcl.AssignedToIdTo == null && tcl.AssignedToIdFrom != null)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.UnassignedForUser"), GetUser(context, tcl.AssignedToIdFrom, true));
            }

            if (action != DEFAULT_ACTION) result.Add(new ChangelogViewModel { Action = action, ChangeDate = tcl.Date, Username = GetUser(context, tcl.UserId, false) });

            // category change log
            action = DEFAULT_ACTION;

            // Both categories are looked up before the branch test, so an id that is null or no
            // longer found falls back to the DeletedCategory text in the message.
            Category categoryFrom = context.GetRepository<Category>().GetAll().SingleOrDefault(ca => ca.Id.Equals(tcl.CategoryIdFrom));
            Category categoryTo = context.GetRepository<Category>().GetAll().SingleOrDefault(ca => ca.Id.Equals(tcl.CategoryIdTo));

            string nameFrom = categoryFrom != null ? categoryFrom.Name : ResourceManager.Current.GetString("ChangeLogParserUtility.DeletedCategory");
            string nameTo = categoryTo != null ? categoryTo.Name : ResourceManager.Current.GetString("ChangeLogParserUtility.DeletedCategory");

            if (tcl.CategoryIdFrom != null && tcl.CategoryIdTo != null && tcl.CategoryIdFrom != tcl.CategoryIdTo)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.CategoryChanged"), nameFrom, nameTo);
            }
            else if (tcl.CategoryIdFrom == null && tcl.CategoryIdTo != null)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.ItemAddedToCategory"), nameTo);
            }
            else if (tcl.CategoryIdFrom != null && tcl.CategoryIdTo == null)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.ItemRemovedFromCategory"), nameFrom);
            }

            if (action != DEFAULT_ACTION) result.Add(new ChangelogViewModel { Action = action, ChangeDate = tcl.Date, Username = GetUser(context, tcl.UserId, false) });

            // description change log
            action = DEFAULT_ACTION;

            // The remaining groups test only for null, unlike alerts: an empty description
            // becoming non-empty counts as changed, not added.
            if (tcl.DescriptionFrom != null && tcl.DescriptionTo != null && tcl.DescriptionFrom != tcl.DescriptionTo)
            {
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.DescriptionChanged");
            }
            else if (tcl.DescriptionFrom == null && tcl.DescriptionTo != null)
            {
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.DescriptionAdded");
            }
            else if (tcl.DescriptionFrom != null && tcl.DescriptionTo == null)
            {
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.DescriptionDeleted");
            }

            if (action != DEFAULT_ACTION) result.Add(new ChangelogViewModel { Action = action, ChangeDate = tcl.Date, Username = GetUser(context, tcl.UserId, false) });

            // storypoint change log
            action = DEFAULT_ACTION;

            // Story points use the Complexity strings, but their removal reuses the
            // EstimationRemoved text, so both removals read the same.
            if (tcl.StoryPointsFrom != null && tcl.StoryPointsTo != null && tcl.StoryPointsFrom != tcl.StoryPointsTo)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.ComplexityChangedFrom"), tcl.StoryPointsFrom, tcl.StoryPointsTo);
            }
            else if (tcl.StoryPointsFrom == null && tcl.StoryPointsTo != null)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.ComplexityChangedTo"), tcl.StoryPointsTo);
            }
            else if (tcl.StoryPointsFrom != null && tcl.StoryPointsTo == null)
            {
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.EstimationRemoved");
            }

            if (action != DEFAULT_ACTION) result.Add(new ChangelogViewModel { Action = action, ChangeDate = tcl.Date, Username = GetUser(context, tcl.UserId, false) });

            // estimation change log
            action = DEFAULT_ACTION;

            if (tcl.EstimationFrom != null && tcl.EstimationTo != null && tcl.EstimationFrom != tcl.EstimationTo)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.EstimationChanged"), tcl.EstimationFrom, tcl.EstimationTo);
            }
            else if (tcl.EstimationFrom == null && tcl.EstimationTo != null)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.EstimationChangedTo"), tcl.EstimationTo);
            }
            else if (tcl.EstimationFrom != null && tcl.EstimationTo == null)
            {
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.EstimationRemoved");
            }

            if (action != DEFAULT_ACTION) result.Add(new ChangelogViewModel { Action = action, ChangeDate = tcl.Date, Username = GetUser(context, tcl.UserId, false) });

            // name change log
            action = DEFAULT_ACTION;

            if (tcl.NameFrom != null && tcl.NameTo != null && tcl.NameFrom != tcl.NameTo)
            {
                // The localized label is followed by the old and new values, e.g. "Draft" to
                // "Final" appends ": Draft -> Final".
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.TitleChanged") + string.Format(": {0} -> {1}", tcl.NameFrom, tcl.NameTo);
            }
            else if (tcl.NameFrom == null && tcl.NameTo != null)
            {
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.TitleAdded") + string.Format(": -> {0}", tcl.NameTo);
            }
            else if (tcl.NameFrom != null && tcl.NameTo == null)
            {
                action = ResourceManager.Current.GetString("ChangeLogParserUtility.TitleDeleted");
            }

            if (action != DEFAULT_ACTION) result.Add(new ChangelogViewModel { Action = action, ChangeDate = tcl.Date, Username = GetUser(context, tcl.UserId, false) });

            // due date changelog
            action = DEFAULT_ACTION;

            // Compares the nullable dates directly, so setting, clearing or moving the date all
            // produce one entry. A null side prints as empty, so clearing a date leaves the right
            // of the arrow blank; ToShortDateString follows the current culture.
            if (tcl.DueDateFrom != tcl.DueDateTo)
            {
                string dateFrom = tcl.DueDateFrom == null ? string.Empty : tcl.DueDateFrom.Value.ToShortDateString();
                string dateTo = tcl.DueDateTo == null ? string.Empty : tcl.DueDateTo.Value.ToShortDateString();

                action = ResourceManager.Current.GetString("duedate_changed") + string.Format(": {0} -> {1}", dateFrom, dateTo);
            }

            if (action != DEFAULT_ACTION) result.Add(new ChangelogViewModel { Action = action, ChangeDate = tcl.Date, Username = GetUser(context, tcl.UserId, false) });

            return result;
        }

        /// <summary>
        /// Describes one move. Branch order sets the wording: a change of both lane and row wins
        /// over lane-only and row-only, and removal is tested before addition. Returns null when no
        /// branch applies, e.g. a log whose lane and row ids are equal on both sides. Names not
        /// found in the passed lists fall back to the Deleted texts.
        /// </summary>
        public static ChangelogViewModel BuildTaskMoveChangeLogViewModel(IObjectContext context, List<BoardLane> allLanes, List<BoardRow> allRows, List<Board> allBoards, TaskMoveLog moveLog)
        {
            var action = DEFAULT_ACTION;

            var laneFrom = allLanes.SingleOrDefault(lf => lf.Id.Equals(moveLog.LaneFromId));
            var laneTo = allLanes.SingleOrDefault(lf => lf.Id.Equals(moveLog.LaneToId));
            var rowFrom = allRows.SingleOrDefault(rf => rf.Id.Equals(moveLog.RowFromId));
            var rowTo = allRows.SingleOrDefault(rt => rt.Id.Equals(moveLog.RowToId));

            var laneFromText = laneFrom != null ? laneFrom.Name : ResourceManager.Current.GetString("ChangeLogParserUtility.DeletedLane");
            var laneToText = laneTo != null ? laneTo.Name : ResourceManager.Current.GetString("ChangeLogParserUtility.DeletedLane");
            var rowFromText = rowFrom != null ? rowFrom.Name : ResourceManager.Current.GetString("ChangeLogParserUtility.DeletedRow");
            var rowToText = rowTo != null ? rowTo.Name : ResourceManager.Current.GetString("ChangeLogParserUtility.DeletedRow");

            var boardTo = allBoards.SingleOrDefault(b => b.Id.Equals(moveLog.BoardId));
            var boardText = boardTo != null ? boardTo.Name : ResourceManager.Current.GetString("ChangeLogParserUtility.DeletedBoard");

            // Both lane and row must differ here; if only one of them differs, one of the next two
            // branches picks it up.
            if (moveLog.LaneFromId != null && moveLog.LaneToId != null && moveLog.RowFromId != null && moveLog.RowToId != null && moveLog.LaneFromId != moveLog.LaneToId && moveLog.RowFromId != moveLog.RowToId)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.ItemMovedRowColumn"), laneFromText, laneToText, rowFromText, rowToText);
            }
            else if (moveLog.LaneFromId != null && moveLog.LaneToId != null && moveLog.LaneFromId != moveLog.LaneToId)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.ItemMovedColumn"), laneFromText, laneToText);
            }
            else if (moveLog.RowFromId != null && moveLog.RowToId != null && moveLog.RowFromId != moveLog.RowToId)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.ItemMovedRow"), rowFromText, rowToText);
            }
            else if (moveLog.LaneToId == null && moveLog.RowToId == null)
            {
                // Reached only when no lane or row change matched; null targets mean the task left
                // the board named by BoardId.
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.ItemRemovedBoard"), boardText);
            }
            else if (moveLog.LaneFromId == null && moveLog.RowFromId == null)
            {
                action = string.Format(ResourceManager.Current.GetString("ChangeLogParserUtility.ItemAddedBoard"), boardText);
            }

            return action == DEFAULT_ACTION ? null : new ChangelogViewModel { ChangeDate = moveLog.Date, Username = GetUser(context, moveLog.UserId, false), Action = action };
        }

        /// <summary>
        /// Merges several move logs into one entry, dated and attributed from the first log. The
        /// first and last matching logs are taken as the start and end of the lane path, so the
        /// order of moveLogs decides the text.
        /// </summary>
        public static ChangelogViewModel BuildGroupedMoveLog(IObjectContext context, IEnumerable<TaskMoveLog> moveLogs, List<BoardLane> allLanes, List<BoardRow> allRows)
        {
            string action = string.Empty;
            string laneMove = string.Empty;
            string rowMove = string.Empty;

            // Keeps a log when it has a source lane, or when its target lane differs from its null
            // source (an arrival on a lane). The query is re-run by each Count, First and Last
            // call below.
            var columnMoves = moveLogs.Where(tml => tml.LaneFromId != null || tml.LaneToId != tml.LaneFromId);
            if (columnMoves.Count() > 0)
            {
                TaskMoveLog fml = columnMoves.First();
                BoardLane laneFrom;
                if (fml.LaneFromId != null) laneFrom = allLanes.SingleOrDefault(lf => lf.Id.Equals(fml.LaneFromId));
                else laneFrom = allLanes.SingleOrDefault(lf => lf.Id.Equals(fml.LaneToId)); // It was probably added onto the board

                TaskMoveLog lml = columnMoves.Last();
                BoardLane laneTo = allLanes.SingleOrDefault(lf => lf.Id.Equals(lml.LaneToId));

                string laneToText = laneTo != null ? laneTo.Name : "...";
                string laneFromText = laneFrom != null ? laneFrom.Name : "...";
                // Examples: three or more column moves A→B, B→C, C→D give "A => ... => D"; two
                // moves A→B, B→C give "A => C"; a single arrival on lane A with no source lane
                // resolves both ends to A and yields no lane text. When neither lane is found
                // nothing is shown.
                if ((laneTo != null || laneFrom != null) && ( columnMoves.Count() > 2 || !laneToText.Equals(laneFromText))) // if we don't know the lane we moved from and we just moved it from column to the same column do not show that lane move.
                {
                    if (columnMoves.Count() > 2) laneMove = string.Format("{0} => ... => {1}", laneFromText, laneToText);
                    else laneMove = string.Format("{0} => {1}", laneFromText, laneToText);
                }
            }

            // r is the starting row of the path, kept across the logs.
            BoardRow r = null;
            // For each log whose row changed, the first one sets the start name ("..." if unknown)
            // and each found target row is appended. Example: X→Y then Y→Z gives "X => Y => Z".
            moveLogs.Where(tml => tml.RowFromId != tml.RowToId).Do(tml => {
                if (string.IsNullOrEmpty(rowMove))
                {
                    if (tml.RowFromId != null) r = allRows.SingleOrDefault(rf => rf.Id.Equals(tml.RowFromId));
                    else r = allRows.SingleOrDefault(rf => rf.Id.Equals(tml.RowToId)); // It was probably added onto the board
                    if (r != null) rowMove = r.Name;
                    else rowMove = "...";
                }

                BoardRow row = allRows.SingleOrDefault(rt => rt.Id.Equals(tml.RowToId));
                if (row != null) rowMove += string.Format(" => {0}", row.Name);
                // When a target row is the starting row, or the start row was not found, the text
                // built so far is cleared; the next log then starts a fresh path from its own
                // source row. Example: X→Y then Y→X leaves no row text.
                if (row == r || r == null)  rowMove = string.Empty; // Skip the whole thing if we're just moving back and forth.
            });

            // No entry at all when neither a lane path nor a row path survived.
            if (string.IsNullOrEmpty(laneMove) && string.IsNullOrEmpty(rowMove)) return null;

            if (!string.IsNullOrEmpty(laneMove))
            {
                action = string.Format(ResourceManager.Current.GetString("column_changes"), laneMove);
            }

            // With both paths present the two localized phrases are joined by " & ", lane part
            // first.
            if (!string.IsNullOrEmpty(rowMove) && !string.IsNullOrEmpty(laneMove))
            {
                action += " & " + string.Format(ResourceManager.Current.GetString("row_changes"), rowMove);
            }
            else if (!string.IsNullOrEmpty(rowMove))
            {
                action = string.Format(ResourceManager.Current.GetString("row_changes"), rowMove);
            }

            // Date and author come from the first log. An empty sequence already returned null
            // above, because both paths stay empty.
            var moveLog = moveLogs.FirstOrDefault();
            if (moveLog == null) return null;

            return new ChangelogViewModel() { ChangeDate = moveLog.Date, Username = GetUser(context, moveLog.UserId, false), Action = action };
        }
    }
}
