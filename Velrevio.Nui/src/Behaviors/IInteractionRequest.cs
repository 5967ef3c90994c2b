/*
 * Contract for an object that raises a Raised event with a payload, plus an overload that also
 * takes a waitForBehavior flag.
 */
using System;

namespace Velrevio.Nui.Behaviors
{
    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;

        void Raise(object payload);
        void Raise(object payload, bool waitForBehavior);
    }
}
