using Velrevio.TFS.Config;
using Microsoft.Practices.Prism.Events;
using System.Collections.Generic;

namespace Velrevio.TFS.Events
{
    public class SelectTaskTypeEventArgs
    {

        public SelectTaskTypeEventArgs()
        {
            // Starts as an empty list, so publishers can add candidate types without a null check.
            ConfigTypes = new List<ConfigItem>();
        }
        /// <summary>
        /// list of config tasks
        /// </summary>
        public List<ConfigItem> ConfigTypes { get; set; }
        /// <summary>
        /// config key
        /// </summary>
        public string ConfigKey { get; set; }

        public Model.BoardRow TargetRow { get; set; }

        public Model.BoardSectionRow TargetSectionRow { get; set; }

        public Model.BoardColumn TargetColumn { get; set; }

        /// <summary>
        /// Isr cancel available
        /// </summary>
        public bool IsCanceled { get; set; }
    }

    /// <summary>
    /// Select task type event
    /// </summary>
    public class SelectTaskTypeEvent : CompositePresentationEvent<SelectTaskTypeEventArgs> { }
}
