/*
 * Reorders the boards of a workspace as an undoable command. BuildCommandArgs turns a board id and
 * a target index into the full id order the workspace should end with. BuildUndoCommandArgs
 * records the workspace's board order as it stands when it is called. Execute and ExecuteUndo
 * apply a list the same way: they take the board out of OrderedBoards and insert it back by that
 * list. Every step loads the workspace again by id through the context's repository, so the
 * command object itself holds no state between calls.
 */
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class MoveBoardCommand :
        VelrevioCommand<MoveBoardCommandArgs, MoveBoardUndoCommandArgs>
    {
        /// <summary>
        /// The desired index is not applied here. ListMerger.BuildMoveList derives the target id
        /// list from the workspace's current OrderedBoards, keyed by board id, and Execute later
        /// uses only that list.
        /// </summary>
        public MoveBoardCommandArgs BuildCommandArgs(IObjectContext context, Guid workspaceId, Guid userId, Guid boardId, int desiredIndex)
        {
            var workspaceRepository = context.GetRepository<Workspace>();

            Workspace workspace = workspaceRepository.Single(w => w.Id.Equals(workspaceId));

            return new MoveBoardCommandArgs()
            {
                UserId = userId,
                BoardId = boardId,
                WorkspaceId = workspaceId,
                DesiredList = ListMerger.BuildMoveList(workspace.OrderedBoards, b => b.Id, boardId, desiredIndex)
            };
        }

        /// <summary>
        /// Snapshots the current board ids in order. This restores the earlier order only if it is
        /// called before Execute has changed OrderedBoards.
        /// </summary>
        public override MoveBoardUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, MoveBoardCommandArgs args)
        {
            var workspaceRepository = context.GetRepository<Workspace>();

            Workspace workspace = workspaceRepository.Single(w => w.Id.Equals(args.WorkspaceId));

            return new MoveBoardUndoCommandArgs()
            {
                UserId = args.UserId,
                BoardId = args.BoardId,
                WorkspaceId = args.WorkspaceId,
                DesiredList = workspace.OrderedBoards.Select(b => b.Id).ToList()
            };

        }

        /// <summary>
        /// Copies the user, board and workspace ids from oldArgs but reads DesiredList from the
        /// workspace's board order as it is when this runs; undoArgs is not read.
        /// </summary>
        public override MoveBoardCommandArgs BuildRedoCommandArgs(IObjectContext context, MoveBoardCommandArgs oldArgs, MoveBoardUndoCommandArgs undoArgs)
        {
            var workspaceRepository = context.GetRepository<Workspace>();

            Workspace workspace = workspaceRepository.Single(w => w.Id.Equals(oldArgs.WorkspaceId));

            return new MoveBoardCommandArgs()
            {
                UserId = oldArgs.UserId,
                BoardId = oldArgs.BoardId,
                WorkspaceId = oldArgs.WorkspaceId,
                DesiredList = workspace.OrderedBoards.Select(b => b.Id).ToList()
            };

        }
        public override void Execute(IObjectContext context, MoveBoardCommandArgs args)
        {
            var workspaceRepository = context.GetRepository<Workspace>();
            var repository = context.GetRepository<Board>();

            Workspace workspace = workspaceRepository.Single(w => w.Id.Equals(args.WorkspaceId));
            IEnumerable<Board> boards = repository.Find(b => b.WorkspaceId.Equals(args.WorkspaceId));
            var targetBoard = repository.Single(b => b.Id.Equals(args.BoardId));

            // Removing first means the board is in OrderedBoards only once when Insert places it
            // by DesiredList.
            workspace.OrderedBoards.Remove(targetBoard);
            workspace.OrderedBoards.Insert(targetBoard, args.DesiredList);

        }

        /// <summary>
        /// Uses the same remove-then-insert as Execute, driven by the id list that
        /// BuildUndoCommandArgs captured.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, MoveBoardUndoCommandArgs args)
        {
            var workspaceRepository = context.GetRepository<Workspace>();
            var repository = context.GetRepository<Board>();
            Workspace workspace = workspaceRepository.Single(w => w.Id.Equals(args.WorkspaceId));
            IEnumerable<Board> boards = repository.Find(b => b.WorkspaceId.Equals(args.WorkspaceId));
            var targetBoard = repository.Single(b => b.Id.Equals(args.BoardId));

            workspace.OrderedBoards.Remove(targetBoard);
            workspace.OrderedBoards.Insert(targetBoard, args.DesiredList);
        }        
    }
}
