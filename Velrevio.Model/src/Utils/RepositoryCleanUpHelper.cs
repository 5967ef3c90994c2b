/*
 * Deletes model entities through the IObjectContext repositories while keeping their in-memory
 * parent collections in step. Each child removal loads the parent by the foreign key the child
 * carries, takes the child out of that parent's collection, and then deletes it. Board removal
 * cascades downward: first sections with their lanes, columns and section rows, then rows with
 * their section rows, and finally the board.
 */
using System;
using System.Linq;

using Velrevio.Model.Data;

namespace Velrevio.Model.Utils
{
    public static class RepositoryCleanUpHelper
    {
        /// <summary>
        /// Single expects the owning workspace to exist; the task leaves Workspace.Tasks before its
        /// repository delete.
        /// </summary>
        public static void RemoveTask(IObjectContext context, Task task)
        {
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(task.WorkspaceId));
            workspace.Tasks.Remove(task);
            context.GetRepository<Task>().Delete(task);
        }

        public static void RemoveAttachment(IObjectContext context, Attachment attachment)
        {
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(attachment.TaskId));
            task.Attachments.Remove(attachment);
            context.GetRepository<Attachment>().Delete(attachment);
        }

        /// <summary>
        /// Unlike the other child removals, a field whose task cannot be found is still deleted.
        /// </summary>
        public static void RemoveTaskField(IObjectContext context, TaskField field)
        {
            Task task = context.GetRepository<Task>().Find(t => t.Id.Equals(field.TaskId)).FirstOrDefault();
            
            if (task != null)
                task.Fields.Remove(field);
            
            context.GetRepository<TaskField>().Delete(field);
        }

        public static void RemoveComment(IObjectContext context, Comment comment)
        {
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(comment.TaskId));
            task.Comments.Remove(comment);
            context.GetRepository<Comment>().Delete(comment);
        }

        /// <summary>
        /// A notify map joins a task and a workspace member, so it is taken out of both collections
        /// before it is deleted.
        /// </summary>
        public static void RemoveNotifyMap(IObjectContext context, NotifyMap notifyMap)
        {
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(notifyMap.TaskId));
            task.MemberMaps.Remove(notifyMap);

            WorkspaceMember workspaceMember = context.GetRepository<WorkspaceMember>().Single(wm => wm.Id.Equals(notifyMap.WorkspaceMemberId));
            workspaceMember.TaskMaps.Remove(notifyMap);

            context.GetRepository<NotifyMap>().Delete(notifyMap);
        }

        public static void RemoveTaskReference(IObjectContext context, TaskReference taskReference)
        {
            Board board = context.GetRepository<Board>().Single(b => b.Id.Equals(taskReference.BoardId));
            board.TaskReferences.Remove(taskReference);
            context.GetRepository<TaskReference>().Delete(taskReference);
        }

        public static void RemoveBoard(IObjectContext context, Board board)
        {
            // ToList copies each ordered collection first, so the children are deleted from a
            // fixed list rather than while the live collection is being enumerated.
            board.OrderedSections.ToList().Do(s => RemoveBoardSection(context, s));
            board.OrderedRows.ToList().Do(r => RemoveRow(context, r));

            context.GetRepository<Board>().Delete(board);
        }

        public static void RemoveBoardSection(IObjectContext context, BoardSection section)
        {
            section.OrderedLanes.ToList().Do(l => RemoveBoardLane(context, l));
            section.OrderedRows.ToList().Do(sr => RemoveBoardSectionRow(context, sr));

            context.GetRepository<BoardSection>().Delete(section);
        }

        public static void RemoveBoardLane(IObjectContext context, BoardLane lane)
        {
            lane.OrderedColumns.ToList().Do(c => RemoveBoardColumn(context, c));

            context.GetRepository<BoardLane>().Delete(lane);
        }

        public static void RemoveBoardColumn(IObjectContext context, BoardColumn column)
        {
            context.GetRepository<BoardColumn>().Delete(column);
        }

        public static void RemoveRow(IObjectContext context, BoardRow row)
        {
            row.OrderedSectionRows.ToList().Do(sr => RemoveBoardSectionRow(context, sr));
            
            context.GetRepository<BoardRow>().Delete(row);
        }

        /// <summary>
        /// Clears both references before the delete so the link no longer ties its section and row
        /// together. A section row can be reached both through its section and through its row.
        /// </summary>
        public static void RemoveBoardSectionRow(IObjectContext context, BoardSectionRow sectionRow)
        {
            sectionRow.Row = null;
            sectionRow.Section = null;
            context.GetRepository<BoardSectionRow>().Delete(sectionRow);
        }
    }
}
