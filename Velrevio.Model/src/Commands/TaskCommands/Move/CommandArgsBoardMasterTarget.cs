/*
 * Move target whose PutChildReference always throws NotSupportedException, so any move that
 * reaches placing a child reference here fails.
 */
namespace Velrevio.Model.Commands.TaskCommands.Move
{
    using System;
    using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
    using Velrevio.Model.Data;

    public class CommandArgsBoardMasterTarget : BoardTargetBase
    {
        protected override void PutChildReference(IObjectContext context, User user, Board board, BoardSectionRow sectionRow, TaskReference childReference, bool addChildReferences)
        {
            throw new NotSupportedException();
        }
    }
}
