/*
 * Prism event whose payload wraps UpdateTaskAdditionalFieldsCommandArgs in the generic
 * ExecutingEventArgs, so subscribers receive the command arguments.
 */
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Events
{
    public class AdditionalFieldsUpdatingEventArgs : ExecutingEventArgs<UpdateTaskAdditionalFieldsCommandArgs> { }
    public class AdditionalFieldsUpdatingEvent : CompositePresentationEvent<AdditionalFieldsUpdatingEventArgs> { }
}
