/*
 * Wraps the add-row command for the workspace UI. It resolves an AddRowCommand from the in-memory
 * dispatcher and has the command build its own arguments from the memory context, the current user
 * and the caller's values. It then passes those arguments to the base Do and publishes an
 * ActivateRowEvent with the new row's Id. The do, undo and redo failure hooks each show a
 * localized message, and the item requires the ProjectAdmin level.
 */
using System;
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class AddRowCI : WorkspaceCommandItem<AddRowCommand, AddRowCommandArgs, AddRowUndoCommandArgs>
    {
        
        public AddRowCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator) { }

        /// <summary>
        /// Short form for a plain row: it has no sync id, no start or end date, and is not hidden.
        /// </summary>
        public void Do(Guid boardId, String name, int insertIndex)
        {
            Do(boardId, name, null, null, null, false, insertIndex);
        }

        public void Do(Guid boardId, string name, string syncId, DateTime? startDate, DateTime? endDate, bool isHidden, int insertIndex)
        {
            AddRowCommand command = this.workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddRowCommand>();
            
            // The command builds the args, including the row's Id, so the Id published below is
            // the one this call created rather than one the caller supplied.
            var args = command.BuildCommandArgs(this.workspaceContext.MemoryContext,
                                                  this.workspaceContext.ClientContext.CurrentUser.Id, boardId, name, syncId, startDate, endDate, isHidden, insertIndex);
            base.Do(args);
            // Published after base.Do returns, so listeners that activate the row receive it only
            // once the add has been attempted.
            this.eventAggregator.GetEvent<ActivateRowEvent>().Publish(args.Id);
        }
        /// <summary>
        /// Each failure hook ignores the CommandResult and shows only the generic localized text
        /// for its own phase: do, undo or redo.
        /// </summary>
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
            get
            {
                return PermissionLevel.ProjectAdmin;
            }
        }
    }
}
