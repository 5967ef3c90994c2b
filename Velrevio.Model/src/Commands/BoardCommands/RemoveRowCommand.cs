/*
 * Removes a board row and can restore it on undo. Execute writes a changelog entry under the
 * ActionId, archives the row, and detaches it from the board. Undo rebuilds the row and its tasks,
 * task references, attachments, comments and unreferenced subtasks. The undo args hold a converted
 * copy of the row and the board's row order, and they share the ActionId with the forward args.
 * ExecuteUndo takes one of two paths. For notifications it rebuilds from the archived data carried
 * in the args. Otherwise it reads the ArchivedTask and ArchivedTaskReference repositories and
 * deletes those records afterwards.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Communications;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using System.Linq;
using System;
using System.Collections.Generic;
using Velrevio.Model.Commands.TaskCommands.Move;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class RemoveRowCommand : VelrevioCommand<RemoveRowCommandArgs, RemoveRowUndoCommandArgs>
    {
        /// <summary>
        /// Tasks already rebuilt by ExecuteUndo. A parent or a task reached through several
        /// references is built only once. The list is never cleared, so it lasts across every undo
        /// run on this command instance.
        /// </summary>
        private List<Task> addedTasks = new List<Task>();

        /// <summary>
        /// A new ActionId is made for each removal. It ties together the changelog entries that
        /// undo must later delete.
        /// </summary>
        public RemoveRowCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid boardId, Guid rowId, bool isUserInvoked)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(boardId));

            return new RemoveRowCommandArgs
            {
                UserId = userId,
                BoardId = boardId,
                Id = rowId,
                ActionId = Guid.NewGuid(),
                IsUserInvoked = isUserInvoked
            };
        }

        /// <summary>
        /// Must run while the row is still on the board. Both the row copy and DesiredList are read
        /// from the board's current state. ActionId is copied over so undo can find the logged
        /// entries.
        /// </summary>
        public override RemoveRowUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RemoveRowCommandArgs args)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            var row = board.Rows.Single(r => r.Id.Equals(args.Id));

            return new RemoveRowUndoCommandArgs
            {
                UserId = args.UserId,
                BoardId = args.BoardId,
                BoardRow = MoveHelpers.ConvertRowToCommandArgsRow(context, row),
                DesiredList = board.OrderedRows.Select(r => r.Id).ToList(),
                ActionId = args.ActionId
            };
        }

        /// <summary>
        /// Redo replays the same args, including the same ActionId.
        /// </summary>
        public override RemoveRowCommandArgs BuildRedoCommandArgs(IObjectContext context, RemoveRowCommandArgs oldArgs, RemoveRowUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RemoveRowCommandArgs args)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.Id));

            // The removal is logged under ActionId, so RemoveLogsForAction in ExecuteUndo can drop
            // exactly these entries.
            ChangelogHelper.LogRowRemoved(context, args.ActionId, board, args.UserId, row, args.IsUserInvoked);
            ArchiveHelper.ArchiveAndRemoveBoardRow(context, args.UserId, null, row);
            board.OrderedRows.Remove(row);
        }

        public override void ExecuteUndo(IObjectContext context, RemoveRowUndoCommandArgs args)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(board.WorkspaceId));

            // Deletes the changelog entries written by Execute for this ActionId.
            ChangelogHelper.RemoveLogsForAction(context, args.ActionId);

            BoardRow newRow = null;

            // Notifications rebuild the row from the copy in the args. A local undo restores it
            // from the archive repository.
            if (args.IsNotification)
            {
                newRow = MoveHelpers.BoardRowFromArchive(context, args.BoardRow);
            }
            else
            {
                newRow = ArchiveHelper.RestoreBoardRow(context, args.BoardRow.Id);
            }

            // Puts the row back at its old position, using the row order saved before the removal.
            board.OrderedRows.Insert(newRow, args.DesiredList);
            board.OrderedRows.OrderBy(or => or.Order);

            // These are deferred LINQ queries, so they run again each time they are enumerated.
            // memberIds is queried again on every Contains call.
            var taskReferences = args.BoardRow.SectionRows.SelectMany(sr => sr.TaskReferences);
            var tasks = args.BoardRow.SectionRows.SelectMany(sr => sr.Tasks);
            var memberIds = context.GetRepository<WorkspaceMember>().GetAll().Select(wm => wm.Id);
            // Subtasks with a card in this row are restored through their own reference.
            var referencedTaskIds = taskReferences.Select(tr => tr.TaskId).ToList();

            if (args.IsNotification)
            {
                // For each reference in the row, the parent task is resolved first. Then the task
                // itself is resolved, and finally the reference is built on top of that task.
                taskReferences.Do(tr => {

                    var archivedTask = tasks.Single(t => t.Id.Equals(tr.TaskId));
                    Task parentTask = null;
                    if (archivedTask.ParentTaskId.HasValue)
                    {
                        // The parent is looked for among the tasks already rebuilt, then among the
                        // row's own tasks in the args. It is recorded only if it was built.
                        parentTask = addedTasks.FirstOrDefault(t => t.Id.Equals(archivedTask.ParentTaskId.Value));

                        if (parentTask == null)
                        {
                            parentTask = MoveHelpers.TaskFromArchive(context, tasks.FirstOrDefault(t => t.Id.Equals(archivedTask.ParentTaskId.Value)), null);

                            if (parentTask != null) AddTask(parentTask);
                        }
                    }

                    // If an earlier reference already rebuilt this task, that instance is used
                    // again instead of building it twice.
                    var task = addedTasks.FirstOrDefault(t => t.Id.Equals(archivedTask.Id));
                    if (task == null)
                    {
                        task = MoveHelpers.TaskFromArchive(context, archivedTask, parentTask);
                        AddTask(task);
                    }

                    var taskReference = MoveHelpers.TaskReferenceFromArchive(context, tr, task);

                    // The reference is attached to the board named by its own BoardId, looked up
                    // again rather than assumed to be args.BoardId.
                    var taskBoard = context.GetRepository<Board>().Single(b => b.Id.Equals(taskReference.BoardId));
                    taskBoard.TaskReferences.Add(taskReference);
                    taskBoard.TaskReferences.OrderBy(tref => tref.Order);

                    // attachments
                    var attachments = ArchiveHelper.RestoreAttachmentsForTask(context, task.Id);
                    attachments.Do(a => task.Attachments.Add(a));

                    // comments
                    var comments = ArchiveHelper.RestoreCommentsForTask(context, task.Id).ToList();
                    comments.ToList().Do(c => {
                        // We only restore comments that are from existing members.
                        if(memberIds.Contains(c.CreatedById))
                        {
                            task.Comments.Add(c);
                            context.GetRepository<Comment>().Add(c);
                        }
                    });

                    // The task and reference are added to their repositories only after
                    // attachments and comments are attached.
                    context.GetRepository<Task>().Add(task);
                    context.GetRepository<TaskReference>().Add(taskReference);

                    // restore the child tasks of this task
                    RestoreChildTasks(context, task, memberIds, referencedTaskIds);
                });
            }
            else
            {
                taskReferences.Do(tr => {
                    // In the non-notification path, task data comes from the archive repository
                    // instead of the copy in the args.
                    ArchivedTask archTask = context.GetRepository<ArchivedTask>().Single(at => at.Id.Equals(tr.TaskId));
                    Task parentTask = null;
                    if (archTask.ParentTaskId.HasValue)
                    {
                        parentTask= addedTasks.FirstOrDefault(t => t.Id.Equals(archTask.ParentTaskId.Value));

                        if(parentTask == null)
                        {
                            // The parent's archived record is read from the ArchivedTask
                            // repository.
                            parentTask = MoveHelpers.TaskFromArchive(context, context.GetRepository<ArchivedTask>()
                                .Single(t => t.Id.Equals(archTask.ParentTaskId.Value)), null);

                            if (parentTask != null) AddTask(parentTask);
                        }
                    }

                    var task = addedTasks.FirstOrDefault(t => t.Id.Equals(archTask.Id));
                    if(task == null)
                    {
                        task = MoveHelpers.TaskFromArchive(context, archTask, parentTask);
                        AddTask(task);
                    }

                    // The reference is also rebuilt from its archived record, matched by the
                    // reference's id.
                    ArchivedTaskReference archTaskRef = context.GetRepository<ArchivedTaskReference>().Single(atr => atr.Id.Equals(tr.Id));

                    var taskReference = MoveHelpers.TaskReferenceFromArchive(context, archTaskRef, task);

                    var taskBoard = context.GetRepository<Board>().Single(b => b.Id.Equals(taskReference.BoardId));
                    taskBoard.TaskReferences.Add(taskReference);
                    taskBoard.TaskReferences.OrderBy(tref => tref.Order);

                    // attachments
                    var attachments = ArchiveHelper.RestoreAttachmentsForTask(context, task.Id);
                    attachments.Do(a => task.Attachments.Add(a));

                    // comments
                    var comments = ArchiveHelper.RestoreCommentsForTask(context, task.Id).ToList();
                    comments.ToList().Do(c => {
                        // We only restore comments that are from existing members.
                        if (memberIds.Contains(c.CreatedById))
                        {
                            task.Comments.Add(c);
                            context.GetRepository<Comment>().Add(c);
                        }
                    });

                    context.GetRepository<Task>().Add(task);
                    context.GetRepository<TaskReference>().Add(taskReference);

                    // restore the child tasks of this task
                    RestoreChildTasks(context, task, memberIds, referencedTaskIds);
                });

                // Finally remove the archived tasks and task references
                args.BoardRow.SectionRows.Do(sr => {
                    // These deletions run only after the loop. Every archived record is still
                    // readable while the references are rebuilt. Unreferenced child tasks have
                    // their records deleted inside RestoreChildTasks instead.
                    sr.TaskReferences.Do(tr => {
                        context.GetRepository<ArchivedTask>().Delete(context.GetRepository<ArchivedTask>().Single(t => t.Id.Equals(tr.TaskId)));
                        context.GetRepository<ArchivedTaskReference>().Delete(context.GetRepository<ArchivedTaskReference>().Single(tref => tref.Id.Equals(tr.Id)));
                    });
                });
            }

            // Saving comes before reading item ids, because the save gives new ids to the restored
            // items.
            context.SaveChanges();

            // Update the item ids for all the sections and tasks within.
            // They will have changed during the save process.
            args.BoardRow.SectionRows.SelectMany(sr => sr.Tasks).Do(t => t.ItemId = GetTaskItemId(context, t.Id));
        }

        /// <summary>
        /// Ignores a task whose id is already in the list, so each task appears only once.
        /// </summary>
        private void AddTask(Task task)
        {
            if (addedTasks.Where(t => t.Id.Equals(task.Id)).Count() > 0) return;
            addedTasks.Add(task);
        }

        /// <summary>
        /// Recursively restores archived children of the parent that have no reference in the row,
        /// depth first, deleting each archive record once its task is rebuilt.
        /// </summary>
        private void RestoreChildTasks(IObjectContext context, Task parent, IEnumerable<Guid> memberIds, IList<Guid> referencedTaskIds)
        {
            // Finds archived tasks whose ParentTaskId equals the rebuilt parent's id.
            var childTasks = context.GetRepository<ArchivedTask>().Find(ct => ct.ParentTaskId.HasValue && ct.ParentTaskId.Value.Equals(parent.Id));
            // Children with a reference in the row are skipped, since the reference loop rebuilds
            // them. ToList copies the matches before the loop deletes archive records. Example: A
            // is referenced, B is A's child, and C is B's child, and neither B nor C is
            // referenced. Then B is rebuilt here, and C is rebuilt in the recursive call.
            childTasks.Where(ct => !referencedTaskIds.Contains(ct.Id)).ToList().Do(ct => {
                var task = MoveHelpers.TaskFromArchive(context, ct, parent);
                // attachments
                var attachments = ArchiveHelper.RestoreAttachmentsForTask(context, task.Id);
                attachments.Do(a => task.Attachments.Add(a));

                // comments
                var comments = ArchiveHelper.RestoreCommentsForTask(context, task.Id).ToList();
                comments.ToList().Do(c => {
                    // We only restore comments that are from existing members.
                    if (memberIds.Contains(c.CreatedById))
                    {
                        task.Comments.Add(c);
                        context.GetRepository<Comment>().Add(c);
                    }
                });

                context.GetRepository<Task>().Add(task);
                // The archive record is removed once the live task has been built from it.
                context.GetRepository<ArchivedTask>().Delete(ct);

                // Recursion stops when a task has no archived children left.
                RestoreChildTasks(context, task, memberIds, referencedTaskIds);

            });
        }
    }
}
