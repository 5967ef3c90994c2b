/*
 * Removes a section from a board as an undoable command and puts it back on undo. Execute
 * announces a delete event for each lane in the section, archives the section and then takes it
 * out of the board's ordered sections. The undo arguments hold the board's section ids as they are
 * when built, so they must be built before Execute for the list to include the removed section.
 * Undo restores the section from the archive and inserts it using that list, and redo replays the
 * original arguments unchanged.
 */
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class RemoveSectionCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid BoardId { set; get; }

        [DataMember]
        public Guid SectionId { get; set; }
    }

    [DataContract]
    public class RemoveSectionUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid SectionId { get; set; }

        [DataMember]
        public List<Guid> DesiredList { get; set; }
    }

    public class RemoveSectionCommand : VelrevioCommand<RemoveSectionCommandArgs, RemoveSectionUndoCommandArgs>
    {
        /// <summary>
        /// Used only by Execute, to publish one lane delete event per lane of the removed section.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        public RemoveSectionCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Only existing ids are stored and nothing is generated, so redo can return these
        /// arguments as they are.
        /// </summary>
        public RemoveSectionCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid boardId, Guid sectionId)
        {
            return new RemoveSectionCommandArgs
            {
                BoardId = boardId,
                SectionId = sectionId,
                UserId = userId
            };
        }

        /// <summary>
        /// The section id order of the board is captured before removal so undo can restore the
        /// section at its former position.
        /// </summary>
        public override RemoveSectionUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RemoveSectionCommandArgs args)
        {
            var undoArgs = new RemoveSectionUndoCommandArgs();
            undoArgs.BoardId = args.BoardId;
            undoArgs.SectionId = args.SectionId;
            undoArgs.UserId = args.UserId;
            // Single throws if no board or more than one board has this id; the list still
            // contains the section about to be removed.
            undoArgs.DesiredList = context.GetRepository<Board>()
                                            .Single(b => b.Id.Equals(args.BoardId)).Sections
                                            .Select(s => s.Id)
                                            .ToList();
            return undoArgs;
        }

        public override RemoveSectionCommandArgs BuildRedoCommandArgs(IObjectContext context, RemoveSectionCommandArgs oldArgs, RemoveSectionUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RemoveSectionCommandArgs args)
        {
            // Both lookups run before any event or archive call, so a missing section or board
            // stops Execute before anything changes.
            var section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(args.SectionId));
            var board = context.GetRepository<Board>().Single(r => r.Id.Equals(args.BoardId));
            // Every lane of the section raises a delete event before the section is archived.
            section.Lanes.Do(l => eventAggregator.GetEvent<LaneDeleteEvent>().Publish(l.Id));
            // The section is archived before it leaves the board's ordered sections.
            ArchiveHelper.ArchiveAndRemoveBoardSection(context, args.UserId, null, section);
            board.OrderedSections.Remove(section);
        }

        /// <summary>
        /// Restores the section from the archive and reinserts it into the board using the captured
        /// order.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, RemoveSectionUndoCommandArgs undoArgs)
        {
            // The board must still exist on undo, because Single throws otherwise.
            var restoredBoard = context.GetRepository<Board>().Single(b => b.Id.Equals(undoArgs.BoardId));
            var restoredSection = ArchiveHelper.RestoreBoardSection(context, undoArgs.SectionId);
            restoredBoard.OrderedSections.Insert(restoredSection, undoArgs.DesiredList);
        }        
    }
}
