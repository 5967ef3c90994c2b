/*
 * Stores child references in the archive with a section row id instead of placing them on a live
 * board.
 */
using System;
using System.Linq;
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.TaskCommands.Move
{
    public class BoardTarget : BoardTargetBase
    {
        protected override void PutChildReference(Data.IObjectContext context, User user, Board board, BoardSectionRow sectionRow, TaskReference childReference, bool addChildren)
        {
            // With addChildren, any archived reference with the same id is replaced by a fresh one
            // that has no ArchivedParent.
            if (addChildren)
            {
                ArchivedTaskReference existing = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.Id.Equals(childReference.Id)).SingleOrDefault();
                if (existing != null)
                    context.GetRepository<ArchivedTaskReference>().Delete(existing);
                ArchivedTaskReference archived = MoveHelpers.ArchiveFromTaskReference(user, childReference, null);
                archived.SectionRowId = sectionRow.Id; 
                context.GetRepository<ArchivedTaskReference>().Add(archived);
            }
            else
            {
                // Otherwise the archived reference must already exist. Clearing ArchivedParent
                // makes it top-level, so CollectChildData no longer reaches it through a parent
                // reference.
                ArchivedTaskReference a = context.GetRepository<ArchivedTaskReference>().Single(a1 => a1.Id.Equals(childReference.Id));
                a.SectionRowId = sectionRow.Id;
                a.ArchivedParent = null;
            }
        }
    }
}
