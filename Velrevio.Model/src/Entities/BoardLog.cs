using System;
using System.Collections.Generic;

namespace Velrevio.Model.Entities
{
    /// <summary>
    /// Today's log of one task of a board: its place in the item hierarchy, state, changes and comments.
    /// </summary>
    public class BoardLog
    {
        public Guid BoardId { get; set; }
        public string Category { get; set; }
        public string Structure { get; set; }
        public string State { get; set; }
        public string Changes { get; set; }
        public string Comments { get; set; }
        public IEnumerable<ItemLog> Items { get; set; }
    }

    /// <summary>
    /// One item of a task's hierarchy (root first), with a link to it in the synchronized system.
    /// </summary>
    public class ItemLog
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Link { get; set; }
    }
}
