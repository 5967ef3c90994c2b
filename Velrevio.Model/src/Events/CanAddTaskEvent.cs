/*
 * Prism query event naming a target column and section row by Guid; subscribers may clear the
 * inherited Result, which starts true.
 */
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Events
{
    public class CanAddTaskEventArgs : CanDoEventArgs
    {
        public Guid TargetColumnId { get; set; }
        public Guid TargetSectionRowId { get; set; }
    }

    public class CanAddTaskEvent : CompositePresentationEvent<CanAddTaskEventArgs> { }
}
