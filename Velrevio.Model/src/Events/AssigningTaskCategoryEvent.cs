/*
 * Prism event whose payload wraps AssignTaskCategoryCommandArgs in the generic ExecutingEventArgs,
 * so subscribers receive the command arguments.
 */
using Velrevio.Model.Data;

using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Events
{
    public class AssigningTaskCategoryEventArgs : ExecutingEventArgs<Velrevio.Model.Commands.TaskCommands.AssignTaskCategoryCommandArgs> { }
	public class AssigningTaskCategoryEvent : CompositePresentationEvent<AssigningTaskCategoryEventArgs> { }
}
