/*
 * Sets a board's name and twelve settings together and reverses the change on undo. The args carry
 * the new values and the undo args snapshot the board's current ones. Execute and ExecuteUndo copy
 * one set or the other onto the board field by field, and each then publishes
 * UpdateBoardEstimationUnitsEvent with the units just written. Redo replays the original args. A
 * new setting needs a property in both args classes and a line in BuildCommandArgs,
 * BuildUndoCommandArgs, Execute and ExecuteUndo.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    /// <summary>
    /// Holds new values for every setting. None is optional, so Execute writes each one whether it
    /// changed or not.
    /// </summary>
    [DataContract]
    public class UpdateBoardCommandArgs : VelrevioCommandArgs
    {
        /// <summary>
        /// Identifies the board to update; Execute and BuildUndoCommandArgs look it up with Single.
        /// </summary>
        [DataMember]
        public Guid BoardId { set; get; }

        [DataMember]
        public string Name { set; get; }

        [DataMember]
        public bool ShowGoals { set; get; }

        /// <summary>
        /// Spelled AlowOverFlow here and copied to and from the board's AllowOverFlow.
        /// </summary>
        [DataMember]
        public bool AlowOverFlow { set; get; }

        [DataMember]
        public bool AreRowsTimebound { get; set; }

        /// <summary>
        /// Also sent in the estimation-units event after each execute or undo.
        /// </summary>
        [DataMember]
        public EstimateUnitsFlags EstimateUnits { get; set; }

        [DataMember]
        public bool CountSubTasks { set; get; }

        [DataMember]
        public bool ShowWeekendsInBurndowns { set; get; }

        [DataMember]
        public bool IsSyncing { get; set; }

        [DataMember]
        public bool DisableHtmlInDescription { set; get; }

        [DataMember]
        public bool AutoClearEstimations { set; get; }

        [DataMember]
        public bool IsSharedScope { get; set; }

        [DataMember]
        public bool AllowChangeParent { get; set; }

        [DataMember]
        public bool AutoCollapseTasks { get; set; }
    }

    /// <summary>
    /// Snapshot of the board before the update, taken by BuildUndoCommandArgs. It holds the same
    /// fields as the forward args.
    /// </summary>
    [DataContract]
    public class UpdateBoardUndoCommandArgs : VelrevioCommandUndoArgs
    {
        /// <summary>
        /// Copied from the forward args, so undo targets the same board.
        /// </summary>
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool ShowGoals { get; set; }

        [DataMember]
        public bool AlowOverFlow { get; set; }

        [DataMember]
        public bool AreRowsTimebound { get; set; }

        [DataMember]
        public EstimateUnitsFlags EstimateUnits { get; set; }

        [DataMember]
        public bool CountSubTasks { set; get; }

        [DataMember]
        public bool ShowWeekendsInBurndowns { set; get; }

        [DataMember]
        public bool IsSyncing { get; set; }

        [DataMember]
        public bool DisableHtmlInDescription { set; get; }

        [DataMember]
        public bool AutoClearEstimations { set; get; }

        [DataMember]
        public bool IsSharedScope { get; set; }

        [DataMember]
        public bool AllowChangeParent { get; set; }

        [DataMember]
        public bool AutoCollapseTasks { get; set; }
    }

    public class UpdateBoardCommand : VelrevioCommand<UpdateBoardCommandArgs, UpdateBoardUndoCommandArgs>
    {
        /// <summary>
        /// Used only to publish UpdateBoardEstimationUnitsEvent from Execute and ExecuteUndo.
        /// </summary>
        private IEventAggregator eventAggregator;

        public UpdateBoardCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Copies each parameter into the property of the same name without checks; the board is
        /// not looked up here.
        /// </summary>
        public UpdateBoardCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid boardId, string name, bool showGoals, bool alowOverFlow, bool areRowsTimebound, EstimateUnitsFlags estimateUnitsFlags, bool countSubTasks, bool showWeekendsInBurndowns, bool isSyncing, bool disableHtmlInDescription, bool autoClearEstimations, bool isSharedScope, bool allowChangeParent, bool autoCollapseTasks)
        {
            return new UpdateBoardCommandArgs
            {
                UserId = userId,                
                BoardId = boardId,
                Name = name,
                ShowGoals = showGoals,
                AlowOverFlow = alowOverFlow,
                AreRowsTimebound = areRowsTimebound,
                EstimateUnits = estimateUnitsFlags,
                CountSubTasks = countSubTasks,
                ShowWeekendsInBurndowns = showWeekendsInBurndowns,
                IsSyncing = isSyncing,
                DisableHtmlInDescription = disableHtmlInDescription,
                AutoClearEstimations = autoClearEstimations,
                IsSharedScope = isSharedScope,
                AllowChangeParent = allowChangeParent,
                AutoCollapseTasks = autoCollapseTasks
            };
        }

        public override UpdateBoardUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateBoardCommandArgs args)
        {
            // Reads the board's values before Execute overwrites them, so this has to run first.
            // The board must exist, because Single expects exactly one match.
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            var undoArgs = new UpdateBoardUndoCommandArgs
            {
                UserId = args.UserId,            
                BoardId = args.BoardId,
                Name = board.Name,
                ShowGoals = board.ShowGoals,
                AlowOverFlow = board.AllowOverFlow,
                AreRowsTimebound = board.AreRowsTimebound,
                EstimateUnits = board.EstimateUnits,
                CountSubTasks = board.CountSubTasks,
                ShowWeekendsInBurndowns = board.ShowWeekendsInBurndowns,
                IsSyncing = board.IsSyncing,
                DisableHtmlInDescription = board.DisableHtmlInDescription,
                AutoClearEstimations = board.AutoClearEstimations,
                IsSharedScope = board.IsSharedScope,
                AllowChangeParent = board.AllowChangeParent,
                AutoCollapseTasks = board.AutoCollapseTasks
            };
            return undoArgs;
        }

        /// <summary>
        /// Redo reuses the forward args as built, so it writes the same values again.
        /// </summary>
        public override UpdateBoardCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateBoardCommandArgs oldArgs, UpdateBoardUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        /// <summary>
        /// Overwrites all settings, then publishes the units event even if EstimateUnits did not
        /// change. Example: a call that changes only Name still sends the board id with its
        /// unchanged units.
        /// </summary>
        public override void Execute(IObjectContext context, UpdateBoardCommandArgs args)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            board.Name = args.Name;
            board.ShowGoals = args.ShowGoals;
            board.AllowOverFlow = args.AlowOverFlow;
            board.AreRowsTimebound = args.AreRowsTimebound;
            board.EstimateUnits = args.EstimateUnits;
            board.CountSubTasks = args.CountSubTasks;
            board.ShowWeekendsInBurndowns = args.ShowWeekendsInBurndowns;
            board.IsSyncing = args.IsSyncing;
            board.DisableHtmlInDescription = args.DisableHtmlInDescription;
            board.AutoClearEstimations = args.AutoClearEstimations;
            board.IsSharedScope = args.IsSharedScope;
            board.AllowChangeParent = args.AllowChangeParent;
            board.AutoCollapseTasks = args.AutoCollapseTasks;
            UpdateBoardEstimationUnitsEventArgs eventArgs = new UpdateBoardEstimationUnitsEventArgs
            {
                BoardId = board.Id,
                EstimationUnits = args.EstimateUnits
            };
            // The event carries only the board id and the units, so subscribers learn of no other
            // setting change through it.
            this.eventAggregator.GetEvent<UpdateBoardEstimationUnitsEvent>().Publish(eventArgs);
        }

        /// <summary>
        /// Mirror of Execute that uses the snapshot instead of the forward args.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, UpdateBoardUndoCommandArgs undoArgs)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(undoArgs.BoardId));
            board.Name = undoArgs.Name;
            board.ShowGoals = undoArgs.ShowGoals;
            board.AllowOverFlow = undoArgs.AlowOverFlow;
            board.AreRowsTimebound = undoArgs.AreRowsTimebound;
            board.EstimateUnits = undoArgs.EstimateUnits;
            board.CountSubTasks = undoArgs.CountSubTasks;
            board.ShowWeekendsInBurndowns = undoArgs.ShowWeekendsInBurndowns;
            board.IsSyncing = undoArgs.IsSyncing;
            board.DisableHtmlInDescription = undoArgs.DisableHtmlInDescription;
            board.AutoClearEstimations = undoArgs.AutoClearEstimations;
            board.IsSharedScope = undoArgs.IsSharedScope;
            board.AllowChangeParent = undoArgs.AllowChangeParent;
            board.AutoCollapseTasks = undoArgs.AutoCollapseTasks;
            // Sends the restored units, so subscribers see the value from before the update.
            UpdateBoardEstimationUnitsEventArgs eventArgs = new UpdateBoardEstimationUnitsEventArgs
            {
                BoardId = board.Id,
                EstimationUnits = undoArgs.EstimateUnits
            };
            this.eventAggregator.GetEvent<UpdateBoardEstimationUnitsEvent>().Publish(eventArgs);
        }
    }
}
