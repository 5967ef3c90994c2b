/*
 * Prism event whose payload wraps CreateCategoryCommandArgs in ExecutingEventArgs and adds a
 * separate SyncId string alongside it.
 */
using Velrevio.Model.Commands.CategoryCommands;
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Events
{
	public class CreatingCategoryEventArgs : ExecutingEventArgs<CreateCategoryCommandArgs>
	{
		public string SyncId { get; set; }
	}
	public class CreatingCategoryEvent : CompositePresentationEvent<CreatingCategoryEventArgs> { }
}
