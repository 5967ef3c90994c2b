/*
 * Lists the three choices that can be made about time spent away.
 */
namespace Velrevio.AwayDialog
{
    public enum AwayOption
    {
        PartOfTask = 1,
        Break = 2,
        StopTracking = 3
    }
}
