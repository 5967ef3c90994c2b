using System;

namespace Velrevio.TFS
{
    /// <summary>A tracker item or iteration as a board row. Missing dates stay default(DateTime).</summary>
    public class SyncRow
    {
        public string SourceId { get; set; }
        public string Name { get; set; }
        public string ConfigKey { get; set; }
        public string ChildAssociationValue { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Guid VelrevioId { get; set; }

        /// <summary>Stored on the row; GetRowSyncTasks reads the three parts back.</summary>
        public string SyncId
        {
            get { return $"{SyncHelpers.SourceId}={SourceId};{SyncHelpers.ConfigKey}={ConfigKey};{SyncHelpers.ChildAssociationValue}={ChildAssociationValue};"; }
        }
    }
}
