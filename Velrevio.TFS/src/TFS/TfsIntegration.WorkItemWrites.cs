using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Velrevio.Common.Events;
using Velrevio.Common.Undo;
using Velrevio.Common.Localization;
using Velrevio.Model;
using Velrevio.TFS.Config;
using Task = Velrevio.Model.Task;

namespace Velrevio.TFS.TFS
{
	/// <summary>
	/// The writes of a card's move and of a new card or child card to the work item, and the
	/// refusal of category changes, which the area tree of the project owns.
	/// </summary>
	public partial class TfsIntegration
	{
		/// <summary>
		/// A move into another lane sets the state mapped to that lane and the setters of the lane and
		/// of the workflow step taken. A move to another row, or under another parent card, points the
		/// item's parent field or link at the new parent; args.SyncId then carries the new parent value.
		/// </summary>
		public override string MoveTask(Task task, Velrevio.Model.Events.TaskMovingEventArgs args, BoardRow targetRow, BoardSectionRow targetSectionRow, BoardColumn targetColumn)
		{
			eventAggregator.GetEvent<CommandStackClearEvent>().Publish(null);
			ConfigItem config = configuration.FindConfiguration(task.SyncId.GetSyncParameter("ConfigKey"));
			WorkItem wi = project.GetWorkItem(task.GetSyncParameter<int>("SourceId"));
			wi.Open();

			string stateFrom = GetFieldValue<string>(wi, config.State);
			StateToLaneMapping mapping = config.GetStateMappingByLaneName(targetColumn.Lane.Name);
			if (mapping != null)
			{
				if (!string.IsNullOrEmpty(config.State) && mapping.State != stateFrom)
				{
					wi.Fields[config.State].Value = mapping.State;
					if (config.Workflow != null && config.Workflow.Count > 0)
					{
						WorkflowItem step = config.GetWorkflowByLaneName(targetColumn.Lane.Name, stateFrom);
						if (step != null) ApplySetters(wi, step.Setters, targetColumn);
					}
				}
				ApplySetters(wi, mapping.Setters, targetColumn);
			}

			string newParentValue = GetParentAssociationValue(config, targetRow, targetSectionRow, targetColumn, null);
			string currentParentValue = task.SyncId.GetSyncParameter("ParentAssociationValue");
			if (newParentValue != null && newParentValue != currentParentValue)
			{
				if (config.ParentAssociationType == ParentAssociationType.Property)
					wi.Fields[config.ParentAssociationProperty].Value = newParentValue;
				else
					UpdateWILI(task.SyncId, wi, currentParentValue, newParentValue);
				args.SyncId = new SyncStory
				{
					SourceId = task.SyncId.GetSyncParameter("SourceId"),
					ConfigKey = config.Key,
					ParentAssociationValue = newParentValue,
					ChildAssociationValue = task.SyncId.GetSyncParameter("ChildAssociationValue")
				}.SyncId;
			}

			if (wi.IsValid())
			{
				wi.Save();
				return null;
			}

			var errors = wi.Validate();
			string message = ResourceManager.Current.GetString("TfsIntegration.WorkitemCannotBeSaved") + "\n";
			foreach (Field field in errors)
				message += string.Format(ResourceManager.Current.GetString("TfsIntegration.ValueIsNotAllowed"), field.Name, field.Value) + "\n";
			return message;
		}

		/// <summary>
		/// Creates the work item of a card added to the board: the type picked in ShowSelectTypeDialog
		/// (or the only story type of the row, or the only child type of the row's master card).
		/// </summary>
		public override string AddTask(Velrevio.Model.Events.TaskAddingToBoardEventArgs args, BoardRow targetRow, BoardSectionRow targetSectionRow, BoardColumn targetColumn, string ItemType)
		{
			eventAggregator.GetEvent<CommandStackClearEvent>().Publish(null);
			Task parent = targetColumn.IsDetail && targetSectionRow != null && targetSectionRow.MasterTaskReference != null ? targetSectionRow.MasterTaskReference.Task : null;
			ConfigItem config = GetNewItemConfiguration(ItemType, targetRow, parent);

			WorkItem wi = NewWorkItem(config, args.CommandArgs.Name, targetColumn);
			SetNewWorkItemFields(wi, config, args);
			string parentValue = GetParentAssociationValue(config, targetRow, targetSectionRow, targetColumn, parent);
			string error = SaveNewWorkItem(wi, config, parentValue, args.CommandArgs.CategoryId);
			if (error != null) return error;

			args.SyncId = NewSyncId(wi, config, parentValue);
			args.Color = config.Color;
			args.CategoryId = GetCategoryId(wi.AreaPath);
			if (config.AdditionalFieldMappings != null)
				args.CommandArgs.Fields = BuildAdditionalFields(args.CommandArgs.TaskId, args.SyncId, config);
			return null;
		}

		/// <summary>Creates the work item of a child card, under the parent card's work item.</summary>
		public override string AddSubtask(Velrevio.Model.Events.SubtaskAddingToBoardEventArgs args, BoardRow targetRow, BoardSectionRow targetSectionRow, BoardColumn targetColumn, string ItemType)
		{
			eventAggregator.GetEvent<CommandStackClearEvent>().Publish(null);
			Task parent = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.ParentTaskId.Value);
			ConfigItem config = GetNewItemConfiguration(ItemType, targetRow, parent);

			WorkItem wi = NewWorkItem(config, args.CommandArgs.Name, targetColumn);
			SetNewWorkItemFields(wi, config, args);
			string parentValue = parent.SyncId.GetSyncParameter("ChildAssociationValue");
			string error = SaveNewWorkItem(wi, config, parentValue, args.CommandArgs.CategoryId);
			if (error != null) return error;

