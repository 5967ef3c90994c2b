/*
 * Edits a user's first name, last name, email and administrator flag, with undo support.
 * UpdateUserCI resolves the command, builds args from the given values and runs them through base
 * Do, showing localized notifications on failure. BuildUndoCommandArgs copies those four fields
 * from the stored user, and ExecuteUndo writes them back. Redo reapplies the original args. Name
 * and the other user fields are never touched.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;

using Velrevio.Model.Data;

using Microsoft.Practices.Prism.Events;

using Velrevio.Common;
using Velrevio.Common.Extensions;

namespace Velrevio.Model.Commands.UserCommands
{
    /// <summary>
    /// Overrides neither RequiredPermission nor RegisterUndo, so both keep the base class
    /// behaviour.
    /// </summary>
    public class UpdateUserCI : WorkspaceCommandItem<UpdateUserCommand, UpdateUserCommandArgs, UpdateUserUndoCommandArgs>
    {
        public UpdateUserCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {

        }

        public void Do(Guid userId, string firstName, string lastName, string email, bool isAdministrator)
        {
            UpdateUserCommand command = this.workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateUserCommand>();
            UpdateUserCommandArgs args = command.BuildCommandArgs(userId, firstName, lastName, email, isAdministrator);

            base.Do(args);
        }

        public override void OnDoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }
    }
}

namespace Velrevio.Model.Commands.UserCommands
{
    #region Commands

    [DataContract]
    public class UpdateUserCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public bool IsAdministrator { get; set; }
    }

    /// <summary>
    /// Mirrors the command args field for field but holds the values the user had before the
    /// update.
    /// </summary>
    [DataContract]
    public class UpdateUserUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public bool IsAdministrator { get; set; }
    }

    public class UpdateUserCommand : VelrevioCommand<UpdateUserCommandArgs, UpdateUserUndoCommandArgs>
    {
        public UpdateUserCommandArgs BuildCommandArgs(Guid id, string firstName, string lastName, string email, bool isAdministrator)
        {
            return new UpdateUserCommandArgs()
            {
                Id = id, FirstName = firstName, LastName = lastName, Email = email, IsAdministrator = isAdministrator
            };
        }

        /// <summary>
        /// Must run before Execute, because afterwards the user already holds the new values. For
        /// example, for "Ann" changed to "Anna" the snapshot holds "Ann". Single throws if the id
        /// matches no user or more than one.
        /// </summary>
        public override UpdateUserUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateUserCommandArgs args)
        {
            User user = context.GetRepository<User>().Single(u => u.Id.Equals(args.Id));
            return new UpdateUserUndoCommandArgs() { 
                Id = user.Id, FirstName = user.Firstname, LastName = user.Lastname, 
                Email = user.Email, IsAdministrator = user.IsAdministrator
            };
        }

        public override UpdateUserCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateUserCommandArgs oldArgs, UpdateUserUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        /// <summary>
        /// All four fields are overwritten on every run, null included. To change one field, the
        /// caller must pass the current values of the other three.
        /// </summary>
        public override void Execute(IObjectContext context, UpdateUserCommandArgs args)
        {
            User user = context.GetRepository<User>().Single(u => u.Id.Equals(args.Id));

            user.Firstname = args.FirstName;
            user.Lastname = args.LastName;
            user.Email = args.Email;
            user.IsAdministrator = args.IsAdministrator;
        }

        /// <summary>
        /// Writes the snapshot back. Changes other code made to these fields in the meantime are
        /// replaced as well.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, UpdateUserUndoCommandArgs undoArgs)
        {
            User user = context.GetRepository<User>().Single(u => u.Id.Equals(undoArgs.Id));

            user.Firstname = undoArgs.FirstName;
            user.Lastname = undoArgs.LastName;
            user.Email = undoArgs.Email;
            user.IsAdministrator = undoArgs.IsAdministrator;
        }
    }
    #endregion
}
