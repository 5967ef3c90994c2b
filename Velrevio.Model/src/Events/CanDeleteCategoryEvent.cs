/*
 * Prism query event carrying one CategoryId; subscribers may clear the inherited Result, which
 * CanDoEventArgs initialises to true.
 */
using System;

using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Events
{
    public class CanDeleteCategoryEventArgs : CanDoEventArgs
    {
        public Guid CategoryId { get; set; }
    }

    public class CanDeleteCategoryEvent : CompositePresentationEvent<CanDeleteCategoryEventArgs> { }
}
