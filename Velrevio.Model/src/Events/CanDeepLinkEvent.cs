/*
 * Two Prism query events sharing CanDoEventArgs: the deep-link check carries SyncId and DeepLink,
 * the lookup carries SourceId and Link, and each subscriber may set Result.
 */
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Events
{
    public class CanDeepLinkEventArgs : CanDoEventArgs
    {
        public CanDeepLinkEventArgs()
        {
            // Overrides the base default of true, so when no subscriber sets Result the check ends
            // false; GetDeepLinkArgs keeps true.
            Result = false;
        }
        public string SyncId { get; set; }
        public string DeepLink { get; set; }
    }

    public class CanDeepLinkEvent : CompositePresentationEvent<CanDeepLinkEventArgs> { }

    public class GetDeepLinkArgs : CanDoEventArgs
    {
        public string SourceId { get; set; }
        public string Link { get; set; }
    }


    public class GetDeepLinkEvent : CompositePresentationEvent<GetDeepLinkArgs> { }
}
