/*
 * Prism event that carries a TaskDetailsViewModel to its subscribers.
 */
using Velrevio.BoardModule.ViewModels;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.BoardModule.Events
{
    public class TaskDetailsClosedEvent : CompositePresentationEvent<TaskDetailsViewModel> { }
}
