/*
 * Prism event whose only payload is a Guid, handed to every subscriber when published.
 */
using Microsoft.Practices.Prism.Events;

using System;

namespace Velrevio.Model.Events
{
    public class ActivateRowEvent : CompositePresentationEvent<Guid> { }
}
