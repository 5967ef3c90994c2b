/*
 * Prism event with a mutable payload that does not derive from CanDoEventArgs, so it has no
 * defaulted Result. BoardId and the task T identify the request, while Result (ItemLog entries),
 * CurrentItemState and IsProcessed are settable properties a subscriber can fill in.
 */
using System;
using System.Collections.Generic;

using Microsoft.Practices.Prism.Events;

using Velrevio.Model.Data;

namespace Velrevio.Model.Events
{
    public class GetHierarchyEventArgs
    {
        public Guid BoardId { get; set; }
        public Task T { get; set; }
        public IEnumerable<Velrevio.Model.Entities.ItemLog> Result { get; set; }
        public string CurrentItemState { get; set; }
        public bool IsProcessed { get; set; }
    }

    public class GetHierarchyEvent : CompositePresentationEvent<GetHierarchyEventArgs> { }
}
