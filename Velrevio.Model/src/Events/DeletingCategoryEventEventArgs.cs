/*
 * Prism event whose payload wraps DeleteCategoryCommandArgs in ExecutingEventArgs and adds
 * ReassignTasksToParent, a bool that is false until someone sets it.
 */
using Microsoft.Practices.Prism.Events;

using Velrevio.Model.Commands.CategoryCommands;
using Velrevio.Model.Data;

namespace Velrevio.Model.Events
{
    public class DeletingCategoryEventArgs : ExecutingEventArgs<DeleteCategoryCommandArgs> 
    {
        public bool ReassignTasksToParent { get; set; }
    }

    public class DeletingCategoryEvent : CompositePresentationEvent<DeletingCategoryEventArgs> { }
}
