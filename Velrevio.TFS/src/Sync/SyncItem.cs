using System;
using System.Collections.Generic;
using Velrevio.Model;

namespace Velrevio.TFS
{
    /// <summary>A tracker work item as the sync reads it, before it becomes a card.</summary>
    public class SyncItem
    {
        public SyncItem()
        {
            AdditionalFields = new List<TaskField>();
        }

        public string SourceId { get; set; }
        public string Name { get; set; }
        public string SourceState { get; set; }
        public string AssignedTo { get; set; }
        public string Description { get; set; }
        public string ConfigKey { get; set; }
        public string ParentAssociationValue { get; set; }
        public string ChildAssociationValue { get; set; }
        public string CategoryAssociationValue { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public double? StoryPoints { get; set; }
        public double? EstimateInHours { get; set; }
        public int? Color { get; set; }
        public bool IsOutOfIteration { get; set; }
        public bool DeleteItem { get; set; }
        public Guid VelrevioId { get; set; }
        public List<TaskField> AdditionalFields { get; set; }

        /// <summary>Stored on the card; the integration reads the work item id, its config entry and both association values back from it.</summary>
        public string SyncId
        {
            get
            {
                return $"{SyncHelpers.SourceId}={SourceId};{SyncHelpers.ConfigKey}={ConfigKey};" +
                    $"{SyncHelpers.ParentAssociationValue}={ParentAssociationValue};{SyncHelpers.ChildAssociationValue}={ChildAssociationValue};";
            }
        }
    }

    /// <summary>A work item shown as a card on a row.</summary>
    public class SyncStory : SyncItem
    {
    }

    /// <summary>A work item shown as a child of a card.</summary>
    public class SyncTask : SyncItem
    {
        public SyncItem ParentStory { get; set; }
        public Guid? ParentVelrevioId { get; set; }
    }

    /// <summary>What one row's sync found: live items, items out of the row's scope, and cards to delete.</summary>
    public class RowSyncTasks
    {
        public RowSyncTasks()
        {
            SyncStories = new List<SyncStory>();
            OutscopedStories = new List<SyncStory>();
            SyncTasks = new List<SyncTask>();
            OutscopedTasks = new List<SyncTask>();
            StoriesToDelete = new List<Guid>();
            TasksToDelete = new List<Guid>();
        }

        public List<SyncStory> SyncStories { get; set; }
        public List<SyncStory> OutscopedStories { get; set; }
        public List<SyncTask> SyncTasks { get; set; }
        public List<SyncTask> OutscopedTasks { get; set; }
        public List<Guid> StoriesToDelete { get; set; }
        public List<Guid> TasksToDelete { get; set; }
    }
}
