/*
 * Move target that records each placed child reference as an archived reference rather than a live
 * one.
 */
namespace Velrevio.Model.Commands.TaskCommands.Move
{
    using Velrevio.Model.Data;

    public class CommandArgsBoardTarget : BoardTargetBase
    {
        protected override void PutChildReference(IObjectContext context, User user, Board board, BoardSectionRow sectionRow, TaskReference childReference, bool addChildReferences)
        {
            // When addChildReferences is false, nothing is written.
            if (addChildReferences)
            {
                // The archived copy keeps the reference's Id, order and column and gets no archive
                // parent; the next line points it at the target section row.
                var archivedReference = MoveHelpers.ArchiveFromTaskReference(user, childReference, null);
                archivedReference.SectionRowId = sectionRow.Id;
                context.GetRepository<ArchivedTaskReference>().Add(archivedReference);
            }
        }
    }
}