			args.SyncId = NewSyncId(wi, config, parentValue);
			args.Color = config.Color;
			args.CategoryId = GetCategoryId(wi.AreaPath);
			if (config.AdditionalFieldMappings != null)
				args.CommandArgs.Fields = BuildAdditionalFields(args.CommandArgs.TaskId, args.SyncId, config);
			return null;
		}

		public override string MoveCategory(Category category, Category newParentCategory)
		{
			return ResourceManager.Current.GetString("TfsIntegration.MovingCategoriesIsNotAllowed");
		}

		public override string RenameCategory(Category category, string newName)
		{
			return ResourceManager.Current.GetString("TfsIntegration.RenamingCategoriesIsNotAllowed");
		}

		/// <summary>Setters marked ApplyOnlyOnQueue are written only for a queue column.</summary>
		private static void ApplySetters(WorkItem wi, List<FieldSetter> setters, BoardColumn targetColumn)
		{
			if (setters == null) return;
			foreach (FieldSetter setter in setters.Where(s => !s.ApplyOnlyOnQueue || targetColumn.IsQueue))
				wi.Fields[setter.Property].Value = setter.Value;
		}

		/// <summary>
		/// The parent value of an item placed at the target: the ChildAssociationValue of the parent
		/// card for a child type, else of the row.
		/// </summary>
		private string GetParentAssociationValue(ConfigItem config, BoardRow targetRow, BoardSectionRow targetSectionRow, BoardColumn targetColumn, Task parent)
		{
			if (config is ConfigTask)
			{
				if (parent == null && targetColumn.IsDetail && targetSectionRow != null && targetSectionRow.MasterTaskReference != null)
					parent = targetSectionRow.MasterTaskReference.Task;
				return parent == null ? null : parent.SyncId.GetSyncParameter("ChildAssociationValue");
			}
			return targetRow == null ? null : targetRow.SyncId.GetSyncParameter("ChildAssociationValue");
		}

		private ConfigItem GetNewItemConfiguration(string itemType, BoardRow targetRow, Task parent)
		{
			if (!string.IsNullOrEmpty(itemType))
				return configuration.FindConfiguration(itemType);
			if (parent != null)
				return configuration.FindConfiguration(parent.SyncId.GetSyncParameter("ConfigKey")).Tasks.First();
			return configuration.FindConfiguration<ConfigRow>(targetRow.SyncId.GetSyncParameter("ConfigKey")).Stories.First();
		}

		/// <summary>A work item of the configured type with the card's name, the preset values and the state and setters of the target lane.</summary>
		private WorkItem NewWorkItem(ConfigItem config, string name, BoardColumn targetColumn)
		{
			WorkItem wi = new WorkItem(project.Project.WorkItemTypes[config.ItemType]);
			if (!string.IsNullOrEmpty(config.Name))
				wi.Fields[config.Name].Value = name;
			if (config.PresetValues != null)
				foreach (PresetValue preset in config.PresetValues)
					wi.Fields[preset.FieldName].Value = preset.Value;

			StateToLaneMapping mapping = config.GetStateMappingByLaneName(targetColumn.Lane.Name);
			if (mapping != null)
			{
				if (!string.IsNullOrEmpty(config.State))
					wi.Fields[config.State].Value = mapping.State;
				ApplySetters(wi, mapping.Setters, targetColumn);
			}
			return wi;
		}

		/// <summary>Ties the new item to its parent and to the card's category, then saves it; returns the reason it cannot be saved, or null.</summary>
		private string SaveNewWorkItem(WorkItem wi, ConfigItem config, string parentValue, Guid? categoryId)
		{
			if (!string.IsNullOrEmpty(parentValue))
			{
				if (config.ParentAssociationType == ParentAssociationType.Property)
					wi.Fields[config.ParentAssociationProperty].Value = parentValue;
				else
					wi.Links.Add(new WorkItemLink(project.WorkItemStore.WorkItemLinkTypes[config.LinkType].ReverseEnd, int.Parse(parentValue)));
			}

			if (categoryId.HasValue)
			{
				Category category = context.MemoryContext.GetRepository<Category>().FirstOrDefault(c => c.Id == categoryId.Value);
				if (category != null)
					wi.AreaPath = category.SyncId.GetSyncParameter("AreaPath");
			}

			if (wi.IsValid())
			{
				wi.Save();
				return null;
			}

			var errors = wi.Validate();
			string message = ResourceManager.Current.GetString("TfsIntegration.WorkitemCannotBeSaved") + "\n";
			foreach (Field field in errors)
				message += string.Format(ResourceManager.Current.GetString("TfsIntegration.ValueIsNotAllowed"), field.Name, field.Value) + "\n";
			return message;
		}

		/// <summary>The sync id the sync would give the saved item, so the next sync finds the card.</summary>
		private string NewSyncId(WorkItem wi, ConfigItem config, string parentValue)
		{
			string sourceId = string.IsNullOrEmpty(config.Id) ? wi.Id.ToString() : GetFieldValue<string>(wi, config.Id);
			return new SyncStory
			{
				SourceId = sourceId,
				ConfigKey = config.Key,
				ParentAssociationValue = parentValue,
				ChildAssociationValue = string.IsNullOrEmpty(config.ChildAssociationProperty) ? sourceId : GetFieldValue<string>(wi, config.ChildAssociationProperty)
			}.SyncId;
		}

		private Guid? GetCategoryId(string areaPath)
		{
			Category category = context.MemoryContext.GetRepository<Category>().FirstOrDefault(c => c.SyncId.GetSyncParameter("AreaPath") == areaPath);
			return category == null ? default(Guid?) : category.Id;
		}
	}
}
