using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model.Commands;
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Command args for the command sub-task rearrange.
    /// </summary>
    [DataContract]
    public class RearrangeSubtaskCommandArgs : VelrevioCommandArgs
    {
        /// <summary>
        /// Id of the Task to be moved.
        /// </summary>
        [DataMember]
        public Guid TaskId { get; set; }

        /// <summary>
        /// The parent of the task.
        /// </summary>
        [DataMember]
        public Guid ParentTaskId { get; set; }

        /// <summary>
        /// New index for the moving task.
        /// </summary>
        [DataMember]
        public int InsertIndex { get; set; }

        /// <summary>
        /// Send the Action id to update the calendar. 
        /// </summary>
        [DataMember]
        public Guid ActionId { get; set; }

        /// <summary>
        /// Id list sort by the desired list of the parent task
        /// </summary>
        [DataMember]
        public List<Guid> DesiredList { get; set; }

        /// <Summary>
        /// Parameterless constructors  
        /// </Summary>
        public RearrangeSubtaskCommandArgs()
        {
        }
    }

    /// <summary>
    /// Undo command args for the command sub-task rearrange.
    /// </summary>
    public class RearrangeSubtaskUndoCommandArgs : VelrevioCommandUndoArgs
    {
        /// <summary>
        /// Task Id of the moved task
        /// </summary>
        [DataMember]
        public Guid TaskId { get; set; }

        /// <summary>
        /// The parent of the task.
        /// </summary>
        [DataMember]
        public Guid ParentTaskId { get; set; }

        /// <summary>
        /// old index of the subtask in the parent's list
        /// </summary>
        [DataMember]
        public int OldIndex { get; set; }
      
        /// <summary>
        /// Send the Action id to update the calendar. 
        /// </summary>
        [DataMember]
        public Guid ActionId { get; set; }

        /// <summary>
        /// Id list sort by the desired list of the parent task
        /// </summary>
        [DataMember]
        public List<Guid> DesiredList { get; set; }

        /// <Summary>
        /// Parameterless constructors  
        /// </Summary>
        public RearrangeSubtaskUndoCommandArgs()
        {
        }
    }

    /// <summary>
    /// Command to do re-arrange subtask 
    /// </summary>
    public class RearrangeSubtaskCommand : VelrevioCommand<RearrangeSubtaskCommandArgs, RearrangeSubtaskUndoCommandArgs>
    {
        /// <summary>
        /// Build command args for rearranging a sub-task. Recommended to use through the command item.
        /// </summary>
        /// <param name="context">Object context of the model. Recommended to use workspace's memory context.</param>
        public RearrangeSubtaskCommandArgs BuildCommandArgs(IObjectContext context, Guid userId,
           Guid taskId, int insertIndex)
        {
            // The task must have a parent; Single throws for a top-level task or an unknown id.
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));
            Task parentTask = context.GetRepository<Task>().Single(t => t.Id.Equals(task.ParentTaskId));

            // build onto the list of id's, not the model objects, so could rollback on jump in the queue.
            List<Guid> desiredList = ListMerger.BuildMoveList(parentTask.OrderedChildTasks, r => r.Id, taskId, insertIndex);

            // InsertIndex is stored for reference only; Execute places the task using DesiredList.
            RearrangeSubtaskCommandArgs args = new RearrangeSubtaskCommandArgs()
            {
                UserId = userId,
                TaskId = taskId,
                InsertIndex = insertIndex,
                ParentTaskId = parentTask.Id,
                DesiredList = desiredList
            };
            return args;
        }

        /// <summary>
        /// Build the undo args, recommended to use in do handlers.
        /// </summary>
        public override RearrangeSubtaskUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RearrangeSubtaskCommandArgs args)
        {
            // Must run before Execute so that oldIndex reflects the position before the move.
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(args.TaskId));
            Task parentTask = context.GetRepository<Task>().Single(p => p.Id.Equals(task.ParentTaskId));
            // The index and the list are both taken from OrderedChildTasks,
            // so they share the same order.
            int oldIndex = parentTask.OrderedChildTasks.ToList().IndexOf(task);

            // undo onto the list of id's, not the model objects, so could rollback on jump in the queue.
            List<Guid> undoDesiredList = ListMerger.BuildMoveList(parentTask.OrderedChildTasks, r => r.Id, args.TaskId, oldIndex);

            RearrangeSubtaskUndoCommandArgs undoArgs = new RearrangeSubtaskUndoCommandArgs()
            {
                UserId = args.UserId,
                TaskId = args.TaskId,
                OldIndex = oldIndex,
                ParentTaskId = args.ParentTaskId,
                DesiredList = undoDesiredList
            };

            return undoArgs;
        }

        /// <summary>
        /// Build the redo args, recommended to use in do handlers.
        /// </summary>
        public override RearrangeSubtaskCommandArgs BuildRedoCommandArgs(IObjectContext context, RearrangeSubtaskCommandArgs oldArgs, RearrangeSubtaskUndoCommandArgs undoArgs)
        {
            // Redo reuses the id list computed at the first Do instead of recomputing it from the
            // current order.
            return oldArgs;
        }

        /// <summary>
        /// Command action implementation.
        /// </summary>
        public override void Execute(IObjectContext context, RearrangeSubtaskCommandArgs args)
        {
            Task parent = context.GetRepository<Task>().Single(p => p.Id.Equals(args.ParentTaskId));
            Task task = context.GetRepository<Task>().Single(p => p.Id.Equals(args.TaskId));
         
            // The task is removed first so that Insert places it once, using the full desired id
            // order.
            parent.OrderedChildTasks.Remove(task);
            parent.OrderedChildTasks.Insert(task, args.DesiredList);
        }

        /// <summary>
        /// Command action rolling back implementation.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, RearrangeSubtaskUndoCommandArgs undoArgs)
        {
            Task parent = context.GetRepository<Task>().Single(p => p.Id.Equals(undoArgs.ParentTaskId));
            Task task = context.GetRepository<Task>().Single(p => p.Id.Equals(undoArgs.TaskId));
          
            parent.OrderedChildTasks.Remove(task);
            // The same remove-then-insert step as Execute, this time applied with the order from
            // before the move.
            parent.OrderedChildTasks.Insert(task, undoArgs.DesiredList);
        }
    }
}
