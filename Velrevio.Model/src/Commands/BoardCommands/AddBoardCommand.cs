/*
 * Adds a board to a workspace through a command item and a command that supports undo and redo.
 * AddBoardCI resolves the command from the memory dispatcher, has it build arguments against the
 * memory context for the current user, and passes them to the base Do. Failures of do, undo and
 * redo each show a localized notification. The command args carry a fresh board id, a serialized
 * template and the desired board order, so Execute can rebuild the same board from the args alone.
 * Undo removes the board from the workspace order and archives it; redo reuses the original args
 * with the workspace's current board order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Velrevio.Model.Data;
using System;
using System.Linq;
using Velrevio.Common.Utils;
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class AddBoardCI : WorkspaceCommandItem<AddBoardCommand, AddBoardCommandArgs, AddBoardUndoCommandArgs>
    {
        public override bool RegisterUndo
        {
            get
            {
                return false;
            }
        }

        public AddBoardCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// The current user's id comes from the client context, and the args are built against the
        /// memory context, so the workspace and the user must already be loaded there or Single
        /// throws.
        /// </summary>
        public void Do(Guid workspaceId, string name, string integrationUrl, string boardTemplate, int insertIndex)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddBoardCommand>();
            this.Do(command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, workspaceId, name, integrationUrl, boardTemplate, insertIndex));
        }

        public override void OnDoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }

        protected override PermissionLevel RequiredPermission
        {
            get { return PermissionLevel.BoardAdmin; }
        }
    }

    /// <summary>
    /// Only members marked DataMember are serialized, so a new field needs the attribute to be
    /// carried with the args.
    /// </summary>
    [DataContract]
    public class AddBoardCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid NewBoardId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string IntegrationUrl { get; set; }

        [DataMember]
        public string BoardTemplate { get; set; }

        [DataMember]
        public List<Guid> DesiredList { get; set; }
    }

    [DataContract]
    public class AddBoardUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }
    }

    public class AddBoardCommand : VelrevioCommand<AddBoardCommandArgs, AddBoardUndoCommandArgs>
    {
        private readonly IBoardTemplateSerializer templateSerializer;

        public AddBoardCommand(IBoardTemplateSerializer templateSerializer)
        {
            this.templateSerializer = templateSerializer;
        }

        /// <summary>
        /// Resolves the workspace and the user with Single, which throws if either id is not found.
        /// The template is turned into a board and serialized back to a string, so the args hold
        /// the serializer's own form of the template rather than the caller's text. The new board
        /// id is generated here, once, so Execute, undo and redo all refer to the same id.
        /// </summary>
        public AddBoardCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid workspaceId, string name, string integrationUrl, string boardTemplate, int insertIndex)
        {
            var boardId = Guid.NewGuid();
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(workspaceId));
            // DesiredList is built from the ids of the workspace's current boards, the new board
            // id and insertIndex; Execute later passes it to OrderedBoards.Insert to place the
            // board.
            var list = ListMerger.BuildInsertList<Board>(workspace.OrderedBoards, b => b.Id, boardId, insertIndex);
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));
            var board = templateSerializer.BoardFromTemplate(user, boardTemplate);

            return new AddBoardCommandArgs { UserId = userId, WorkspaceId = workspaceId, NewBoardId = boardId, Name = name, DesiredList = list, IntegrationUrl = integrationUrl, BoardTemplate = templateSerializer.SerializeBoard(board).ToString() };
        }

        /// <summary>
        /// Needs nothing from the context, because the board id chosen in BuildCommandArgs is
        /// enough to find the board again on undo.
        /// </summary>
        public override AddBoardUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddBoardCommandArgs args)
        {
            return new AddBoardUndoCommandArgs { UserId = args.UserId, WorkspaceId = args.WorkspaceId, BoardId = args.NewBoardId };
        }

        /// <summary>
        /// Replaces DesiredList with the ids of the boards now in the workspace. Because newArgs is
        /// the same object as oldArgs, the stored args change in place, and the board id and
        /// template are kept, so redo recreates the board under the same id.
        /// </summary>
        public override AddBoardCommandArgs BuildRedoCommandArgs(IObjectContext context, AddBoardCommandArgs oldArgs, AddBoardUndoCommandArgs undoArgs)
        {
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(oldArgs.WorkspaceId));
            var list = workspace.OrderedBoards.Select(b => b.Id).ToList();
            var newArgs = oldArgs;
            newArgs.DesiredList = list;

            return newArgs;
        }

        /// <summary>
        /// Rebuilds the board from the serialized template, then stamps the id, name, integration
        /// URL, creator and local creation time from the args and the user.
        /// </summary>
        public override void Execute(IObjectContext context, AddBoardCommandArgs args)
        {
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));

            var board = templateSerializer.BoardFromTemplate(user, args.BoardTemplate, true);
            board.Id = args.NewBoardId;
            board.Name = args.Name;
            board.IntegrationUrl = args.IntegrationUrl;
            board.CreatedBy = user.Name;
            board.CreatedDate = DateTime.Now;

            // Each section, lane and column of the template board is added to its repository.
            // Sections and rows get the new board id, while lanes, columns and section rows are
            // added as the template built them.
            foreach (var s in board.OrderedSections)
            {
                s.BoardId = args.NewBoardId;
                context.GetRepository<BoardSection>().Add(s);

                foreach (var l in s.OrderedLanes)
                {
                    context.GetRepository<BoardLane>().Add(l);

                    foreach (var c in l.OrderedColumns)
                    {
                        context.GetRepository<BoardColumn>().Add(c);
                    }
                }
            }

            foreach (var row in board.OrderedRows)
            {
                row.BoardId = args.NewBoardId;
                context.GetRepository<BoardRow>().Add(row);

                foreach (var bsr in row.SectionRows)
                    context.GetRepository<BoardSectionRow>().Add(bsr);
            }

            // The board itself is added only after its children, and is then placed in the
            // workspace order according to DesiredList.
            context.GetRepository<Board>().Add(board);
            workspace.OrderedBoards.Insert(board, args.DesiredList);
        }

        /// <summary>
        /// Removes the board from the workspace order before archiving it, passing the user from
        /// the undo args and null as the second argument.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, AddBoardUndoCommandArgs undoArgs)
        {
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(undoArgs.WorkspaceId));
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(undoArgs.BoardId));
            workspace.OrderedBoards.Remove(board);
            Velrevio.Model.Utils.ArchiveHelper.ArchiveAndRemoveBoard(context, undoArgs.UserId, null, board);
        }
    }
}
