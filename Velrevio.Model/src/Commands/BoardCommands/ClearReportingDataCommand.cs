/*
 * Deletes reporting logs for one board, chosen by an integer flag. Flag 0 deletes the board's task
 * move logs. Flag 1 deletes the remaining-work changes of the board's rows and clears the estimate
 * and story point fields of the matching task change log. Every flag then deletes all task change
 * logs of the board. The undo args are built empty, and redo replays the original args.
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
    public class ClearReportingDataCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public int Flag { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }        
    }

    [DataContract]
    public class ClearReportingDataUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }
    }

    public class ClearReportingDataCommand : VelrevioCommand<ClearReportingDataCommandArgs, ClearReportingDataUndoCommandArgs>
    {
        private readonly IEventAggregator eventAggregator;

        public ClearReportingDataCommand(IEventAggregator eventAggregator) {
            this.eventAggregator = eventAggregator;
        }
        
        public ClearReportingDataCommandArgs BuildCommandArgs(IObjectContext context, Guid boardId, int flag)
        {
            return new ClearReportingDataCommandArgs {
                BoardId = boardId,
                Flag = flag
            };
        }

        public override ClearReportingDataUndoCommandArgs BuildUndoCommandArgs (IObjectContext context, ClearReportingDataCommandArgs args)
        {
            return new ClearReportingDataUndoCommandArgs();
        }

        public override ClearReportingDataCommandArgs BuildRedoCommandArgs(IObjectContext context, ClearReportingDataCommandArgs oldArgs, ClearReportingDataUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, ClearReportingDataCommandArgs args)
        {            
            // Flag values other than 0 and 1 skip both branches, so only the task change log
            // deletion at the end runs.
            if (args.Flag == 0) {               
                //find all the TaskMove Logs on that board
                context.GetRepository<TaskMoveLog>().Find(tml => tml.BoardId.Equals(args.BoardId)).ToList().Do(tml =>
                {                    
                    context.GetRepository<TaskMoveLog>().Delete(tml);
                });
            }
            else if (args.Flag == 1)
            {   
                //find all the remaining work Logs on that board
                var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
                // Remaining-work changes are tied to rows, not to the board, so the board's row
                // ids are collected first and matched with Contains. A board with no rows deletes
                // none.
                var rowIds = board.Rows.Select(r => r.Id).ToList();
                context.GetRepository<RemainingWorkChange>().Find(rmc => rowIds.Contains(rmc.RowId)).ToList().Do(rmc =>
                {
                    context.GetRepository<RemainingWorkChange>().Delete(rmc);                    
                    // Links each deleted change to its task change log through the shared
                    // ActionId.
                    var tClog = context.GetRepository<TaskChangeLog>().Find(tc => tc.ActionId.Equals(rmc.ActionId));
                    // When several task change logs share the action id, only the first one
                    // returned is cleared. With none, the change is still deleted.
                    if (tClog.Count() > 0){
                        tClog.ElementAt(0).EstimationTo = null;
                        tClog.ElementAt(0).EstimationFrom = null;
                        tClog.ElementAt(0).StoryPointsTo = null;
                        tClog.ElementAt(0).StoryPointsFrom = null;
                    }
                });                
            }
            //finally delete all the TaskChangeLog of that Board
            context.GetRepository<TaskChangeLog>().Find(tcl => tcl.BoardId.Equals(args.BoardId)).ToList().Do(tcl =>
            {                
                // Runs for every flag, after either branch, and removes logs matched by BoardId.
                context.GetRepository<TaskChangeLog>().Delete(tcl);
            });            
        }

        public override void ExecuteUndo(IObjectContext context, ClearReportingDataUndoCommandArgs undoArgs)
        {

        }
    }
}
