/*
 * Prism query event whose ParentCategoryId is nullable, so null is a valid request; subscribers
 * may clear Result, initially true.
 */
using System;

using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Data;

namespace Velrevio.Model.Events
{
    public class CanCreateCategoryEventArgs : CanDoEventArgs
    {
        public Guid? ParentCategoryId { get; set; }
    }

    public class CanCreateCategoryEvent : CompositePresentationEvent<CanCreateCategoryEventArgs> { }
}
