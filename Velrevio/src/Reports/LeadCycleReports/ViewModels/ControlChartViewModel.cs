/*
 * Data for the control chart: axis values and labels, the mean line's position and value, filter
 * dates, mode and title, and one column of task details per day. HasData is false when Columns is
 * null or empty.
 */
using Velrevio.Reports.BurnDownChart.Models;
using System;
using System.Collections.Generic;

namespace Velrevio.Reports.LeadCycleReports.ViewModels
{
    public class ControlChartViewModel : ReportViewModelBase
    {
        public double MeanLineYCoordinate { get; set; }
        public double LineX2Coordinate { get; set; }
        public List<double> YAxisValues { get; set; }
        public List<XAxisElement> XAxisDays { get; set; }
        public List<XAxisElement> XAxisMonths { get; set; }
        public List<XAxisElement> XAxisYears { get; set; }
        public DateTime FilterStartDate { get; set; }
        public DateTime FilterEndDate { get; set; }
        public double MeanValue { get; set; }
        public List<DayDataColumn> Columns { get; set; }
        public bool IsLeadMode { get; set; }
        public string TimeAmountTitle { get; set; }
        public bool HasData { get { return Columns != null && Columns.Count > 0; } }
    }

    /// <summary>
    /// A day's tasks are stored in the list itself, with the day kept in Date.
    /// </summary>
    public class DayDataColumn : List<TaskDetailsViewModel>
    {
        public DateTime Date { get; set; }
    }
}
