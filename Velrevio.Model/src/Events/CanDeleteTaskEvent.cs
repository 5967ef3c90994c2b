/*
 * Prism query event carrying both a TaskId and a TaskReferenceId; subscribers may clear the
 * inherited Result, which starts true.
 */
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Events
{
    public class CanDeleteTaskEventArgs : CanDoEventArgs
    {
        public Guid TaskId { get; set; }
        public Guid TaskReferenceId { get; set; }
    }

    public class CanDeleteTaskEvent : CompositePresentationEvent<CanDeleteTaskEventArgs> { }
}
