/*
 * Places a child reference on a live board section row and removes any archived reference with the
 * same id.
 */
using System;
using System.Linq;
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.TaskCommands.Move
{
    public class BoardMasterTarget : BoardTargetBase
    {
        protected override void PutChildReference(Data.IObjectContext context, User user, Board board, BoardSectionRow sectionRow, TaskReference childReference, bool addChildren)
        {
            childReference.SectionRow = sectionRow;
            board.TaskReferences.Add(childReference);
            // The repository add happens only when addChildren is set. Otherwise the reference is
            // only attached through the board's collection.
            if (addChildren)
                context.GetRepository<TaskReference>().Add(childReference);
            // Removing the archived copy stops the same reference from existing both live and
            // archived.
            ArchivedTaskReference atr = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.Id.Equals(childReference.Id)).FirstOrDefault();
            if (atr != null)
                context.GetRepository<ArchivedTaskReference>().Delete(atr);
        }
    }
}
