/*
 * Restores a board into its workspace's ordered board list, but only when run against a context
 * that is not the in-memory one. BuildCommandArgs records the target board, the workspace and the
 * workspace's current board ids. Execute calls ArchiveHelper.RestoreBoard2 and appends the
 * returned board to OrderedBoards. The undo data carries no values, and redo reuses the original
 * arguments.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class RestoreBoardCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }
        [DataMember]
        public Guid BoardId { get; set; }
        [DataMember]
        public List<Guid> DesiredList { get; set; }
    }

    public class RestoreBoardCommandUndoArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }
        [DataMember]
        public Guid BoardId { get; set; }
        [DataMember]
        public List<Guid> DesiredList { get; set; }
    }

    public class RestoreBoardCommand : VelrevioCommand<RestoreBoardCommandArgs, RestoreBoardCommandUndoArgs>
    {
        public RestoreBoardCommandArgs BuildCommandArgs(IObjectContext context, Guid boardId, Guid workspaceId)
        {
            var args = new RestoreBoardCommandArgs();
            args.BoardId = boardId;
            args.WorkspaceId = workspaceId;
            // Single throws unless exactly one workspace matches. The snapshot lists the ids of
            // the boards present when the args were built.
            args.DesiredList = context.GetRepository<Workspace>().Single(w => w.Id.Equals(workspaceId)).Boards.Select(b => b.Id).ToList();
            return args;
        }

        public override RestoreBoardCommandUndoArgs BuildUndoCommandArgs(IObjectContext context, RestoreBoardCommandArgs args)
        {
            return new RestoreBoardCommandUndoArgs();
        }

        public override RestoreBoardCommandArgs BuildRedoCommandArgs(IObjectContext context, RestoreBoardCommandArgs oldArgs, RestoreBoardCommandUndoArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RestoreBoardCommandArgs args)
        {
            // On the in-memory client context the command returns at once, so the restore takes
            // effect only where a different IObjectContext runs it.
            if (context is MemoryContext) 
            {
                return; // Do nothing
            }
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));
            var board = ArchiveHelper.RestoreBoard2(context, args.BoardId);
            // The restored board is appended at the end of OrderedBoards.
            workspace.OrderedBoards.Add(board);
        }

        public override void ExecuteUndo(IObjectContext context, RestoreBoardCommandUndoArgs args)
        {
        }
    }
}
