/*
 * The three states a time tracker can be in.
 */
namespace Velrevio.TimeTracker
{
    public enum TrackerState { Tracking = 1, Paused = 2, Stopped = 3 }
}
