/*
 * Moves tasks out of the archive into live entities, packed as a TaskMoveData. The main TakeTasks
 * overload gathers the archived rows below a task reference by following ArchivedParent links
 * recursively. It then rebuilds the root task and its descendants and their references, restores
 * each task's attachments, comments, notify maps and logged activities, and deletes the archived
 * rows it used. TakeTasksArchiveSpecial does the same for a single task with no children, taking
 * the archived reference from the caller. The BoardSourceInfo overload builds the same package
 * from command-argument models, and it deletes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velrevio.Model.Commands.TaskCommands.Move
{
    public class ArchiveSource
    {
        /// <summary>
        /// Exactly one collected archived task must have taskId, which means its ArchivedParent
        /// must equal taskReferenceId, or Single throws. removeChildReferences decides whether the
        /// children's archived references are deleted along with the root's.
        /// </summary>
        public TaskMoveData TakeTasks(Data.IObjectContext context, Guid taskId, Guid taskReferenceId, bool removeChildReferences)
        {
            TaskMoveData taskData = new TaskMoveData();

            List<ArchivedTask> archivedTasks = new List<ArchivedTask>();
            List<ArchivedTaskReference> archivedReferences = new List<ArchivedTaskReference>();

            CollectChildData(context, archivedTasks, archivedReferences, taskReferenceId);

            // The root reference is added after collection because CollectChildData only finds
            // rows whose ArchivedParent points at a reference, and the root reference is where the
            // search starts, not a child of it.
            archivedReferences.Add(context.GetRepository<ArchivedTaskReference>().Single(tr => tr.Id.Equals(taskReferenceId)));

            ArchivedTask archivedTask = archivedTasks.Where(t => t.Id.Equals(taskId)).Single();
            Task task = MoveHelpers.TaskFromArchive(context, archivedTask, null);
            taskData.Task = task;
            // Descendants are appended depth-first in pre-order. Example: R has children A and C,
            // and A has child B, which gives Children = [A, B, C].
            RestoreChildren(context, archivedTasks, taskData.Children, task);

            ArchivedTaskReference archivedTaskReference = archivedReferences.Where(tr => tr.Id.Equals(taskReferenceId)).Single();
            TaskReference taskReference = MoveHelpers.TaskReferenceFromArchive(context, archivedTaskReference, null);
            taskData.References.Add(taskReference);
            foreach (var child in taskData.Children)
            {
                // Each restored child needs exactly one reference in the collected list, and that
                // list includes the root's, or Single throws.
                ArchivedTaskReference archivedChildReference = archivedReferences.Single(tr => tr.TaskId.Equals(child.Id));
                TaskReference childReference = MoveHelpers.TaskReferenceFromArchive(context, archivedChildReference, child);
                taskData.References.Add(childReference);
                // Relations are restored here for each child and afterwards for the root. Each
                // call only consumes the archived rows for that one task id.
                RestoreRelationsForTask(context, taskData, child);
            }

            RestoreRelationsForTask(context, taskData, task);

            // The root's archived reference is always deleted. The children's references are
            // deleted only under the flag below.
            context.GetRepository<ArchivedTaskReference>().Delete(archivedTaskReference);

            if (removeChildReferences)
            {
                // Visits every collected reference except the root's. A child's archived reference
                // is deleted only if the child has no parent, or if its parent is the root and the
                // root is itself top-level. Example: top-level R with child A and grandchild B
                // deletes A's reference and keeps B's. This matches the rule BoardMasterSource
                // uses when it restores references.
                archivedReferences.Except(new List<ArchivedTaskReference>() { archivedTaskReference }).Do(tr =>
                    {
                        // Every non-root collected reference must belong to a restored child, or
                        // Single throws.
                        var archivedChild = taskData.Children.Single(t => t.Id.Equals(tr.TaskId));
                        Task parent = null;
                        if (archivedChild.ParentTaskId.HasValue)
                            parent = taskData.Task.Id == archivedChild.ParentTaskId.Value ? taskData.Task : null;

                        if (!archivedChild.ParentTaskId.HasValue || (parent != null && !parent.ParentTaskId.HasValue))
                            context.GetRepository<ArchivedTaskReference>().Delete(tr);
                    });
            }

            // Every collected archived task is deleted, the root included, whatever
            // removeChildReferences says.
            archivedTasks.Do(t => context.GetRepository<ArchivedTask>().Delete(t));

            return taskData;
        }

        /// <summary>
        /// Restores one task with no descendants. taskId must match exactly one archived task, and
        /// the caller supplies the archived reference, which is deleted at the end together with
        /// that task.
        /// </summary>
        public TaskMoveData TakeTasksArchiveSpecial(Data.IObjectContext context, Guid taskId, ArchivedTaskReference archivedTaskReference, bool removeChildReferences)
        {
            TaskMoveData taskData = new TaskMoveData();

            List<ArchivedTask> archivedTasks = new List<ArchivedTask>();
            List<ArchivedTaskReference> archivedReferences = new List<ArchivedTaskReference>();

            archivedTasks.Add(context.GetRepository<ArchivedTask>().Single(t => t.Id == taskId));
            archivedReferences.Add(archivedTaskReference);

            ArchivedTask archivedTask = archivedTasks.Where(t => t.Id.Equals(taskId)).Single();
            Task task = MoveHelpers.TaskFromArchive(context, archivedTask, null);
            taskData.Task = task;

            TaskReference taskReference = MoveHelpers.TaskReferenceFromArchive(context, archivedTaskReference, null);
            taskData.References.Add(taskReference);
            RestoreRelationsForTask(context, taskData, task);

            context.GetRepository<ArchivedTaskReference>().Delete(archivedTaskReference);

            archivedTasks.Do(t => context.GetRepository<ArchivedTask>().Delete(t));

            return taskData;
        }

        /// <summary>
        /// Attachments are attached to the task passed in, whether it is the root or a child.
        /// </summary>
        private void RestoreRelationsForTask(Data.IObjectContext context, TaskMoveData data, Task task)
        {
            // Attachments are always restored and their archived rows deleted. They are not
            // recorded in the package.
            List<ArchivedAttachment> archivedAttachment = context.GetRepository<ArchivedAttachment>().Find(a => a.ArchivedTaskId == task.Id).ToList();
            archivedAttachment.Do(a =>
                {
                    var attachment = MoveHelpers.AttachmentFromArchive(a);
                    context.GetRepository<Attachment>().Add(attachment);
                    task.Attachments.Add(attachment);
                    context.GetRepository<ArchivedAttachment>().Delete(a);
                });

            // Every archived comment row is deleted, but a comment is only restored when its
            // CreatedById is still a WorkspaceMember id. Comments by others are dropped.
            var commentsToCheck = context.GetRepository<ArchivedComment>().Find(c => c.TaskId.Equals(task.Id));
            commentsToCheck.ToList().Do(c => 
                {
                    IEnumerable<Guid> workspaceMembers = context.GetRepository<WorkspaceMember>().GetAll().Select(wm => wm.Id);
                    if (workspaceMembers.Contains(c.CreatedById))
                    {
                        var comment = MoveHelpers.CommentFromArchive(c);
                        context.GetRepository<Comment>().Add(comment);
                        task.Comments.Add(comment);
                        // The list is created on first use, so it stays as it was when no comment
                        // is restored.
                        if (data.Comments == null)
                        {
                            data.Comments = new List<Comment>();
                        }
                        data.Comments.Add(comment);
                        context.GetRepository<ArchivedComment>().Delete(c);
                    }
                    else
                    {
                        context.GetRepository<ArchivedComment>().Delete(c);
                    }
                });

            // A notify map whose member is not found is skipped, and its archived row is left in
            // place, unlike comments.
            var notimapsToCheck = context.GetRepository<ArchivedNotifyMap>().Find(nm => nm.TaskId.Equals(task.Id));
            notimapsToCheck.ToList().Do(nm =>
            {
                // SingleOrDefault throws if more than one member has the id.
                var member = context.GetRepository<WorkspaceMember>().Find(m => m.Id.Equals(nm.WorkspaceMemberId)).SingleOrDefault();

                if (member != null)
                {
                    var nmap = MoveHelpers.NotifyMapFromArchive(nm);
                    context.GetRepository<NotifyMap>().Add(nmap);
                    // The map is linked to both the task and the member, and recorded in the
                    // package.
                    nmap.Task = task;
                    task.MemberMaps.Add(nmap);
                    member.TaskMaps.Add(nmap);
                    if (data.NotifyMaps == null)
                        data.NotifyMaps = new List<NotifyMap>();
                    data.NotifyMaps.Add(nmap);
                    context.GetRepository<ArchivedNotifyMap>().Delete(nm);
                }                
            });

            var actiToCheck = context.GetRepository<ArchivedLoggedActivity>().Find(la => la.TaskId.Equals(task.Id));
            actiToCheck.ToList().Do(la =>
            {
                var loggedActivity = MoveHelpers.LoggedActivityFromArchive(la);
                // TaskName is taken from the task as it is now, not from the archived activity.
                loggedActivity.TaskName = task.Name;
                context.GetRepository<LoggedActivity>().Add(loggedActivity);
                context.GetRepository<ArchivedLoggedActivity>().Delete(la);
            });
        }

        /// <summary>
        /// Rebuilds the task tree from the command-argument snapshot in sourceInfo rather than from
        /// archived rows. This overload deletes nothing from any repository.
        /// </summary>
        public TaskMoveData TakeTasks(Data.IObjectContext context, BoardSourceInfo sourceInfo, Guid taskId, Guid taskReferenceId, bool removeChildReferences)
        {
            TaskMoveData taskData = new TaskMoveData();

            CommandArgsModels.CommandArgsTask commandArgsTask = sourceInfo.Task;
            Task task = MoveHelpers.TaskFromArchive(context, commandArgsTask, null);
            taskData.Task = task;
            // Comments already carried by the rebuilt task are copied into the package so they
            // travel with it.
            if (taskData.Comments == null)
                taskData.Comments = new List<Comment>();
            taskData.Comments.AddRange(task.Comments.AsEnumerable());
            RestoreCommandArgsChildren(context, sourceInfo.Children, taskData.Children, task);

            CommandArgsModels.CommandArgsTaskReference commandArgsReference = sourceInfo.TaskReference;
            // Unlike the archive path, the root reference is given the rebuilt task.
            TaskReference taskReference = MoveHelpers.TaskReferenceFromArchive(context, commandArgsReference, task);
            taskData.References.Add(taskReference);
            foreach (var child in taskData.Children)
            {
                // Each restored child needs exactly one entry in sourceInfo.ChildReferences, or
                // Single throws.
                CommandArgsModels.CommandArgsTaskReference commandArgsChildReference = sourceInfo.ChildReferences.Where(tr => tr.TaskId.Equals(child.Id)).Single();
                TaskReference childReference = MoveHelpers.TaskReferenceFromArchive(context, commandArgsChildReference, child);
                taskData.References.Add(childReference);
            }

            return taskData;
        }

        /// <summary>
        /// Depth-first walk over reference links. Each level adds the tasks and references whose
        /// ArchivedParent equals the given reference id, then recurses on each reference found.
        /// Example: R1 has parent R0 and R2 has parent R1, so starting at R0 collects R1, then R2.
        /// The walk ends only if the ArchivedParent links form no cycle.
        /// </summary>
        private void CollectChildData(Data.IObjectContext context, List<ArchivedTask> archivedTasks, List<ArchivedTaskReference> archivedReferences, Guid taskReferenceId)
        {
            List<ArchivedTask> archived = context.GetRepository<ArchivedTask>().Find(t => t.ArchivedParent.HasValue && t.ArchivedParent.Value.Equals(taskReferenceId)).ToList();
            archivedTasks.AddRange(archived);

            List<ArchivedTaskReference> archivedRefs = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.ArchivedParent.HasValue && tr.ArchivedParent.Value.Equals(taskReferenceId)).ToList();
            archivedReferences.AddRange(archivedRefs);
            archivedRefs.Do(cr => { CollectChildData(context, archivedTasks, archivedReferences, cr.Id); });
        }

        /// <summary>
        /// Walks descendants by ParentTaskId instead of reference links, recursing on each child
        /// task id.
        /// </summary>
        private void CollectChildDataArchiveSpecial(Data.IObjectContext context, List<ArchivedTask> archivedTasks, List<ArchivedTaskReference> archivedReferences, Guid parentTaskId)
        {
            List<ArchivedTask> archived = context.GetRepository<ArchivedTask>().Find(t => t.ParentTaskId.HasValue && t.ParentTaskId.Value.Equals(parentTaskId)).ToList();
            archivedTasks.AddRange(archived);

            archived.Do(cr => {
                ArchivedTaskReference tr = archivedReferences.FirstOrDefault(tr0 => tr0.TaskId == cr.Id);
                if (tr != null)
                    archivedReferences.Add(tr);
                Guid? taskRef = tr == null ? null : (Guid?) tr.Id;  
                    CollectChildDataArchiveSpecial(context, archivedTasks, archivedReferences, cr.Id); });
        }

        /// <summary>
        /// Children are matched on ParentTaskId against the task just rebuilt, which is passed down
        /// as the parent, so each level links to its restored parent.
        /// </summary>
        private void RestoreChildren(Data.IObjectContext context, List<ArchivedTask> archivedTasks, List<Task> children, Task task)
        {
            List<ArchivedTask> archived = archivedTasks.Where(at => at.ParentTaskId.Equals(task.Id)).ToList();
            foreach (var at in archived)
            {
                Task t = MoveHelpers.TaskFromArchive(context, at, task);
                children.Add(t);
                RestoreChildren(context, archivedTasks, children, t);
            }
        }

        /// <summary>
        /// Same pre-order walk as RestoreChildren, over command-argument tasks.
        /// </summary>
        private void RestoreCommandArgsChildren(Data.IObjectContext context, List<CommandArgsModels.CommandArgsTask> archivedTasks, List<Task> children, Task task)
        {
            List<CommandArgsModels.CommandArgsTask> archived = archivedTasks.Where(at => at.ParentTaskId.Equals(task.Id)).ToList();
            foreach (var at in archived)
            {
                Task t = MoveHelpers.TaskFromArchive(context, at, task);
                children.Add(t);
                RestoreCommandArgsChildren(context, archivedTasks, children, t);
            }
        }
    }
}
