/*
 * Removes a row from a board: Do builds the removal arguments and dispatches them through the base
 * class. The arguments come from the in-memory context, the current user id, the board id, the row
 * id and the isUserInvoked flag. Failures show localized messages and ModifyBoards is required.
 * After a successful undo, each task in the restored row's section rows is refreshed.
 */
using Velrevio.Common;
using Velrevio.Common.Notifications;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using System;
using System.Linq;

namespace Velrevio.BoardModule.Commands
{
    public class RemoveRowCI : WorkspaceCommandItem<RemoveRowCommand, RemoveRowCommandArgs, RemoveRowUndoCommandArgs>
    {
        public RemoveRowCI(IVelrevioWorkspaceContext context, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid boardId, Guid rowId, bool isUserInvoked)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveRowCommand>();
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, boardId, rowId, isUserInvoked);
            base.Do(args);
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
            get { return PermissionLevel.ModifyBoards; }
        }

        public override void OnUndoSuccess(CommandResult result)
        {
            // Flattens the tasks of all section rows of the row saved in UndoArgs into one id
            // sequence. Example: section rows holding 2 and 3 tasks give 5 ids, while a row with
            // no tasks gives none, and then nothing is refreshed.
            var changedTasksIds = UndoArgs.BoardRow.SectionRows.SelectMany(sr => sr.Tasks).Select(t => t.Id);

            changedTasksIds.Do(id => RefreshTaskId(id));
        }
    }
}
