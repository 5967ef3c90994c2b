/*
 * Takes child references from live boards. An existing live reference is detached from its board,
 * and deleted when asked. A missing one is restored from its archived reference or created as a
 * temporary one. GetChildReferenceInfo returns a reference without detaching or deleting anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.TaskCommands.Move
{
    public class BoardMasterSource : BoardSourceBase
    {
        protected override TaskReference TakeChildReference(IObjectContext context, Task child, bool removeChildReference)
        {
            // SingleOrDefault throws if the child has more than one live reference.
            TaskReference childReference = context.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(child.Id)).SingleOrDefault();
            if (childReference != null)
            {
                Board b = context.GetRepository<Board>().Single(b0 => b0.Id.Equals(childReference.BoardId));
                b.TaskReferences.Remove(childReference);
                if (removeChildReference)
                    context.GetRepository<TaskReference>().Delete(childReference);  
            }
            else 
            {
                // Child may not have a reference
                Task parent = null;
                // parent is only loaded when the child has a ParentTaskId. The short-circuit below
                // keeps a null parent from being dereferenced.
                if (child.ParentTaskId.HasValue)
                    parent = context.GetRepository<Task>().Single(t => t.Id.Equals(child.ParentTaskId.Value));

                // Top-level tasks and direct children of a top-level task get their archived
                // reference restored. Other tasks get a temporary reference. If no archived
                // reference matches the task, a temporary reference is used as well.
                ArchivedTaskReference archivedReference = null;
                // When removeChildReference is false the archive is not consulted, so the
                // reference is always temporary.
                if (removeChildReference && (!child.ParentTaskId.HasValue || !parent.ParentTaskId.HasValue))
                    archivedReference = context.GetRepository<ArchivedTaskReference>().Find(atr => atr.TaskId.Equals(child.Id)).FirstOrDefault();
                if (archivedReference != null)
                    childReference = Utils.ArchiveHelper.RestoreTaskReference(context, archivedReference.Id);
                else
                    childReference = Utils.ArchiveHelper.RestoreTaskReferenceTemporaryByTaskId(context, child.Id);
            }
            return childReference;
        }

        protected override TaskReference GetChildReferenceInfo(IObjectContext context, Task child)
        {
            // FirstOrDefault tolerates several live references. A temporary one is only created
            // when there are none.
            TaskReference childReference = context.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(child.Id)).FirstOrDefault();
            if (childReference == null)
                childReference = Utils.ArchiveHelper.RestoreTaskReferenceTemporaryByTaskId(context, child.Id);
            return childReference;
        }
    }
}
