/*
 * Prism query event carrying one CategoryId; subscribers may clear the inherited Result, which
 * CanDoEventArgs initialises to true.
 */
using System;

using Microsoft.Practices.Prism.Events;

using Velrevio.Model.Data;

namespace Velrevio.Model.Events
{
    public class CanRenameCategoryEventArgs : CanDoEventArgs
    {
        public Guid CategoryId { get; set; }
    }

    public class CanRenameCategoryEvent : CompositePresentationEvent<CanRenameCategoryEventArgs> { }
}
