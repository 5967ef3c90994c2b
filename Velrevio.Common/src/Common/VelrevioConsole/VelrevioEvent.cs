/*
 * One console entry: a title stamped with the local time when it was created, plus a combined
 * display string.
 */
using System;

namespace Velrevio.Common.VelrevioConsole
{
    public class VelrevioEvent
    {
        public String Title { get; set; }

        public string Timestamp { get; set; }

        public VelrevioEvent(String title)
        {
            Title = title;
            // In .NET custom formats, '/' and ':' are replaced by the culture's separators, for
            // example "03/07 14:05:09".
            Timestamp = DateTime.Now.ToString("MM/dd HH:mm:ss");
        }
        public String EventText
        {
            get
            {
                // For a title of "Saved", this gives "03/07 14:05:09 :> Saved".
                return String.Format("{0} :> {1}", Timestamp, Title);
            }
        }
    }
}
