/*
 * Deletes one reporting log record chosen by id and an integer flag. Flag 0 removes a task move
 * log. Flag 1 removes a remaining-work change and first clears the estimate and story point fields
 * of the same task's change logs that share its action id. BuildCommandArgs resolves the task id
 * before execution, so Execute can search the change logs by task. Undo args keep only the log id,
 * and redo replays the original args.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Common;
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class DeleteLogDataCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid LogId { get; set; }
        
        [DataMember]
        public int Flag { get; set; }
        
        /// <summary>
        /// Filled only for flag 1, from the remaining-work change being deleted; otherwise
        /// Guid.Empty.
        /// </summary>
        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public int AdditionalFlagForTaskChangelog { get; set; }
    }

    [DataContract]
    public class DeleteLogDataUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid LogId { get; set; }
    }

    public class DeleteLogDataCommand : VelrevioCommand<DeleteLogDataCommandArgs, DeleteLogDataUndoCommandArgs>
    {
        private readonly IEventAggregator eventAggregator;

        public DeleteLogDataCommand(IEventAggregator eventAggregator) {
            this.eventAggregator = eventAggregator;
        }
        
        public DeleteLogDataCommandArgs BuildCommandArgs(IObjectContext context, Guid logId, int flag)
        {
            Guid taskId;
            if (flag == 1){
                // Reads the task id while the remaining-work change still exists, so Execute can
                // find that task's change logs.
                taskId = context.GetRepository<RemainingWorkChange>().Single(rwc => rwc.Id.Equals(logId)).TaskId;
            } else {
                taskId = Guid.Empty;
            }            
            return new DeleteLogDataCommandArgs {
                LogId = logId,
                Flag = flag,
                TaskId = taskId
            };
        }

        public override DeleteLogDataUndoCommandArgs BuildUndoCommandArgs (IObjectContext context, DeleteLogDataCommandArgs args)
        {
            return new DeleteLogDataUndoCommandArgs
            {
                LogId = args.LogId
            };
        }

        public override DeleteLogDataCommandArgs BuildRedoCommandArgs(IObjectContext context, DeleteLogDataCommandArgs oldArgs, DeleteLogDataUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, DeleteLogDataCommandArgs args)
        {
            if (args.Flag == 0) {
                // find the move log associated with the log id and delete it from the record
                var moveLogToRemove = context.GetRepository<TaskMoveLog>().Find(tml => tml.Id.Equals(args.LogId));
                // A missing move log leaves the repository untouched instead of failing.
                if (moveLogToRemove.Count() != 0)
                    context.GetRepository<TaskMoveLog>().Delete(moveLogToRemove.ElementAt(0));
            }

            if (args.Flag == 1){
                //find the remainingWorkLog associated with that Log Id and delete it from the record
                var workChangeToRemove = context.GetRepository<RemainingWorkChange>().Find(rwc => rwc.Id.Equals(args.LogId));


                // Nothing happens when the remaining-work change is no longer present.
                if (workChangeToRemove.Count() > 0) {
                    // Narrows the change logs to one task first; the loop below then matches each
                    // one on ActionId.
                    var tClogOfSameTask = context.GetRepository<TaskChangeLog>().Find(tc => tc.TaskId.Equals(args.TaskId)).ToList();
                    if (tClogOfSameTask.Count() > 0){
                        tClogOfSameTask.Do(itr => {
                            // Compares against the change's ActionId on every pass. For example,
                            // with two logs of the task where only one shares the action id, just
                            // that one has its four fields set to null.
                            if (itr.ActionId.Equals(workChangeToRemove.ElementAt(0).ActionId))
                            {// see if there is a reference associated with any taskChange after the removal of the rwc can no longer be used for reporting
                                itr.EstimationFrom = null;
                                itr.EstimationTo = null;
                                itr.StoryPointsFrom = null;
                                itr.StoryPointsTo = null;
                            }
                        });
                    }
                    // The change is deleted only after the loop, because the loop reads
                    // workChangeToRemove.ElementAt(0) on each pass and needs the record to still
                    // be there.
                    context.GetRepository<RemainingWorkChange>().Delete(workChangeToRemove.ElementAt(0));
                }
            }
        }

        public override void ExecuteUndo(IObjectContext context, DeleteLogDataUndoCommandArgs undoArgs)
        {

        }
    }
}
