// Stand-in for the analytics library Gappalytics, written from the project's calls. The project's
// code calls it only through its AnalyticsHelper (LogEvent(title, url), SetServer(server)), so it has
// just those two calls. It sends nothing: there is no network here, and the calls do nothing.
namespace Gappalytics
{
    public class AnalyticsSession
    {
        /// <summary>Would send a page view with this title and url; sends nothing.</summary>
        public void LogEvent(string title, string url)
        {
        }

        /// <summary>Would tag later page views with the server in use; sends nothing.</summary>
        public void SetServer(string server)
        {
        }
    }
}
