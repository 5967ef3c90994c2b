/*
 * Wraps AddSectionCommand for the workspace. Do resolves a fresh command from the in-memory
 * dispatcher and has it build args against the in-memory context for the current user. It then
 * hands those args to the base Do. Failures in do, undo or redo each show a localized
 * notification, and running the item requires ModifyBoard permission.
 */
using System;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Data;
using Velrevio.Common;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class AddSectionCI : WorkspaceCommandItem<AddSectionCommand, AddSectionCommandArgs, AddSectionUndoCommandArgs>
    {    public AddSectionCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// Reports false to the base class for every call, whatever the args.
        /// </summary>
        public override bool RegisterUndo
        {
            get { return false; }
        }

        /// <summary>
        /// AllowSubtasks is always passed as false, so sections added through this item never allow
        /// subtasks. insertIndex goes unchanged to BuildCommandArgs, which uses it to place the new
        /// section in the board's section order.
        /// </summary>
        public void Do(Guid boardId, string name, int? limit, int insertIndex)
        {
            var newCommand = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddSectionCommand>();

            this.Do(newCommand.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id,
                boardId, name, limit, false, insertIndex));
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

        /// <summary>
        /// Same board-level permission the other board command items here ask for.
        /// </summary>
        protected override PermissionLevel RequiredPermission
        {
            get
            {
                return PermissionLevel.ModifyBoard;
            }
        }

    }
}
