/*
 * Prism event that carries a TaskViewModel to its subscribers.
 */
using Velrevio.BoardModule.ViewModels;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.BoardModule.Events
{
    public class TaskDetailsOpenedEvent : CompositePresentationEvent<TaskViewModel> { }

}
