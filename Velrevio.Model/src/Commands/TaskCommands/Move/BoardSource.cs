/*
 * Reads child references from the archive instead of live boards, converting them into
 * TaskReference objects. TakeChildReference also deletes the archived row when asked, and
 * GetChildReferenceInfo leaves it.
 */
using System;
using System.Linq;
using Velrevio.Model.Data;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velrevio.Model.Commands.TaskCommands.Move
{
    public class BoardSource : BoardSourceBase
    {
        protected override TaskReference TakeChildReference(IObjectContext context, Task child, bool removeChildReference)
        {
            // If a child has several archived references, the first one found is used.
            ArchivedTaskReference childReference = context.GetRepository<ArchivedTaskReference>().FirstOrDefault(tr => tr.TaskId.Equals(child.Id));
            TaskReference taskReference = MoveHelpers.TaskReferenceFromArchive(context, childReference, child);
            if (removeChildReference)
                context.GetRepository<ArchivedTaskReference>().Delete(childReference);
            return taskReference;
        }

        protected override TaskReference GetChildReferenceInfo(IObjectContext context, Velrevio.Model.Task child)
        {
            ArchivedTaskReference childReference = context.GetRepository<ArchivedTaskReference>().FirstOrDefault(tr => tr.TaskId.Equals(child.Id));
            return MoveHelpers.TaskReferenceFromArchive(context, childReference, child);
        }
    }
}
