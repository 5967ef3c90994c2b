/*
 * Prism query event carrying the Task object and the target BoardColumn and BoardSectionRow
 * objects, not Guids, plus a TaskReferenceId Guid; subscribers may clear Result, which starts
 * true.
 */
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Events
{
    public class CanDropTaskEventArgs : CanDoEventArgs
    {
        public Task Task { get; set; }
        public Guid TaskReferenceId { get; set; }
        public BoardColumn TargetColumn { get; set; }
        public BoardSectionRow TargetSectionRow { get; set; }
    }

    public class CanDropTaskEvent : CompositePresentationEvent<CanDropTaskEventArgs> { }
}
