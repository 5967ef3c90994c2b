/*
 * Gathers a task's move data on the source board and then detaches it from there. Subclasses
 * supply how a child task's reference is read and taken. GetMoveInfo is read-only: it snapshots
 * the task, its reference and its descendants into a BoardSourceInfo and decides whether the
 * source section row should be deleted. TakeTasks then does the real detaching. It unlinks member
 * maps, removes the reference from the board, walks the child tree through TakeChildren, and can
 * delete the task's fields, comments, activities and attachments. Everything deleted is collected
 * in a TaskMoveData, so the removed objects stay reachable afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;

namespace Velrevio.Model.Commands.TaskCommands.Move
{
    public abstract class BoardSourceBase
    {
        protected abstract TaskReference GetChildReferenceInfo(IObjectContext context, Task child);
        protected abstract TaskReference TakeChildReference(IObjectContext context, Task child, Boolean removeChildReferences);

        public BoardSourceInfo GetMoveInfo(IObjectContext context, TaskReference taskReference, Boolean takeChildren, Boolean preventRowDelete)
        {
            return GetMoveInfo(context, taskReference.SectionRow, taskReference.Column, taskReference, takeChildren, preventRowDelete);
        }

        public BoardSourceInfo GetMoveInfo(IObjectContext context, BoardSectionRow originalSectionRow, BoardColumn originalColumn, TaskReference taskReference, Boolean takeChildren, Boolean preventRowDelete)
        {
            BoardSourceInfo info = new BoardSourceInfo();
            // Step marker wrapped into any exception below, so the message tells how far the
            // method got; a failure inside CollectChildren reports "1.2", one while counting
            // section rows after ".5" reports "1.2.3.4.5".
            string thisOrderId = "1";
            try
            {
                info.Task = MoveHelpers.ConvertTaskToCommandArgsTask(taskReference.Task);
                info.TaskReference = MoveHelpers.ConvertTaskReferenceToCommandArgsTaskReference(taskReference);

                thisOrderId += ".2";
                if (takeChildren)
                {
                    CollectChildren(context, info, taskReference.Task);
                }

                thisOrderId += ".3";
                if (originalSectionRow != null)
                {
                    bool oneInRow = true;
                    // When the section or its board is not loaded, the row is treated as holding
                    // only this task.
                    if (originalSectionRow.Section != null && originalSectionRow.Section.Board != null)
                        oneInRow = originalSectionRow.TaskReferences.Count() == 1;

                    bool isMaster = originalColumn.IsMaster;
                    thisOrderId += ".4";
                    var boardRow = originalSectionRow.Row;
                    if (boardRow == null)
                    {
                        // Falls back to a repository lookup by RowId when the navigation property
                        // is not loaded.
                        boardRow = context.GetRepository<BoardRow>().Find(s => s.Id.Equals(originalSectionRow.RowId)).FirstOrDefault();

                    }
                    thisOrderId += ".5";
                    // True when the board row has exactly one section row in the column's section;
                    // that row is then kept, since deleting it would leave the section without a
                    // row for this board row.
                    bool onlyRowInSection = null != boardRow && null != originalColumn.Lane
                    && (boardRow.SectionRows.Where(sr => sr.SectionId.Equals(originalColumn.Lane.SectionId)).Count() == 1);

                    thisOrderId += ".6";
                    // Example: the only task in the row (oneInRow true) in a non-master column,
                    // with the row not alone in its section and no prevent flag, gives deleteRow
                    // true; if onlyRowInSection is true the row survives whatever the other flags
                    // say.
                    Boolean deleteRow = (oneInRow || isMaster) && !onlyRowInSection && !preventRowDelete;
                    thisOrderId += ".7";
                    if (deleteRow)
                        info.DeletedSectionRowId = taskReference.SectionRowId;
                }
            }
            catch(Exception exc)
            {
                throw new Exception(thisOrderId, exc);
            }
            return info;
        }

        public TaskMoveData TakeTasks(IObjectContext context, TaskReference taskReference, Boolean deleteRow, Boolean removeTask, Boolean removeTaskReference, Boolean removeChildren, Boolean removeChildReferences, Boolean takeChildren)
        {
            var data = new TaskMoveData();
            data.Comments = new List<Comment>();
            data.Attachments = new List<Attachment>();
            data.NotifyMaps = new List<NotifyMap>();
            data.LoggedActivities = new List<LoggedActivity>();
            var board = taskReference.Board;
            var boardRow = taskReference.SectionRow;
            var task = taskReference.Task;

            data.Task = task;
            data.ShallowCopyTask = ModelCopy.ShallowCopyTask(taskReference.Task);

            // Member maps are unlinked from both the workspace member and the task before
            // deletion; the ToList snapshot keeps the loop independent of those removals.
            if (removeTask)
            {
                data.NotifyMaps.AddRange(task.MemberMaps);
                task.MemberMaps.ToList().Do(nm =>
                    {
                        nm.WorkspaceMember.TaskMaps.Remove(nm);
                        nm.Task = null;
                        nm.WorkspaceMember = null;
                        context.GetRepository<NotifyMap>().Delete(nm);
                    });
                task.MemberMaps.Clear();
            }
            // The reference always leaves the board's collection and is always recorded in
            // data.References; removeTaskReference only controls whether it is also deleted from
            // the repository.
            board.TaskReferences.Remove(taskReference);
            data.References.Add(taskReference);
            if (removeTaskReference)
                context.GetRepository<TaskReference>().Delete(taskReference);
            // Children are taken before the parent's own fields, comments and attachments are
            // deleted, so the recursion still sees the intact child collection.
            if (takeChildren)
            {
                var children = task.ChildTasks.ToList();
                foreach (var child in children)
                {
                    TakeChildren(context, data, child, 
                        removeChildReferences, 
                        removeChildren);
                }
            }

            if (removeTask)
            {
                task.Fields.ToList().Do(f => context.GetRepository<TaskField>().Delete(f));
                task.Fields.Clear();
                data.Comments.AddRange(task.Comments);
                task.Comments.ToList().Do(tc => context.GetRepository<Comment>().Delete(tc));
                task.Comments.Clear();
                // Logged activities are found through the repository by TaskId rather than through
                // a navigation collection.
                var activities = context.GetRepository<LoggedActivity>().Find(la => la.TaskId == task.Id).ToList();
                data.LoggedActivities.AddRange(activities);
                activities.Do(la => context.GetRepository<LoggedActivity>().Delete(la));
                activities.Clear();

                data.Attachments.AddRange(task.Attachments);
                task.Attachments.ToList().Do(ta =>
                    {
                        context.GetRepository<Attachment>().Delete(ta);
                        ta.Task = null;
                    });

                task.Attachments.Clear();
                context.GetRepository<Task>().Delete(task);
            }

            if (deleteRow)
            {
                // The section row is only archived when more than one section row shares its
                // section and row id. Remaining references in it, except the moved one and any
                // already in data.References, are archived as well.
                if (context.GetRepository<BoardSectionRow>().Find(sr => sr.SectionId.Equals(boardRow.SectionId) && sr.RowId.Equals(boardRow.RowId)).Count() > 1)
                {
                    var row = boardRow.Row;
                    ArchiveHelper.ArchiveAndRemoveBoardSectionRow(context, null, boardRow);
                    var tr =  context.GetRepository<TaskReference>().Find(t => t.SectionRowId == boardRow.Id && t.Id != taskReference.Id).ToList();
                    var remaining = tr.Where(t => !data.References.Any(d => d.Id.Equals(t.Id)));
                    var archivingUser = context.GetRepository<User>().FirstOrDefault(u => u.Name != string.Empty);
                    
                    remaining.Do(t => ArchiveHelper.ArchiveAndRemoveTaskReference(context, archivingUser.Id, null, t));
                }
            }
            return data;
        }

        /// <summary>
        /// Depth-first and post-order: each grandchild is added to data.Children before its parent,
        /// so the deepest tasks come first. With removeChildren the child's fields, comments,
        /// attachments, activities and member maps are deleted, collected into data, and the task
        /// itself is deleted.
        /// </summary>
        protected void TakeChildren(
            IObjectContext context,
            TaskMoveData data,
            Task childTask,
            Boolean removeChildReferences,
            Boolean removeChildren)
        {
            foreach (var subChildTask in childTask.ChildTasks.ToList())
            {
                TakeChildren(context, data, subChildTask, 
                    removeChildReferences,
                    removeChildren);
            }

            data.Children.Add(childTask);
            if (removeChildren)
            {
                // Clear Fields
                childTask.Fields.ToList().Do(f => context.GetRepository<TaskField>().Delete(f));
                var childParentTaskId = childTask.ParentTaskId;
                data.Comments.AddRange(childTask.Comments);
                childTask.Comments.ToList().Do(cc =>
                {
                    childTask.Comments.Remove(cc);
                    context.GetRepository<Comment>().Delete(cc);
                });

                // Attachments are looked up by TaskId in the repository, and the navigation
                // collection is then cleared separately.
                var attachments = context.GetRepository<Attachment>().Find(a => a.TaskId == childTask.Id).ToList();
                data.Attachments.AddRange(attachments);
                attachments.Do(a => {
                    context.GetRepository<Attachment>().Delete(a);
                    a.Task = null;
                });
                childTask.Attachments.Clear();
                // Clear TaskActivities
                var activities = context.GetRepository<LoggedActivity>().Find(la => la.TaskId == childTask.Id).ToList();
                data.LoggedActivities.AddRange(activities);
                activities.Do(la => context.GetRepository<LoggedActivity>().Delete(la));
                activities.Clear();
                // Clear Members
                data.NotifyMaps.AddRange(childTask.MemberMaps);
                childTask.MemberMaps.ToList().Do(nm =>
                {
                    nm.WorkspaceMember.TaskMaps.Remove(nm);
                    nm.Task = null;
                    nm.WorkspaceMember = null;
                    context.GetRepository<NotifyMap>().Delete(nm);
                });
                childTask.MemberMaps.Clear();
                context.GetRepository<Task>().Delete(childTask);
                childTask.ParentTaskId = childParentTaskId; // Make sure the parent task is saved so the child reference can be recreated on undo
                childTask.Fields.Clear();
            }
            Task parent = null;
            if (childTask.ParentTaskId.HasValue)
                parent = data.Task.Id.Equals(childTask.ParentTaskId.Value) ? data.Task : null;
            // Reference removal stays on only for a child with no parent, or a direct child of a
            // moved task that has no parent itself. Example: moved task T without a parent, child
            // C of T, grandchild G of C; C keeps the flag, but for G the parent resolves to null
            // because C is not data.Task, so the flag turns false.
            if (removeChildReferences)
                removeChildReferences = !childTask.ParentTaskId.HasValue || (parent != null && !parent.ParentTaskId.HasValue);

            var childReference = TakeChildReference(context, childTask, removeChildReferences);
            if (childReference != null)
                data.References.Add(childReference);
        }

        /// <summary>
        /// Pre-order walk adding each descendant and its reference snapshot at the same index of
        /// Children and ChildReferences; a task without children adds nothing.
        /// </summary>
        protected void CollectChildren(
            IObjectContext context,
            BoardSourceInfo info,
            Task task)
        {
            foreach (var childTask in task.ChildTasks.ToList())
            {
                info.Children.Add(MoveHelpers.ConvertTaskToCommandArgsTask(childTask));
                info.ChildReferences.Add(MoveHelpers.ConvertTaskReferenceToCommandArgsTaskReference(GetChildReferenceInfo(context, childTask)));
                CollectChildren(context, info, childTask);
            }
        }
    }
}
