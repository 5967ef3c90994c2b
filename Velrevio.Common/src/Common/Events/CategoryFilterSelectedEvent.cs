/*
 * Prism event carrying a nullable Guid, so subscribers must handle null.
 */
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Common.Events
{
    public class CategoryFilterSelectedEvent : CompositePresentationEvent<Guid?>
    {
    }
}
