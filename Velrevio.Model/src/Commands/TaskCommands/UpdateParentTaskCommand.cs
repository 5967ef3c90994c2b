/*
 * Reparents a task as an undoable command. BuildCommandArgs packs the task id, the new parent id
 * and the user. BuildUndoCommandArgs records the task's current parent, which may be null, before
 * Execute points the task at the new parent. ExecuteUndo restores that record and clears the
 * parent when none was recorded. Redo replays the original arguments unchanged.
 */
using System;
using System.CodeDom;
using System.Linq;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using Velrevio.Communications;
using Velrevio.Model.Commands;
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.TaskCommands
{
    [DataContract]
    public class UpdateTaskParentCommandArgs : VelrevioCommandArgs
    {

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid ParentTaskId { get; set; }


    }

    [DataContract]
    public class UpdateTaskParentUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid TaskId { get; set; }

        /// <summary>
        /// Nullable, unlike the forward args, so undo can return a task to having no parent.
        /// </summary>
        [DataMember]
        public Guid? ParentTaskId { get; set; }


    }

    public class UpdateTaskParentCommand : VelrevioCommand<UpdateTaskParentCommandArgs, UpdateTaskParentUndoCommandArgs>
    {
        public UpdateTaskParentCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid taskId, Guid parentTaskId)
        {
            var args = new UpdateTaskParentCommandArgs()
            {
                UserId = userId,
                TaskId = taskId,
                ParentTaskId = parentTaskId
            };

            return args;
        }

        public override UpdateTaskParentUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateTaskParentCommandArgs args)
        {
            // Reads the parent as it stands now, so this must run before Execute. Called
            // afterwards, it would capture the new parent and undo would change nothing.
            Task originalTask = context.GetRepository<Task>().Single(t => t.Id.Equals(args.TaskId));

            var undoArgs = new UpdateTaskParentUndoCommandArgs
            {
                TaskId = originalTask.Id,
                UserId = args.UserId,
                ParentTaskId = originalTask.ParentTaskId
            };

            return undoArgs;
        }

        public override UpdateTaskParentCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateTaskParentCommandArgs oldArgs, UpdateTaskParentUndoCommandArgs undoArgs)
        {
            // Redo needs nothing from the undo record, because the forward ids still name the same
            // task and parent.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, UpdateTaskParentCommandArgs args)
        {
            Task rm = context.GetRepository<Task>().Single(t => t.Id.Equals(args.TaskId));
            // Both lookups use Single, so the task and the parent must each exist exactly once in
            // the repository; Execute cannot clear a parent, since ParentTaskId is not nullable
            // here.
            Task parent = context.GetRepository<Task>().Single(t => t.Id.Equals(args.ParentTaskId));

            rm.ParentTask = parent;
        }

        public override void ExecuteUndo(IObjectContext context, UpdateTaskParentUndoCommandArgs undoArgs)
        {
            Task rm = context.GetRepository<Task>().Single(t => t.Id.Equals(undoArgs.TaskId));

            // No recorded parent means the task had none, so the link is cleared instead of looked
            // up.
            if (undoArgs.ParentTaskId.HasValue)
            {
                Task parent = context.GetRepository<Task>().Single(t => t.Id.Equals(undoArgs.ParentTaskId.Value));
                rm.ParentTask = parent;
            }
            else
                rm.ParentTask = null;

        }
    }
}
