/*
 * Three Prism query events over rows, each with its own CanDoEventArgs subclass: the rename check
 * carries the row Guid and a Name, while the delete and update checks carry only a row Guid. Every
 * Result starts true, so it stays true unless a subscriber clears it.
 */
using System;

using Microsoft.Practices.Prism.Events;

using Velrevio.Model.Data;


namespace Velrevio.Model.Events
{
    public class CanRenameRowEventArgs : CanDoEventArgs
    {
        public Guid TargetRowId { get; set; }
        public string Name { get; set; }
    }

    public class CanRenameRowEvent : CompositePresentationEvent<CanRenameRowEventArgs> { }

    public class CanDeleteRowEventArgs : CanDoEventArgs
    {
        public Guid TargetRowId { get; set; }
    }

    public class CanDeleteRowEvent : CompositePresentationEvent<CanDeleteRowEventArgs> { }

    public class CanUpdateRowEventArgs : CanDoEventArgs
    {
        public Guid RowId { get; set; }
    }

    public class CanUpdateRowEvent : CompositePresentationEvent<CanUpdateRowEventArgs> { }
}
