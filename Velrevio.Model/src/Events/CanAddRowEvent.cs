/*
 * Prism query event: subscribers read InsertRowId and may clear the inherited Result, which
 * CanDoEventArgs starts at true.
 */
using System;

using Microsoft.Practices.Prism.Events;

using Velrevio.Model.Data;

namespace Velrevio.Model.Events
{
    public class CanAddRowEventArgs : CanDoEventArgs
    {
        public Guid InsertRowId { get; set; }
    }

    public class CanAddRowEvent : CompositePresentationEvent<CanAddRowEventArgs> { }
}
