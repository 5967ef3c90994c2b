/*
 * Logs an activity and asks for logged activities, either all of them or within a time range.
 */
using System;

namespace Velrevio.TimeTracker.Services
{
    public interface ITrackerDataLogService
    {
        void LogActivity();
        void GetLoggedActivities();
        void GetLoggedActivities(DateTime from, DateTime to);
    }
}
