/*
 * Sets a board's integration URL and configuration string, with undo. BuildUndoCommandArgs reads
 * the board's current pair before Execute overwrites it, and ExecuteUndo writes that saved pair
 * back. Redo replays the original arguments unchanged. Each step finds the board by id with
 * Single, so it throws if the board is missing.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class UpdateBoardIntegrationCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid BoardId { get; set; }
        [DataMember]
        public string IntegrationUrl { get; set; }
        [DataMember]
        public string IntegrationConfig { get; set; }
    }

    [DataContract]
    public class UpdateBoardIntegrationUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid BoardId { get; set; }
        [DataMember]
        public string IntegrationUrl { get; set; }
        [DataMember]
        public string IntegrationConfig { get; set; }
    }

    public class UpdateBoardIntegrationCommand : VelrevioCommand<UpdateBoardIntegrationCommandArgs, UpdateBoardIntegrationUndoCommandArgs>
    {
        /// <summary>
        /// Only copies its parameters and never consults the context, so an unknown board id
        /// surfaces later when Single runs.
        /// </summary>
        public UpdateBoardIntegrationCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid boardId, string integrationUrl, string integrationConfig)
        {
            var args = new UpdateBoardIntegrationCommandArgs();
            args.UserId = userId;
            args.BoardId = boardId;
            args.IntegrationUrl = integrationUrl;
            args.IntegrationConfig = integrationConfig;
            return args;
        }

        /// <summary>
        /// Example: URL A becomes B. This method captures A, Execute writes B, ExecuteUndo restores
        /// A, and redo writes B again from the old args.
        /// </summary>
        public override UpdateBoardIntegrationUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateBoardIntegrationCommandArgs args)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            var undoargs = new UpdateBoardIntegrationUndoCommandArgs();
            undoargs.UserId = args.UserId;
            undoargs.BoardId = args.BoardId;
            undoargs.IntegrationUrl = board.IntegrationUrl;
            undoargs.IntegrationConfig = board.IntegrationConfig;
            return undoargs;
        }

        public override UpdateBoardIntegrationCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateBoardIntegrationCommandArgs oldArgs, UpdateBoardIntegrationUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, UpdateBoardIntegrationCommandArgs args)
        {
            // Both fields are overwritten as given, so a null URL or config clears the stored
            // value rather than leaving it unchanged.
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            board.IntegrationUrl = args.IntegrationUrl;
            board.IntegrationConfig = args.IntegrationConfig;
        }

        public override void ExecuteUndo(IObjectContext context, UpdateBoardIntegrationUndoCommandArgs undoArgs)
        {
            // Restores both fields together, including null values captured from a board that had
            // no integration.
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(undoArgs.BoardId));
            board.IntegrationUrl = undoArgs.IntegrationUrl;
            board.IntegrationConfig = undoArgs.IntegrationConfig;
        }
    }
}
