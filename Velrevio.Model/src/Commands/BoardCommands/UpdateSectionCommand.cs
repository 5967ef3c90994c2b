/*
 * Updates a board section's name, limit and subtask flag. When subtasks change from off to on and
 * the section has a first lane, Execute reduces that lane to one non-queue column. It keeps the
 * column whose id is FirstColumnId if the lane's ordered columns contain it; otherwise it deletes
 * them all and creates a new column with that id. Undo args capture the section's name, limit and
 * flag, ExecuteUndo writes back just those three, and redo reuses the original args.
 */
using Velrevio.Model.Data;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class UpdateSectionCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid SectionId { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public Boolean AllowSubTasks { get; set; }

        [DataMember]
        public int? Limit { get; set; }

        /// <summary>
        /// Consulted only on the off-to-on subtask change. It names the column to keep or the id
        /// for the column to create.
        /// </summary>
        [DataMember]
        public Guid FirstColumnId { get; set; }
    }

    [DataContract]
    public class UpdateSectionUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid SectionId { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public Boolean AllowSubTasks { get; set; }

        [DataMember]
        public Int32? Limit { get; set; }
    }

    public class UpdateSectionCommand : VelrevioCommand<UpdateSectionCommandArgs, UpdateSectionUndoCommandArgs>
    {
        /// <summary>
        /// Builds the args straight from the parameters without reading the context, so no section
        /// or column is checked here.
        /// </summary>
        public UpdateSectionCommandArgs BuildCommandArgs(IObjectContext context, Guid useriId, Guid sectionId, String name, int? limit, bool allowSubTasks, Guid firstColumnId)
        {
            return new UpdateSectionCommandArgs()
            {
                SectionId = sectionId,
                UserId = useriId,
                Name = name,
                AllowSubTasks = allowSubTasks,
                Limit = limit,
                FirstColumnId = firstColumnId
            };
        }

        /// <summary>
        /// Reads the section's current values, so these are the prior values only if the undo args
        /// are built before Execute overwrites them.
        /// </summary>
        public override UpdateSectionUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateSectionCommandArgs args)
        {
            var section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(args.SectionId));

            return new UpdateSectionUndoCommandArgs()
            {
                SectionId = args.SectionId,
                UserId = args.UserId,
                Name = section.Name,
                AllowSubTasks = section.AllowSubtasks,
                Limit = section.Limit
            };
        }

        public override UpdateSectionCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateSectionCommandArgs oldArgs, UpdateSectionUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, UpdateSectionCommandArgs args)
        {
            var section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(args.SectionId));
            User user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));

            bool allowSubTasks = args.AllowSubTasks;
            BoardLane firstLane = section.OrderedLanes.FirstOrDefault();

            // Only the off-to-on change qualifies. For example, requesting true while the section
            // holds false reshapes the lane, whereas requesting false, or true when it is already
            // true, leaves all columns as they are.
            if (firstLane != null && allowSubTasks && args.AllowSubTasks != section.AllowSubtasks)
            {
                // FirstOrDefault gives null when no ordered column has FirstColumnId, which sends
                // control to the rebuild branch.
                BoardColumn firstColumn = firstLane.OrderedColumns.FirstOrDefault(c => c.Id.Equals(args.FirstColumnId));

                if (firstColumn != null)
                {
                    // ToList takes a copy first, so removing from firstLane.Columns inside the
                    // loop does not change the sequence being walked.
                    firstLane.Columns.ToList().Do(c =>
                    {
                        if (!c.Id.Equals(args.FirstColumnId))
                        {
                            context.GetRepository<BoardColumn>().Delete(c);
                            firstLane.Columns.Remove(c);
                        }
                    });

                    // The kept column is made a work column even if it was a queue before.
                    firstColumn.IsQueue = false;
                }
                else
                {
                    // In this branch every existing column is removed, and the lane then holds
                    // only the column created below with FirstColumnId.
                    firstLane.Columns.ToList().Do(c =>
                    {
                        firstLane.Columns.Remove(c);
                        context.GetRepository<BoardColumn>().Delete(c);
                    });

                    var column = new BoardColumn()
                    {
                        CreatedBy = user.Name,
                        CreatedDate = DateTime.Now,
                        Id = args.FirstColumnId,
                        IsQueue = false,
                        LaneId = firstLane.Id
                    };

                    firstLane.Columns.Add(column);
                    context.GetRepository<BoardColumn>().Add(column);
                }
            }

            // These three fields are set on every call, whether or not the lane was reshaped.
            section.Name = args.Name;
            section.Limit = args.Limit;
            section.AllowSubtasks = args.AllowSubTasks;
        }

        /// <summary>
        /// Restores only the name, limit and subtask flag; nothing in this method touches the
        /// lane's columns.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, UpdateSectionUndoCommandArgs undoArgs)
        {
            var section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(undoArgs.SectionId));

            section.Name = undoArgs.Name;
            section.Limit = undoArgs.Limit;
            section.AllowSubtasks = undoArgs.AllowSubTasks;
        }
    }
}
