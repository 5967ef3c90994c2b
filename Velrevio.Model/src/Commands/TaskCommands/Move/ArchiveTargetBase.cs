/*
 * Writes a TaskMoveData package into the archive. PutTasks archives the root reference with no
 * parent, then each child reference linked to its parent's reference, then each task's relations
 * and task row. Every archived reference and task row is upserted: any row with the same id is
 * deleted before the new one is added. Subclasses can override IsDeleted to mark the archived
 * tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velrevio.Model.Commands.TaskCommands.Move
{
    public abstract class ArchiveTargetBase
    {
        public void PutTasks(Data.IObjectContext context, User user, TaskMoveData data, bool addChildReferences)
        {
            // The root reference is the one whose TaskId is the root task's id, and there must be
            // exactly one.
            TaskReference taskReference = data.References.Where(tr => tr.TaskId.Equals(data.Task.Id)).Single();
            ArchivedTaskReference archivedReference = MoveHelpers.ArchiveFromTaskReference(user, taskReference, null);

            // Deleting the row first means archiving again replaces the earlier row with the same
            // id instead of duplicating it.
            context.GetRepository<ArchivedTaskReference>().Find(tr => tr.Id.Equals(archivedReference.Id)).ToList().Do(atr => context.GetRepository<ArchivedTaskReference>().Delete(atr));
            context.GetRepository<ArchivedTaskReference>().Add(archivedReference);

            foreach (var childReference in data.References.Except(new List<TaskReference>() { taskReference }))
            {
                Task child = data.Children.Single(t => t.Id.Equals(childReference.TaskId));
                // The parent reference is the one whose TaskId is the child's ParentTaskId, so
                // every child's parent must have a reference in the package. Example: R, A under
                // R, B under A gives A the archived parent R's reference and B the archived parent
                // A's reference, which is the chain CollectChildData follows.
                TaskReference parentReference = data.References.Single(tr => tr.TaskId.Equals(child.ParentTaskId));
                if (addChildReferences)
                {
                    ArchivedTaskReference archived = MoveHelpers.ArchiveFromTaskReference(user, childReference, parentReference.Id);
                    context.GetRepository<ArchivedTaskReference>().Find(tr => tr.Id.Equals(archived.Id)).ToList().Do(atr => context.GetRepository<ArchivedTaskReference>().Delete(atr));
                    context.GetRepository<ArchivedTaskReference>().Add(archived);
                }
                else
                {
                    // Without addChildReferences, the child's archived reference must already
                    // exist (Single), and only its ArchivedParent is rewired.
                    context.GetRepository<ArchivedTaskReference>().Single(a => a.Id.Equals(childReference.Id)).ArchivedParent = parentReference.Id;
                }
            }

            ArchiveRelations(context, data.Task, data);
            // The root is archived from ShallowCopyTask and the children from themselves. The root
            // reference id is passed for every task, root or child.
            ArchivedTask archivedTask = MoveHelpers.ArchiveFromTask(user, data.ShallowCopyTask, taskReference.Id, IsDeleted);
            context.GetRepository<ArchivedTask>().Find(t => t.Id.Equals(archivedTask.Id)).ToList().Do(at => context.GetRepository<ArchivedTask>().Delete(at));
            context.GetRepository<ArchivedTask>().Add(archivedTask);

            foreach (var child in data.Children)
            {
                ArchiveRelations(context, child, data);
                ArchivedTask archivedChild = MoveHelpers.ArchiveFromTask(user, child, taskReference.Id, IsDeleted);
                context.GetRepository<ArchivedTask>().Find(t => t.Id.Equals(archivedChild.Id)).ToList().Do(at => context.GetRepository<ArchivedTask>().Delete(at));
                context.GetRepository<ArchivedTask>().Add(archivedChild);
            }
        }
        protected virtual bool IsDeleted { get { return false; } }

        /// <summary>
        /// Attachments, Comments, NotifyMaps and LoggedActivities are enumerated directly, so each
        /// must be non-null. Fields are copied into the archive first, then each one is passed to
        /// ArchiveAndRemoveTaskField.
        /// </summary>
        private void ArchiveRelations(Data.IObjectContext context, Task task, TaskMoveData data)
        {
            task.Fields.Do(f => context.GetRepository<ArchivedTaskField>().Add(MoveHelpers.ArchiveFromTaskField(f)));
            data.Attachments.Where(a => a.TaskId == task.Id).Do(a => context.GetRepository<ArchivedAttachment>().Add(MoveHelpers.ArchiveFromAttachment(a)));
            data.Comments.Where(c => c.TaskId == task.Id).Do(c => context.GetRepository<ArchivedComment>().Add(MoveHelpers.ArchiveFromComment(c)));
            data.NotifyMaps.Where(n => n.TaskId == task.Id).Do(nm => context.GetRepository<ArchivedNotifyMap>().Add(MoveHelpers.ArchiveFromNotifyMap(nm)));
            data.LoggedActivities.Where(n => n.TaskId == task.Id).Do(la => context.GetRepository<ArchivedLoggedActivity>().Add(MoveHelpers.ArchiveFromLoggedActivity(la)));

            task.Fields.Do(af => Utils.ArchiveHelper.ArchiveAndRemoveTaskField(context, af));
        }
    }
}
