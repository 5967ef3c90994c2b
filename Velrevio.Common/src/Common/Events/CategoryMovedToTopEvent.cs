/*
 * Prism event whose whole payload is a single Guid value.
 */
using Velrevio.Common.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Common.Events
{
    public class CategoryMovedToTopEvent : CompositePresentationEvent<Guid>
    {
    }
}
