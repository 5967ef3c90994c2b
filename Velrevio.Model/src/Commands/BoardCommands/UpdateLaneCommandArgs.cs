/*
 * Serializable arguments for a lane update. They hold the lane id, new name, definition of done,
 * limit, state, color and show-in-my-tasks flag, plus a desired id list and column and queue
 * deltas. The data contract serializer carries only the [DataMember] properties.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using System;
using System.Runtime.Serialization;
using Velrevio.Model.Events;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class UpdateLaneCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid LaneId { set; get; }

        [DataMember]
        public string Name { set; get; }

        [DataMember]
        public string DefinitionOfDone { set; get; }

        /// <summary>
        /// Nullable, so the args can carry no limit, which is distinct from zero.
        /// </summary>
        [DataMember]
        public int? Limit { set; get; }

        [DataMember]
        public int LaneState { set; get; }

        [DataMember]
        public IList<Guid> DesiredList { set; get; }

        [DataMember]
        public int ColumnDelta { set; get; }

        [DataMember]
        public int QueueDelta { set; get; }

        [DataMember]
        public bool ShowInMyTasks { set; get; }

        [DataMember]
        public string Color { set; get; }
    }
}
