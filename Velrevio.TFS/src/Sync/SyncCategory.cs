using System;
using System.Collections.Generic;

namespace Velrevio.TFS
{
    /// <summary>A tracker area as a workspace category, with its child areas.</summary>
    public class SyncCategory
    {
        public SyncCategory()
        {
            ChildCategories = new List<SyncCategory>();
        }

        public string SourceId { get; set; }
        public string Name { get; set; }
        public string AreaPath { get; set; }
        public string ParentAssociationValue { get; set; }
        public bool IsAreaEditable { get; set; }
        public Guid VelrevioId { get; set; }
        public List<SyncCategory> ChildCategories { get; set; }

        /// <summary>Stored on the category; a change of any part makes the sync update it.</summary>
        public string SyncId
        {
            get { return $"{SyncHelpers.SourceId}={SourceId};{SyncHelpers.CategoryPath}={AreaPath};{SyncHelpers.IsEditable}={IsAreaEditable};"; }
        }
    }
}
