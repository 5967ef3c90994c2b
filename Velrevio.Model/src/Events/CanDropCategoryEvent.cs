/*
 * Prism query event with a source category and a nullable target, so null is a valid target;
 * Result starts true.
 */
using System;

using Microsoft.Practices.Prism.Events;

using Velrevio.Model.Data;

namespace Velrevio.Model.Events
{
	public class CanDropCategoryEventArgs : CanDoEventArgs
	{
		public Guid SourceCategoryId { get; set; }
		public Guid? TargetCategoryId { get; set; }
	}
	public class CanDropCategoryEvent : CompositePresentationEvent<CanDropCategoryEventArgs> {}
}
