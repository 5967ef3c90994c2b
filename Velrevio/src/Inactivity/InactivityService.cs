using System;
using System.Runtime.InteropServices;

namespace Velrevio.Inactivity
{
    /// <summary>
    /// The last user activity: the later of the last keyboard or mouse input Windows saw and the
    /// last time set by the program.
    /// </summary>
    public class InactivityService : IInactivityService
    {
        private static DateTime lastActivity = DateTime.MinValue;

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        public DateTime GetLastActivity()
        {
            var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
            DateTime input = DateTime.MinValue;
            if (GetLastInputInfo(ref info))
                input = DateTime.Now.AddMilliseconds(-(double)unchecked((uint)Environment.TickCount - info.dwTime));
            return input > lastActivity ? input : lastActivity;
        }

        public void SetLastActivity(DateTime time)
        {
            lastActivity = time;
        }
    }
}
