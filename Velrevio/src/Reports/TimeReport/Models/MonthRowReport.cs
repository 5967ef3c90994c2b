/*
 * Holds one row of a month time report: a header, numeric and formatted totals for tracked and
 * estimated hours, formatted cells and raw hours, plus even-row and total flags. RowCell is a
 * single formatted cell that carries its own copies of those flags.
 */
using System.Collections.Generic;

namespace Velrevio.Reports.TimeReport.Models
{
    public class MonthRowReport
    {        
        public Header Header { get; set; }
        public string TotalEstimationValue { get; set; }
        public double TotalEstimationHours { get; set; }
        public double TotalHours { get; set; }        
        public string TotalValue { get; set; }
        public List<RowCell> HoursValue { get; set; }
        /// <summary>
        /// Hours starts as an empty list, unlike HoursValue, which stays null until it is assigned.
        /// </summary>
        public List<double> Hours = new List<double>();
        public bool IsEvenRow { get; set; }
        public bool IsTotal { get; set; }
        /// <summary>
        /// Copies the row's even flag to every cell. HoursValue must be assigned first, or the loop
        /// throws.
        /// </summary>
        public void SetIsEven(bool isEven)
        {
            IsEvenRow = isEven; 
            for (int i = 0; i < HoursValue.Count; i++)            
                HoursValue[i].IsEvenRow = isEven;            
        }

        public string ParentName { get; set; }
    }

    public class RowCell
    {
        public RowCell(bool isEven, string value, bool isTotal)
        {
            IsEvenRow = isEven;
            Value = value;
            IsTotal = isTotal;
        }
       
        public string Value { get; set; }
        public bool IsEvenRow { get; set; }
        public bool IsTotal { get; set; }
    }
    
}
