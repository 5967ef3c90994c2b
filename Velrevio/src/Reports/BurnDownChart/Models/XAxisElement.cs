/*
 * One x-axis label with two text values, a width, and flags for even column, today and weekend.
 */
namespace Velrevio.Reports.BurnDownChart.Models
{
    public class XAxisElement
    {
        public string Value { get; set; }
        public string Value2 { get; set; }
        public int Width { get; set; }
        public bool IsColumnEven { get; set; }
        public bool IsToday { get; set; }
        public bool IsWeekend { get; set; }
    }
}
