/*
 * Mutable payload for SelectTemplateEvent: a cancel flag plus three strings that a publisher or
 * subscriber can read or set.
 */
namespace Velrevio.Ribbon.Events
{
    public class SelectTemplateEventArgs
    {
        public bool IsCanceled { get; set; }
        public string BoardName { get; set; }
        public string IntegrationUrl { get; set; }
        public string BoardTemplate { get; set; }
    }
}
