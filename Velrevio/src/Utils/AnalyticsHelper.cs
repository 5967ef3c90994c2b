using System.Diagnostics;
using Gappalytics;
using Velrevio.Common.Utils;

namespace Velrevio.Utils
{
    /// <summary>
    /// Sends the program's usage events through Gappalytics while the user allows analytics; a trial
    /// copy's events are marked as such.
    /// </summary>
    public class AnalyticsHelper
    {
        private static AnalyticsHelper current;
        private readonly AnalyticsSession session = new AnalyticsSession();

        public static AnalyticsHelper Current
        {
            get { return current ?? (current = new AnalyticsHelper { AnalyticsEnabled = UserSettings.AnalyticsEnabled }); }
        }

        public bool IsTrial { get; set; }
        public bool AnalyticsEnabled { get; set; }
        public bool GotActivated { get; set; }

        public void LogEvent(string title, string url)
        {
            if (AnalyticsEnabled)
                session.LogEvent(title, (IsTrial ? "Trial/" : string.Empty) + url);
        }

        public void SetServer(string server)
        {
            session.SetServer(server);
        }

        public static void ShowWelcomePage()
        {
            Process.Start("https://my.velrevio.com/hello");
        }
    }
}
