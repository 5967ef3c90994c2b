/*
 * Reads and sets the time of the user's last recorded activity.
 */
using System;

namespace Velrevio.Inactivity
{
    public interface IInactivityService
    {
        DateTime GetLastActivity();
        void SetLastActivity(DateTime time);
    }
}
