/*
 * Creates a new user account through the workspace command pipeline. AddUserCI resolves an
 * AddUserCommand from the memory command dispatcher, has it build serializable arguments, and
 * hands them to the base Do; a failed do, undo or redo shows a localized notification. Execute
 * rejects a name that is already taken, ignoring case. It then attaches the user to the first
 * group the repository returns, or creates an "Administrators" group when there is none, and adds
 * the user. Undo deletes only the user found by id, so a group created in the same run stays.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;

using Velrevio.Model.Data;

using Microsoft.Practices.Prism.Events;

using Velrevio.Common.Extensions;
using Velrevio.Common;

namespace Velrevio.Model.Commands.UserCommands
{
    public class AddUserCI : WorkspaceCommandItem<AddUserCommand, AddUserCommandArgs, AddUserUndoCommandArgs>
    {
        public override bool RegisterUndo { get { return false; } }

        public AddUserCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {

        }

        /// <summary>
        /// The id becomes both the new user's Id and the args' UserId. BuildCommandArgs also draws
        /// a fresh group id, which is used only if no group exists when Execute runs.
        /// </summary>
        public void Do(Guid id, string name, string firstname, string lastname, string email)
        {
            AddUserCommand command = this.workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddUserCommand>();
            AddUserCommandArgs args = command.BuildCommandArgs(id, name, firstname, lastname, email);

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

        /// <summary>
        /// Reports SystemAdmin as the level this item requires, which is stricter than the Admin
        /// level of the workspace update items.
        /// </summary>
        protected override PermissionLevel RequiredPermission
        {
            get { return PermissionLevel.SystemAdmin; }
        }
    }
}

namespace Velrevio.Model.Commands.UserCommands
{
    #region Commands

    /// <summary>
    /// GroupId is generated before execution, so a group created in Execute gets an id that is
    /// already fixed in the args. Redo reuses these args and therefore repeats the same ids.
    /// </summary>
    [DataContract]
    public class AddUserCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid GroupId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Firstname { get; set; }

        [DataMember]
        public string Lastname { get; set; }

        [DataMember]
        public string Email { get; set; }
    }

    [DataContract]
    public class AddUserUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }
    }

    public class AddUserCommand : VelrevioCommand<AddUserCommandArgs, AddUserUndoCommandArgs>
    {
        /// <summary>
        /// UserId, which the workspace items fill with the current user's id, is set here to the
        /// new account's own id. GroupId is a new Guid on each call: two calls with the same id
        /// give different GroupIds.
        /// </summary>
        public AddUserCommandArgs BuildCommandArgs(Guid id, string name, string firstname, string lastname, string email)
        {
            return new AddUserCommandArgs() { 
                UserId = id, Id = id, GroupId = Guid.NewGuid(), Name = name, 
                Firstname = firstname, Lastname = lastname, Email = email };
        }

        /// <summary>
        /// Holds only the ids ExecuteUndo needs to find the created user again.
        /// </summary>
        public override AddUserUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddUserCommandArgs args)
        {
            return new AddUserUndoCommandArgs() { Id = args.Id, UserId = args.UserId };
        }

        /// <summary>
        /// Returns the original args unchanged, so a redo recreates the user with the same Id and
        /// GroupId.
        /// </summary>
        public override AddUserCommandArgs BuildRedoCommandArgs(IObjectContext context, AddUserCommandArgs oldArgs, AddUserUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, AddUserCommandArgs args)
        {
            // Matching uses the invariant culture and ignores case, so "Admin" and "admin" clash.
            // The exception is thrown before anything is added.
            if (context.GetRepository<User>().Find(w => w.Name.Equals(args.Name, StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                throw new InvalidOperationException(String.Format("User '{0}' already exists!", args.Name));

            // Takes whatever group the repository yields first, with no ordering. A group is
            // created only when the repository has no groups at all.
            Group group = context.GetRepository<Group>().AsQueryable().FirstOrDefault();
            if (group == null)
            {
                group = new Group()
                {
                    Id = args.GroupId,
                    Name = "Administrators",
                    Order = 0,
                    CreatedBy = args.Name,
                    CreatedDate = DateTime.Now
                };
                context.GetRepository<Group>().Add(group);
            }

            // CreatedBy is the new user's own name. UserPhoto is set to an empty array rather than
            // left null.
            User user = new User()
                {
                    Id = args.Id,
                    Name = args.Name,
                    Firstname = args.Firstname,
                    Lastname = args.Lastname,
                    Order = 0,
                    CreatedBy = args.Name,
                    CreatedDate = DateTime.Now,
                    Group = group,
                    UserPhoto = new byte[0],
                    Email = args.Email
                };

            context.GetRepository<User>().Add(user);
        }

        public override void ExecuteUndo(IObjectContext context, AddUserUndoCommandArgs undoArgs)
        {
            // SingleOrDefault gives null when no user matches, and the type check then skips the
            // delete. Two users with the same id would throw here.
            User user = context.GetRepository<User>().Find(u => u.Id.Equals(undoArgs.Id)).SingleOrDefault();
            if (user is User)
            {
                context.GetRepository<User>().Delete(user);
            }
        }
    }
    #endregion
}
