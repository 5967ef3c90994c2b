using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Events
{
    /// <summary>Payload: the Id of the board whose visible rows changed; a linked board syncs again.</summary>
    public class ScopeChangedEvent : CompositePresentationEvent<Guid> { }
    /// <summary>Payload: the Id of the board whose row scope the user is asked to pick.</summary>
    public class SelectScopeEvent : CompositePresentationEvent<Guid> { }

    /// <summary>A linked board's integration fills OrderedResults with the field names in its mapping order.</summary>
    public class SortFieldsEventArgs
    {
        public Guid BoardId { get; set; }
        public string SyncId { get; set; }
        public IEnumerable<string> OrderedResults { get; set; }
    }
    public class SortFieldsEvent : CompositePresentationEvent<SortFieldsEventArgs> { }
}
