using Microsoft.Practices.Prism.Events;

namespace Velrevio.TFS.Events
{
    /// <summary>
    /// Filled in by the subscriber during Publish. The controller checks IsCanceled before reading
    /// IntegrationUrl.
    /// </summary>
    public class SelectProjectEventArgs
    {
        public string IntegrationUrl { get; set; }
        /// <summary>
        /// Isr cancel available
        /// </summary>
        public bool IsCanceled { get; set; }
     }

    /// <summary>
    /// Select TeamPulse project event
    /// </summary>
    public class SelectTeamPulseProjectEvent : CompositePresentationEvent<SelectProjectEventArgs> { }

    /// <summary>
    /// Select JIRA project event
    /// </summary>
    public class SelectJiraProjectEvent : CompositePresentationEvent<SelectProjectEventArgs> { }
}
