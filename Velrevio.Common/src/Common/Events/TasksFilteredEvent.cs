/*
 * Prism event whose payload is a sequence of Guid ids.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Common.Events
{
    public class TasksFilteredEvent : CompositePresentationEvent<IEnumerable<Guid>>
    {
   }
}
