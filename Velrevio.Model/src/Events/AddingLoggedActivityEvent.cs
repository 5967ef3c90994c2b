/*
 * Prism event whose payload is AddLoggedActivityCommandArgs wrapped in the generic
 * ExecutingEventArgs, passed to subscribers on publish.
 */
using Velrevio.Model.Commands.StatisticsCommands;
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Events
{
    public class AddingLoggedActivityEventArgs : ExecutingEventArgs<AddLoggedActivityCommandArgs> { }
    public class AddingLoggedActivityEvent : CompositePresentationEvent<AddingLoggedActivityEventArgs> { }
}
