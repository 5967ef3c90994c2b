/*
 * Declares a Prism event whose payload is a Guid.
 */
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.TFS.Events
{
    public class CancelSynchronizationEvent : CompositePresentationEvent<Guid> { }
}
