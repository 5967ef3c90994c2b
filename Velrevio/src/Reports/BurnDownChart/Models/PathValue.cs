/*
 * A single chart point: its top and left position plus its value.
 */
namespace Velrevio.Reports.BurnDownChart.Models
{
    public class PathValue
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Value { get; set; }
    }
}
