/*
 * Replaces a user's photo bytes and can restore the previous ones. BuildCommandArgs only wraps the
 * target user id and the new bytes. BuildUndoCommandArgs reads the photo still stored on the user,
 * so it has to run before Execute overwrites it. Execute and ExecuteUndo both look the user up
 * with Single and overwrite UserPhoto, and redo replays the original arguments.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.UserCommands
{
    [DataContract]
    public class UpdateUserPhotoCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public byte[] PhotoStream { get; set; }

        [DataMember]
        public Guid UserToUpdateId { get; set; }
    }

    [DataContract]
    public class UpdateUserPhotoUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public byte[] PhotoStream { get; set; }

        [DataMember]
        public Guid UserToUpdateId { get; set; }
    }

    public class UpdateUserPhotoCommand : VelrevioCommand<UpdateUserPhotoCommandArgs, UpdateUserPhotoUndoCommandArgs>
    {
        /// <summary>
        /// The userId parameter names the user whose photo changes and is stored as UserToUpdateId;
        /// the inherited UserId is not set here.
        /// </summary>
        public UpdateUserPhotoCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, byte[] photoStream)
        {
            var commandArgs = new UpdateUserPhotoCommandArgs
            {
                UserToUpdateId = userId,                
                PhotoStream = photoStream
            };
            return commandArgs;
        }

        public override UpdateUserPhotoUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateUserPhotoCommandArgs args)
        {
            var userToUpdate = context.GetRepository<User>().Single(u => u.Id == args.UserToUpdateId);
            // The old array reference is kept as it is. A user who had no photo yields null, so
            // undo sets UserPhoto back to null.
            var oldUserPhotoStream = userToUpdate.UserPhoto;

            var undoArgs = new UpdateUserPhotoUndoCommandArgs
            {
                UserToUpdateId = args.UserToUpdateId,
                PhotoStream = oldUserPhotoStream
            };

            return undoArgs;
        }

        public override void Execute(IObjectContext context, UpdateUserPhotoCommandArgs args)
        {
            var userToUpdate = context.GetRepository<User>().Single(u => u.Id == args.UserToUpdateId);
            userToUpdate.UserPhoto = args.PhotoStream;
        }

        public override void ExecuteUndo(IObjectContext context, UpdateUserPhotoUndoCommandArgs undoArgs)
        {
            var userToUpdate = context.GetRepository<User>().Single(u => u.Id == undoArgs.UserToUpdateId);
            userToUpdate.UserPhoto = undoArgs.PhotoStream;
        }

        public override UpdateUserPhotoCommandArgs BuildRedoCommandArgs(
            IObjectContext context, UpdateUserPhotoCommandArgs oldArgs, 
            UpdateUserPhotoUndoCommandArgs undoArgs)
        {
            // Redo replays the first arguments, writing the same new bytes again.
            return oldArgs;
        }
    }
}
