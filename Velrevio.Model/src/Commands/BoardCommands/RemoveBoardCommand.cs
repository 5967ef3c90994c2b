/*
 * Removes a board from its workspace by archiving it, and brings it back from the archive on undo.
 * The undo args record the workspace's board ids before the removal, so ExecuteUndo can put the
 * restored board back at its old position. Redo reuses the original args unchanged. Before
 * removing the board, Execute publishes a BoardUpdatedEvent through the injected event aggregator.
 * The event names some other board, when one exists.
 */
using Velrevio.Common.Events;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class RemoveBoardCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }
    }

    [DataContract]
    public class RemoveBoardUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public List<Guid> DesiredList { get; set; }
    }

    public class RemoveBoardCommand : VelrevioCommand<RemoveBoardCommandArgs, RemoveBoardUndoCommandArgs>
    {
        /// <summary>
        /// Injected through the constructor. Execute uses it to announce which board to show
        /// instead.
        /// </summary>
        private IEventAggregator eventAggregator;

        public RemoveBoardCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public RemoveBoardCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid workspaceId, Guid boardId)
        {
            return new RemoveBoardCommandArgs
            {
                UserId = userId,
                WorkspaceId = workspaceId,
                BoardId = boardId
            };
        }

        public override RemoveBoardUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RemoveBoardCommandArgs args)
        {
            // This must be built before Execute runs, because DesiredList reads the workspace's
            // boards as they are right now. That list includes the board about to be removed.
            var @undo = new RemoveBoardUndoCommandArgs();
            @undo.UserId = args.UserId;
            @undo.WorkspaceId = args.WorkspaceId;
            @undo.BoardId = args.BoardId;
            @undo.DesiredList = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId)).Boards.Select(b => b.Id).ToList();

            return @undo;
        }

        public override RemoveBoardCommandArgs BuildRedoCommandArgs(IObjectContext context, RemoveBoardCommandArgs oldArgs, RemoveBoardUndoCommandArgs undoArgs)
        {
            // Removal needs no new state, so redo replays the original args.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RemoveBoardCommandArgs args)
        {
            // Picks the first board the repository yields whose id is not the removed one. The
            // search does not filter by workspace. If no other board exists, no event is
            // published.
            var boardToSelect = context.GetRepository<Board>().Find(b => !b.Id.Equals(args.BoardId)).FirstOrDefault();
            if (boardToSelect != null)
                eventAggregator.GetEvent<BoardUpdatedEvent>().Publish(boardToSelect.Id);

            var workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));

            // The board leaves the workspace's ordered list before it is archived and removed from
            // the context.
            workspace.OrderedBoards.Remove(board);

            ArchiveHelper.ArchiveAndRemoveBoard(context, args.UserId, null, board);
        }

        public override void ExecuteUndo(IObjectContext context, RemoveBoardUndoCommandArgs undoArgs)
        {
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(undoArgs.WorkspaceId));

            // RestoreBoard rebuilds the board from its archive. Insert then uses the saved id list
            // to place it at its former position.
            var board = ArchiveHelper.RestoreBoard(context, undoArgs.BoardId);

            workspace.OrderedBoards.Insert(board, undoArgs.DesiredList);
        }
    }
}
