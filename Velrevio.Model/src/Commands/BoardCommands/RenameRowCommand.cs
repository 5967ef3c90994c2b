/*
 * Renames a board row with undo support. The undo args capture the row's current name, Execute
 * writes the new name, and ExecuteUndo writes the captured name back. Redo reuses the original
 * args.
 */
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;
using System.Linq;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class RenameRowCommand : VelrevioCommand<RenameRowCommandArgs, RenameRowUndoCommandArgs>
    {
        public RenameRowCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid rowId, string name)
        {
            var args = new RenameRowCommandArgs { UserId = userId, Id = rowId, Name = name };
            return args;
        }

        public override RenameRowUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RenameRowCommandArgs args)
        {
            // Reads the name from the repository, so this must be built before Execute runs. If it
            // were built afterwards, it would hold the new name and undo would change nothing.
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.Id));
            var undoArgs = new RenameRowUndoCommandArgs { UserId = args.UserId, Id = args.Id, Name = row.Name };
            return undoArgs;
        }

        public override RenameRowCommandArgs BuildRedoCommandArgs(IObjectContext context, RenameRowCommandArgs oldArgs, RenameRowUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RenameRowCommandArgs args)
        {
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.Id));
            // No check is made on the name, so any string, null included, is stored as given.
            row.Name = args.Name;
        }

        public override void ExecuteUndo(IObjectContext context, RenameRowUndoCommandArgs args)
        {
            // The undo args have the same Id and Name shape, so undo is the same write using the
            // saved name.
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.Id));
            row.Name = args.Name;
        }
    }
}
