/*
 * Column heading for one day of a report week, with its day number, name and flags.
 */
namespace Velrevio.Reports.TimeReport.Models
{
    public class WeekDayTitle
    {
        public int DayNumber { get; set; }
        public string WeekDayName { get; set; }
        public bool IsCurrentDay { get; set; }
        public bool IsDisabled { get; set; }
    }
}
