/*
 * Builds the view model for a daily control chart of task durations. BuildViewModel resets the
 * chart lists, reads the board's input, WIP and closed lane ids, and asks the virtual GetValues
 * for one TaskDetailsViewModel per task. The base GetValues returns an empty list, so a chart
 * built on this class alone shows no points. When values exist, BuildValueRange picks the unit and
 * scale, fills one column per day and places the mean line. BuildDateRange then lays out the day,
 * month and year labels under those columns, using the same 30 units per day.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model.Utils;
using Velrevio.Reports.LeadCycleReports.ViewModels;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Reports.LeadCycleReports.Views;

namespace Velrevio.Reports.LeadCycleReports
{
    public class ControlChartControllerBase : ReportControllerBase<ControlChartView, ControlChartViewModel>
    {
        #region Fields

        /// <summary>
        /// Height of the plot area; the Y scale, the mean line and every bar height are fractions
        /// of it.
        /// </summary>
        protected const double CHART_HEIGHT = 400d;
        /// <summary>
        /// Copied into ViewModel.IsLeadMode on every build; derived constructors set it.
        /// </summary>
        protected bool _isLeadMode;

        #endregion


        #region Constructor

        public ControlChartControllerBase(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController)
            : base(unity, eventAggregator, regionService, statisticsController)
        {
            // Default region; derived constructors assign their own after this runs.
            CHART_REGION = RegionNames.LEADTIME_REGION;
            _isLeadMode = false;
        }

        #endregion


        #region Protected methods

        /// <summary>
        /// Stores the filter first, because GetValues implementations read the start date from
        /// _reportFilterViewModel. The ViewModel instance is reused across calls, but its axis and
        /// column lists are replaced each time, so a rebuild never appends to the previous chart.
        /// </summary>
        protected override ControlChartViewModel BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            _reportFilterViewModel = reportFilterVM;

            if (ViewModel == null)
                ViewModel = new ControlChartViewModel();

            ViewModel.YAxisValues = new List<double>();
            ViewModel.XAxisDays = new List<BurnDownChart.Models.XAxisElement>();
            ViewModel.XAxisMonths = new List<BurnDownChart.Models.XAxisElement>();
            ViewModel.XAxisYears = new List<BurnDownChart.Models.XAxisElement>();
            ViewModel.Columns = new List<DayDataColumn>();
            // Minutes is the default unit; BuildValueRange may switch it to hours or days based on
            // the average.
            ViewModel.TimeAmountTitle = ResourceManager.Current.GetString("minutes");
            ViewModel.FilterStartDate = reportFilterVM.FilterStartDate;
            ViewModel.FilterEndDate = reportFilterVM.FilterEndDate;
            ViewModel.IsLeadMode = _isLeadMode;

            DateTime startDate = _reportFilterViewModel.FilterStartDate;
            DateTime endDate = _reportFilterViewModel.FilterEndDate;

            var lanesInputIds = _currentBoard.GetLanesInInputIds().ToList();
            var lanesWipIds = _currentBoard.GetLanesInWipIds().ToList();
            var lanesClosedInputIds = _currentBoard.GetLanesInClosedIds().ToList();

            var values = GetValues(_reportFilterViewModel, lanesInputIds, lanesWipIds, lanesClosedInputIds);
            // An empty result keeps the fresh empty lists and skips both builders. BuildValueRange
            // depends on this, since Average and Max throw on an empty sequence.
            if (values.Count == 0)
                return ViewModel;

            BuildValueRange(values, startDate, endDate);
            BuildDateRange(startDate, endDate);
            return ViewModel;
        }

        protected virtual List<TaskDetailsViewModel> GetValues(ReportFilterViewModel filterVM, IEnumerable<Guid> lanesInInputIds,
            IEnumerable<Guid> lanesInWipIds, IEnumerable<Guid> lanesInClosedIds)
        {
            return new List<TaskDetailsViewModel>();
        }

        /// <summary>
        /// Converts durations from minutes to a display unit, builds the Y scale and groups values
        /// into day columns. The Do calls change Duration and Height on the caller's objects in
        /// place; only the reordering goes to a new list.
        /// </summary>
        protected void BuildValueRange(List<TaskDetailsViewModel> values, DateTime startDate, DateTime endDate)
        {
            double averageValue = values.Average(l => l.Duration);

            // An average over 1440 means days and over 60 means hours; otherwise minutes stay.
            // isDays implies isHours, so the first branch is hours only. E.g. an average of 90
            // picks hours, and 180 becomes 3.
            bool isHours = averageValue > 60;
            bool isDays = averageValue > 24 * 60;

            if (isHours && !isDays)
            {
                values.Do(l => l.Duration = l.Duration / 60);
                // In the hour and day branches, ascending order makes each day column list its
                // values from shortest to longest, since rowValues is filtered from this list.
                values = values.OrderBy(l => l.Duration).ToList();

                ViewModel.TimeAmountTitle = ResourceManager.Current.GetString("hours");
            }
            else if (isDays)
            {
                values.Do(l => l.Duration = l.Duration / (24 * 60));
                values = values.OrderBy(l => l.Duration).ToList();

                ViewModel.TimeAmountTitle = ResourceManager.Current.GetString("days");
            }

            int maxValue = (int)values.Max(l => l.Duration);

            int sectionsCount = 0;
            int integerValue = 0;

            // Finds the step for ten equal Y sections that reach above the maximum. maxValue is
            // raised at least once, the step is maxValue/9 (at least 1), and the loop ends once
            // ten steps cover maxValue. E.g. max 45 gives 46, step 5 and 50, so the axis runs from
            // 50 down to 5. Max 16 gives 17, where step 1 covers only 10; the next pass gives 18,
            // step 2 and 20.
            do
            {
                maxValue++;

                integerValue = maxValue / 9; // 9 - Number of vertical sections to count row height

                if (maxValue < 9)
                {
                    integerValue = 1;
                }

                sectionsCount = integerValue * 10;

            }
            while (sectionsCount < maxValue);

            // Labels are added top-down, from ten steps to one; zero is not listed.
            for (var i = 10; i >= 1; i--)
            {
                ViewModel.YAxisValues.Add(integerValue * i);
            }

            // Units per duration unit. With 50 sections, 400/50 = 8, so a mean of 20 sits 160 up,
            // at Y = 240, because Y grows downward.
            var pixelSize = CHART_HEIGHT / sectionsCount;

            // Recomputed after conversion so the mean is in the displayed unit.
            averageValue = values.Average(l => l.Duration);
            ViewModel.MeanLineYCoordinate = CHART_HEIGHT - pixelSize * averageValue;
            ViewModel.MeanValue = Math.Round(averageValue, 2);

            // One column per calendar day from start to end inclusive. A value whose MovedToFinal
            // date falls outside that span lands in no column but still shapes the mean and the
            // scale.
            var currentDay = startDate.Date;

            while (currentDay.Date <= endDate.Date)
            {
                var dayColumnVM = new DayDataColumn();
                dayColumnVM.Date = currentDay.Date;

                var rowValues = values.Where(l => l.MovedToFinal.Date == currentDay.Date).ToList();
                rowValues.Do(l => l.Height = pixelSize * l.Duration);

                dayColumnVM.AddRange(rowValues);

                ViewModel.Columns.Add(dayColumnVM);

                currentDay = currentDay.AddDays(1); // Move to next day
            }

            // Each column is 30 units wide, so the mean line spans all day columns.
            ViewModel.LineX2Coordinate = ViewModel.Columns.Count * 30;
        }


        /// <summary>
        /// Walks the same days as the columns. It emits a day label for each day, and a month or
        /// year label when that unit changes or the last day is reached. dayCounter and yearCounter
        /// hold the days already in the open month or year.
        /// </summary>
        protected void BuildDateRange(DateTime startDate, DateTime endDate)
        {
            var currentDate = startDate;
            var isEvenDay = false;
            var currentMonth = startDate.Date;
            var currentYear = startDate.Date;

            var dayCounter = 0;
            var yearCounter = 0;

            while (currentDate.Date <= endDate.Date)
            {
                // Toggled before use, so the first day is even and the shading alternates from
                // there.
                isEvenDay = !isEvenDay;

                ViewModel.XAxisDays.Add(new BurnDownChart.Models.XAxisElement()
                {
                    IsColumnEven = isEvenDay,
                    Value = currentDate.Date.Day.ToString(),
                    Width = 30 - 2,
                });

                // On a month change, dayCounter holds the previous month's days, giving a width of
                // 30 × days − 2. On the last day within the same month, the current day is added.
                // E.g. for Jan 30 to Feb 2, January gets 58 at Feb 1 and February gets 58 at Feb
                // 2.
                if (currentMonth.Month != currentDate.Date.Month || currentDate.Date == endDate.Date)
                {
                    var monthMark = ResourceManager.Current.GetString($"m_{currentMonth.Month}");

                    // Segments of two days or fewer take the abbreviated month name.
                    if (dayCounter <= 2)
                        monthMark = ResourceManager.Current.GetString($"m_{currentMonth.Month}_abv");

                    ViewModel.XAxisMonths.Add(new BurnDownChart.Models.XAxisElement()
                    {
                        Value = monthMark,
                        Width = currentMonth.Month == currentDate.Date.Month ? 30 * (dayCounter + 1) - 2 : 30 * dayCounter - 2,  // 30 - width of one day
                    });

                    // The last day opens a month of its own, which then shows one day.
                    if (currentMonth.Month != currentDate.Date.Month && currentDate.Date == endDate.Date)
                        ViewModel.XAxisMonths.Add(new BurnDownChart.Models.XAxisElement() { Value = ResourceManager.Current.GetString($"m_{currentDate.Month}_abv"), Width = 30 - 2 });

                    // Resetting to 0 and then incrementing below counts the current day as the
                    // first of the new month.
                    currentMonth = currentDate.Date;
                    dayCounter = 0;
                }

                // Same rule as for months, keyed on the year.
                if (currentYear.Year != currentDate.Date.Year || currentDate.Date == endDate.Date)
                {
                    ViewModel.XAxisYears.Add(new BurnDownChart.Models.XAxisElement()
                    {
                        Value = currentYear.Year.ToString(),
                        Width = currentYear.Year == currentDate.Date.Year ? 30 * (yearCounter + 1) - 2 : 30 * yearCounter - 2,  // 30 - width of one day
                    });

                    // The last day opens a year of its own, which then shows one day.
                    if (currentYear.Year != currentDate.Date.Year && currentDate.Date == endDate.Date)
                        ViewModel.XAxisYears.Add(new BurnDownChart.Models.XAxisElement() { Value = currentDate.Year.ToString(), Width = 30 - 2 });

                    currentYear = currentDate.Date;
                    yearCounter = 0;
                }

                dayCounter++;
                yearCounter++;
                currentDate = currentDate.AddDays(1);
            }


        }


        #endregion
    }
}
