/*
 * Two data holders: a task summary with its row, lane state, effort and last action time, and one
 * dated changelog entry holding a work change or a move log.
 */
using Velrevio.Model;
using System;

namespace Velrevio.Reports.CFD.ViewModels
{
    public class TaskLifeTimeAggregate
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid RowId { get; set; }
        public LaneState State { get; set; }
        public double Effort { get; set; }
        public DateTime LastAction { get; set; }
    }

    public class ChronologicalChangelog
    {
        /// <summary>
        /// True whenever WorkChange is set, even if MoveLog is also set.
        /// </summary>
        public bool IsWorkChange { get { return WorkChange != null; } }

        public RemainingWorkChange WorkChange { get; set; }

        public TaskMoveLog MoveLog { get; set; }

        public DateTime Date { get; set; }
    }
}
