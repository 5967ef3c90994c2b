/*
 * Prism event with an untyped Object payload, so publishers may send any value.
 */
using System;

using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Events
{
    public class BoardLoadedEvent : CompositePresentationEvent<Object> { }
}
