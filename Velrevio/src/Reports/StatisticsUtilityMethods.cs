/*
 * Static helpers that turn a report filter into localized chart titles, lay out burndown axes and
 * path strings, work with week and date values, flatten task trees, and compute velocity. The
 * title builders read the filter's report and category modes, look up row and category names
 * through the given object context, and take every label from ResourceManager.Current. The axis
 * and path builders share one 30-unit column grid. Day columns on the x axis line up with the path
 * points, which sit at the centres of the same columns. No helper keeps state between calls apart
 * from that shared column width.
 */
using Velrevio.BoardModule;
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Model;
using Velrevio.Model.Data;
using Velrevio.Reports.BurnDownChart.Models;
using Velrevio.Reports.TimeReport.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velrevio.Reports
{
    public static class StatisticsUtilityMethods
    {
        /// <summary>
        /// Returns "" for a null filter. Otherwise it builds a scope phrase from ReportMode and
        /// appends a category phrase from CategoryMode. Any ReportMode that is not SelectedRow,
        /// SelectedBoard or All falls to the "all_rows_cfd" text.
        /// </summary>
        public static string GetCFDTitle(IObjectContext context, ReportFilterViewModel reportFilterVM)
        {
            var title = "";

            if (reportFilterVM != null)
            {
                switch (reportFilterVM.ReportMode)
                {
                    case ReportMode.SelectedRow:
                        // Keeps the "not selected" text when no row is chosen. It is replaced
                        // below by the row's name, or by the "not found" text when no BoardRow in
                        // the repository has that ID.
                        var name = ResourceManager.Current.GetString("row_not_selected");
                        if (reportFilterVM.SelectedRow != null)
                        {
                            // Takes the first repository match by ID. A duplicate ID only ever
                            // yields one name.
                            var row = context.GetRepository<BoardRow>().Find(r => r.Id.Equals(reportFilterVM.SelectedRow.ID)).FirstOrDefault();

                            name = row != null ? row.Name : ResourceManager.Current.GetString("row_name_not_found");
                        }
                        title = ResourceManager.Current.GetString("cfd_for") + " \"" + name + "\"";
                        break;
                    case ReportMode.SelectedBoard:
                        title = ResourceManager.Current.GetString("current_scope_cfd");
                        break;
                    case ReportMode.All:
                        title = ResourceManager.Current.GetString("full_scope_cfd");
                        break;
                    default:
                        title = ResourceManager.Current.GetString("all_rows_cfd");
                        break;
                }
            }

            // A null filter leaves the title empty here. The category switch below would
            // dereference the filter.
            if (reportFilterVM == null)
                return title;

            switch (reportFilterVM.CategoryMode)
            {
                case CategoryMode.SelectedCategory:
                    var category = ResourceManager.Current.GetString("category_not_selected");
                    if (reportFilterVM.SelectedCategory != null)
                    {
                        var c = context.GetRepository<Category>().Find(cat => cat.Id.Equals(reportFilterVM.SelectedCategory.ID)).FirstOrDefault();
                        category = c != null ? c.Name : ResourceManager.Current.GetString("category_name_not_found");
                    }
                    // No separator is added between the scope phrase and this text, so any spacing
                    // has to come from the "and" resource. The category name is wrapped in literal
                    // double quotes, like the row name.
                    title += ResourceManager.Current.GetString("and") + " \"" + category + "\"";
                    break;
                case CategoryMode.Uncategorized:
                    title += ResourceManager.Current.GetString("and_uncategorized");
                    break;
                default:
                    break;
            }

            return title;
        }

        /// <summary>
        /// Same flow as GetCFDTitle with workflow resource keys. A null filter gives "", and the
        /// category text is appended straight after the scope text.
        /// </summary>
        public static string GetWorkflowTitle(IObjectContext context, ReportFilterViewModel reportFilterVM)
        {
            var title = "";

            if (reportFilterVM != null)
            {
                switch (reportFilterVM.ReportMode)
                {
                    case ReportMode.SelectedRow:
                        var name = ResourceManager.Current.GetString("row_not_selected");
                        if (reportFilterVM.SelectedRow != null)
                        {
                            var row = context.GetRepository<BoardRow>().Find(r => r.Id.Equals(reportFilterVM.SelectedRow.ID)).FirstOrDefault();

                            name = row != null ? row.Name : ResourceManager.Current.GetString("row_name_not_found");
                        }
                        title = ResourceManager.Current.GetString("workflow_for") + " \"" + name + "\"";
                        break;
                    case ReportMode.SelectedBoard:
                        title = ResourceManager.Current.GetString("current_scope_workflow");
                        break;
                    case ReportMode.All:
                        title = ResourceManager.Current.GetString("full_scope_workflow");
                        break;
                    default:
                        title = ResourceManager.Current.GetString("all_rows_workflow");
                        break;
                }
            }

            if (reportFilterVM == null)
                return title;

            switch (reportFilterVM.CategoryMode)
            {
                case CategoryMode.SelectedCategory:
                    var category = ResourceManager.Current.GetString("category_not_selected");
                    if (reportFilterVM.SelectedCategory != null)
                    {
                        var c = context.GetRepository<Category>().Find(cat => cat.Id.Equals(reportFilterVM.SelectedCategory.ID)).FirstOrDefault();
                        category = c != null ? c.Name : ResourceManager.Current.GetString("category_name_not_found");
                    }
                    title += ResourceManager.Current.GetString("and") + " \"" + category + "\"";
                    break;
                case CategoryMode.Uncategorized:
                    title += ResourceManager.Current.GetString("and_uncategorized");
                    break;
                default:
                    break;
            }

            return title;
        }

        /// <summary>
        /// Formats both filter dates with the current culture's short date pattern ("d"). The
        /// filter is dereferenced without a check, so it must not be null.
        /// </summary>
        public static string GetDateRangeHeader(ReportFilterViewModel reportFilterVM)
        {
            return string.Format("{0} - {1}", reportFilterVM.FilterStartDate.ToString("d"), reportFilterVM.FilterEndDate.ToString("d"));
        }

        /// <summary>
        /// Same flow as GetCFDTitle with burndown chart keys, except a space is always appended
        /// after the scope text. A null filter therefore returns " " rather than "".
        /// </summary>
        public static string GetChartTitle(IObjectContext context, ReportFilterViewModel reportFilterVM)
        {
            var title = "";

            if (reportFilterVM != null)
            {
                switch (reportFilterVM.ReportMode)
                {
                    case ReportMode.SelectedRow:
                        var name = ResourceManager.Current.GetString("row_not_selected");
                        if (reportFilterVM.SelectedRow != null)
                        {
                            var row = context.GetRepository<BoardRow>().Find(r => r.Id.Equals(reportFilterVM.SelectedRow.ID)).FirstOrDefault();

                            name = row != null ? row.Name : ResourceManager.Current.GetString("row_name_not_found");
                        }
                        title = ResourceManager.Current.GetString("burndown_for") + " \"" + name + "\"";
                        break;
                    case ReportMode.SelectedBoard:
                        title = ResourceManager.Current.GetString("current_scope_chart");
                        break;
                    case ReportMode.All:
                        title = ResourceManager.Current.GetString("full_scope_chart");
                        break;
                    default:
                        title = ResourceManager.Current.GetString("all_rows_chart");
                        break;
                }
            }

            // Runs even when the filter is null, so the category text below always follows a
            // space.
            title += " ";

            if (reportFilterVM == null)
                return title;

            switch (reportFilterVM.CategoryMode)
            {
                case CategoryMode.SelectedCategory:
                    var category = ResourceManager.Current.GetString("category_not_selected");
                    if (reportFilterVM.SelectedCategory != null)
                    {
                        var c = context.GetRepository<Category>().Find(cat => cat.Id.Equals(reportFilterVM.SelectedCategory.ID)).FirstOrDefault();
                        category = c != null ? c.Name : ResourceManager.Current.GetString("category_name_not_found");
                    }
                    title += ResourceManager.Current.GetString("and") + " \"" + category + "\"";
                    break;
                case CategoryMode.Uncategorized:
                    title += ResourceManager.Current.GetString("and_uncategorized");
                    break;
                default:
                    break;
            }

            return title;
        }

        /// <summary>
        /// Same flow as GetChartTitle with generic chart keys. The space is added before the null
        /// check, so a null filter also yields " ".
        /// </summary>
        public static string GetTimeSheetTitle(IObjectContext context, ReportFilterViewModel reportFilterVM)
        {
            var title = "";

            if (reportFilterVM != null)
            {
                switch (reportFilterVM.ReportMode)
                {
                    case ReportMode.SelectedRow:
                        var name = ResourceManager.Current.GetString("row_not_selected");
                        if (reportFilterVM.SelectedRow != null)
                        {
                            var row = context.GetRepository<BoardRow>().Find(r => r.Id.Equals(reportFilterVM.SelectedRow.ID)).FirstOrDefault();

                            name = row != null ? row.Name : ResourceManager.Current.GetString("row_name_not_found");
                        }
                        title = ResourceManager.Current.GetString("chart_for") + " \"" + name + "\"";
                        break;
                    case ReportMode.SelectedBoard:
                        title = ResourceManager.Current.GetString("chart_for_current_scope");
                        break;
                    case ReportMode.All:
                        title = ResourceManager.Current.GetString("chart_for_full_scope");
                        break;
                    default:
                        title = ResourceManager.Current.GetString("chart_for_all_rows");
                        break;
                }
            }

            title += " ";

            if (reportFilterVM == null)
                return title;

            switch (reportFilterVM.CategoryMode)
            {
                case CategoryMode.SelectedCategory:
                    var category = ResourceManager.Current.GetString("category_not_selected");
                    if (reportFilterVM.SelectedCategory != null)
                    {
                        var c = context.GetRepository<Category>().Find(cat => cat.Id.Equals(reportFilterVM.SelectedCategory.ID)).FirstOrDefault();
                        category = c != null ? c.Name : ResourceManager.Current.GetString("category_name_not_found");
                    }
                    title += ResourceManager.Current.GetString("and") + " \"" + category + "\"";
                    break;
                case CategoryMode.Uncategorized:
                    title += ResourceManager.Current.GetString("and_uncategorized");
                    break;
                default:
                    break;
            }

            return title;
        }


        /// <summary>
        /// Same flow as GetCFDTitle with dashboard keys and no added space. A null filter returns
        /// "".
        /// </summary>
        public static string GetDashboardTitle(IObjectContext context, ReportFilterViewModel reportFilterVM)
        {
            var title = "";

            if (reportFilterVM != null)
            {
                switch (reportFilterVM.ReportMode)
                {
                    case ReportMode.SelectedRow:
                        var name = ResourceManager.Current.GetString("row_not_selected");
                        if (reportFilterVM.SelectedRow != null)
                        {
                            var row = context.GetRepository<BoardRow>().Find(r => r.Id.Equals(reportFilterVM.SelectedRow.ID)).FirstOrDefault();

                            name = row != null ? row.Name : ResourceManager.Current.GetString("row_name_not_found");
                        }
                        title = ResourceManager.Current.GetString("dashboard_for") + " \"" + name + "\"";
                        break;
                    case ReportMode.SelectedBoard:
                        title = ResourceManager.Current.GetString("current_scope_dashboard");
                        break;
                    case ReportMode.All:
                        title = ResourceManager.Current.GetString("full_scope_dashboard");
                        break;
                    default:
                        title = ResourceManager.Current.GetString("all_rows_dashboard");
                        break;
                }
            }

            if (reportFilterVM == null)
                return title;

            switch (reportFilterVM.CategoryMode)
            {
                case CategoryMode.SelectedCategory:
                    var category = ResourceManager.Current.GetString("category_not_selected");
                    if (reportFilterVM.SelectedCategory != null)
                    {
                        var c = context.GetRepository<Category>().Find(cat => cat.Id.Equals(reportFilterVM.SelectedCategory.ID)).FirstOrDefault();
                        category = c != null ? c.Name : ResourceManager.Current.GetString("category_name_not_found");
                    }
                    title += ResourceManager.Current.GetString("and") + " \"" + category + "\"";
                    break;
                case CategoryMode.Uncategorized:
                    title += ResourceManager.Current.GetString("and_uncategorized");
                    break;
                default:
                    break;
            }

            return title;
        }


        /// <summary>
        /// Builds one DateTime per day of the month and counts them, so the result equals
        /// DateTime.DaysInMonth for the date's month, e.g. 29 for February 2024.
        /// </summary>
        public static int GetMonthDays(DateTime date)
        {
            return Enumerable.Range(1, DateTime.DaysInMonth(date.Year, date.Month))  // Days: 1, 2 ... 31 etc.
                             .Select(n => new DateTime(date.Year, date.Month, n))    // Map each number to a date
                             .Count();
        }

        /// <summary>
        /// Width in chart units of one day column. The x-axis widths and the path x coordinates all
        /// derive from it, so changing it moves labels and points together.
        /// </summary>
        private static int COLUMN_WIDHT = 30;

        /// <summary>
        /// Returns exactly 10 descending tick values. The top is the input raised to at least 10
        /// plus 10% headroom, and the step is one tenth of that top, so zero is never included.
        /// Example: 100 gives top 110 and ticks 110, 99, 88 … 11.
        /// </summary>
        public static List<double> GenerateBurnDownYAxisValues(double maxYAxisValue, bool roundToInt)
        {
            var yAxisValues = new List<double>();

            // give some space for the chart
            if (maxYAxisValue < 10)
                maxYAxisValue = 10;

            // Headroom is computed after the floor of 10, so the smallest possible top value is
            // 11.
            maxYAxisValue += maxYAxisValue / 10;

            for (var i = 0; i < 10; i++)
            {
                // The step is recomputed from the enlarged top each time, so tick i equals top ×
                // (10 − i) / 10, up to floating-point error.
                double value = maxYAxisValue - (i * (maxYAxisValue / 10));

                // A cast truncates toward zero and does not round. A fractional tick such as 30.8
                // becomes 30.
                if (roundToInt)
                    value = (int)value;

                yAxisValues.Add(value);
            }

            return yAxisValues;
        }

        /// <summary>
        /// Fills the view model's day, month and year label rows for the given days in order.
        /// daysToRepresent must be non-empty, because First() throws on an empty list. A month or
        /// year label is emitted when the first day after it appears, or when the loop reaches the
        /// last day.
        /// </summary>
        public static void BuildBurndownXAxisValues(ChartVMBase viewModel, List<Day> daysToRepresent)
        {
            // Flipped before each day is added, so the first column is marked even and columns
            // then alternate.
            var isEvenColumn = false;

            // lastMonth and lastYear hold the first date of the month run and the year run still
            // being built. Only their Month and Year parts are compared.
            var lastMonth = daysToRepresent.First().Date;
            var lastYear = daysToRepresent.First().Date;

            foreach (var day in daysToRepresent)
            {
                isEvenColumn = !isEvenColumn;

                // Each day column is 28 wide, which is the 30-unit column minus 2.
                viewModel.XAxisDays.Add(new XAxisElement { IsColumnEven = isEvenColumn, Value = day.Date.Day.ToString(), Width = COLUMN_WIDHT - 2 });

                // Example with days Jan 30, Jan 31, Feb 1. Nothing is emitted until Feb 1, when a
                // January label of width 30 × 2 − 2 = 58 is added. Feb 1 is also last, so an
                // abbreviated February label of width 28 follows.
                if (lastMonth.Month != day.Date.Month || day == daysToRepresent.Last())
                {
                    // Counts every listed day in the month being closed, filtered by the year
                    // still held in lastYear. This month block runs before the year block, so at a
                    // December-to-January change lastYear still holds December's year.
                    var monthDays = daysToRepresent.Where(d => d.Date.Year == lastYear.Year && d.Date.Month == lastMonth.Month)
                                                      .Count();
                    var monthDesc = ResourceManager.Current.GetString(string.Format("m_{0}", lastMonth.Month));
                    // A month shown by a single day gets the "_abv" resource key, because a
                    // 28-unit label only fits a short name.
                    if (monthDays == 1)
                        monthDesc = ResourceManager.Current.GetString(string.Format("m_{0}_abv", lastMonth.Month));

                    // Width spans all of the month's columns less 2, matching the day columns'
                    // 2-unit trim.
                    int width = (COLUMN_WIDHT * monthDays) - 2;

                    viewModel.XAxisMonths.Add(new XAxisElement { Value = monthDesc, Width = width });

                    // The change test is captured before lastMonth moves to the current day.
                    // Afterwards the two months compare equal.
                    var isNewMonth = lastMonth.Month != day.Date.Month;
                    lastMonth = day.Date;

                    // The last day opens a month of its own, which then shows one day.
                    if (isNewMonth && day == daysToRepresent.Last())
                        viewModel.XAxisMonths.Add(new XAxisElement { Value = ResourceManager.Current.GetString(string.Format("m_{0}_abv", day.Date.Month)), Width = COLUMN_WIDHT - 2 });
                }

                // When the last day shares the running year, this emits that year once with its
                // full width. A one-day list therefore gets one year label of width 28.
                if (lastYear.Year != day.Date.Year || day == daysToRepresent.Last())
                {
                    // The count is taken over the whole list for the closing year, so days of that
                    // year are counted wherever they sit in the list.
                    var yearsDays = daysToRepresent.Where(d => d.Date.Year == lastYear.Year)
                                                   .Count();

                    int width = (COLUMN_WIDHT * yearsDays) - 2;

                    viewModel.XAxisYears.Add(new XAxisElement { Value = lastYear.Year.ToString(), Width = width });

                    var isNewYear = lastYear.Year != day.Date.Year;
                    lastYear = day.Date;

                    // The last day opens a year of its own, which then shows one day.
                    if (isNewYear && day == daysToRepresent.Last())
                        viewModel.XAxisYears.Add(new XAxisElement { Value = day.Date.Year.ToString(), Width = COLUMN_WIDHT - 2 });
                }
            }
        }

        /// <summary>
        /// Walks back one day at a time until Monday and keeps the time of day. A Monday input is
        /// returned unchanged, and a Wednesday gives the Monday two days earlier.
        /// </summary>
        public static DateTime GetWeekStartDate(DateTime date)
        {
            var dtmCurrent = date;

            while (dtmCurrent.DayOfWeek != DayOfWeek.Monday)
                dtmCurrent = dtmCurrent.AddDays(-1);

            return dtmCurrent;
        }

        /// <summary>
        /// Walks forward to the next Sunday, or returns the input if it already is Sunday. The time
        /// of day is kept, so a Wednesday gives the Sunday four days later.
        /// </summary>
        public static DateTime GetWeekEndDate(DateTime date)
        {
            var dtmCurrent = date;

            while (dtmCurrent.DayOfWeek != DayOfWeek.Sunday)
                dtmCurrent = dtmCurrent.AddDays(1);

            return dtmCurrent;
        }

        /// <summary>
        /// The numbering follows System.DayOfWeek, with Sunday as 0 and Saturday as 6, so callers
        /// can pass (int)date.DayOfWeek. Any other number gives an empty string.
        /// </summary>
        public static string GetWeekDayName(int nr)
        {
            switch (nr)
            {
                case 1: return ResourceManager.Current.GetString("monday");
                case 2: return ResourceManager.Current.GetString("tuesday");
                case 3: return ResourceManager.Current.GetString("wednesday");
                case 4: return ResourceManager.Current.GetString("thursday");
                case 5: return ResourceManager.Current.GetString("friday");
                case 6: return ResourceManager.Current.GetString("saturday");
                case 0: return ResourceManager.Current.GetString("sunday");
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Same numbering as GetWeekDayName, returning the abbreviated resource strings. Values
        /// outside 0–6 give an empty string.
        /// </summary>
        public static string GetAbbreviatedWeekDayName(int nr)
        {

            switch (nr)
            {
                case 1: return ResourceManager.Current.GetString("monday_abb");
                case 2: return ResourceManager.Current.GetString("tuesday_abb");
                case 3: return ResourceManager.Current.GetString("wednesday_abb");
                case 4: return ResourceManager.Current.GetString("thursday_abb");
                case 5: return ResourceManager.Current.GetString("friday_abb");
                case 6: return ResourceManager.Current.GetString("saturday_abb");
                case 0: return ResourceManager.Current.GetString("sunday_abb");
                default: return string.Empty;
            }
        }



        /// <summary>
        /// Weeks start on Monday, and week 1 is the first week with at least four days in the new
        /// year. The calendar comes from the current culture, so the result can differ between
        /// cultures.
        /// </summary>
        public static int GetWeekNumber(DateTime date)
        {
            CultureInfo cul = CultureInfo.CurrentCulture;

            int weekNum = cul.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

            return weekNum;
        }


        /// <summary>
        /// Both dates use the current culture's short date format. Any time part is dropped.
        /// </summary>
        public static string GetWeekDateStrip(DateTime weekStart, DateTime weekEnd)
        {
            return weekStart.Date.ToShortDateString() + " - " + weekEnd.Date.ToShortDateString();
        }

        /// <summary>
        /// Emits one title per calendar day from weekStart through weekEnd inclusive. weekStart
        /// must fall on or before weekEnd. Days outside the filter's inclusive start and end dates
        /// are flagged as disabled, and the day matching the local current date is flagged as
        /// current.
        /// </summary>
        public static List<WeekDayTitle> GetWeekDayTitles(ReportFilterViewModel reportFilterVM, DateTime weekStart, DateTime weekEnd)
        {
            var weekDayVMs = new List<WeekDayTitle>();

            // After the first step, date.Date strips any time part, so the exit test compares
            // whole days. Monday to Sunday yields seven entries.
            for (DateTime date = weekStart; date.Date != weekEnd.Date.AddDays(1); date = date.Date.AddDays(1))
            {
                weekDayVMs.Add(new WeekDayTitle
                {
                    DayNumber = date.Date.Day,
                    WeekDayName = StatisticsUtilityMethods.GetWeekDayName((int)date.Date.DayOfWeek),
                    IsCurrentDay = date.Date == DateTime.Now.Date,
                    IsDisabled = !(date.Date >= reportFilterVM.FilterStartDate.Date && date.Date <= reportFilterVM.FilterEndDate.Date)
                });
            }

            return weekDayVMs;
        }
        
        /// <summary>
        /// Convenience overload that collects no label positions.
        /// </summary>
        public static string BuildPathString(double chartHeight, double maxValue, List<Day> daysWithData)
        {
            return BuildPathString(chartHeight, maxValue, daysWithData, null);
        }

        /// <summary>
        /// Builds path markup that begins with "M" followed by one "x,y" pair per day, in list
        /// order. An empty list returns just "M". maxValue must be positive, because zero makes the
        /// vertical scale infinite.
        /// </summary>
        public static string BuildPathString(double chartHeight, double maxValue, List<Day> daysWithData, List<PathValue> values)
        {
            var pathString = "M";
            // The scale is rounded to 5 decimals. With height 300 and max 110 it is 2.72727, so a
            // value of 55 lands at y = 150.00015 and not exactly 150.
            var deltaHeightPerPoint = Math.Round(chartHeight / maxValue, 5);

            foreach (var data in daysWithData)
            {
                // Integer division makes the half-column 15, so each point sits at the centre of
                // its day column. NumberInChart 2 gives x = 75.
                var xCoordinate = (data.NumberInChart * COLUMN_WIDHT) + (COLUMN_WIDHT / 2);
                var yCoordinate = chartHeight - (deltaHeightPerPoint * data.Value);

                // Numbers are formatted with the current culture, and commas are swapped for dots.
                // Under a comma-decimal culture the output still uses dot decimals, keeping the
                // comma only between x and y.
                pathString += string.Format(" {0},{1}", xCoordinate.ToString().Replace(',', '.'), yCoordinate.ToString().Replace(',', '.'));

                // The label anchor is placed 15 units left of and 20 units above the point, and
                // carries the raw day value.
                if (values != null)
                    values.Add(new PathValue { Left = xCoordinate - 15, Top = yCoordinate - 20, Value = data.Value });
            }

            return pathString;
        }

        /// <summary>
        /// Builds a closed outline for a filled area rather than an open line. It starts at (0,
        /// chartHeight) and ends by dropping to the baseline under the last point and returning to
        /// (0, chartHeight). The string starts with the move command "M".
        /// </summary>
        public static string BuildCFDPathString(double chartHeight, double maxValue, List<Day> daysWithData, List<PathValue> values, Func<Day, double> getter)
        {
            // Starts empty, so an empty day list returns "" with no move command.
            var pathString = "";
            var deltaHeightPerPoint = Math.Round(chartHeight / maxValue, 5);

            int i = 0;
            foreach (var data in daysWithData)
            {
                var xCoordinate = (data.NumberInChart * COLUMN_WIDHT) + (COLUMN_WIDHT / 2);
                // The getter picks which series of the Day is plotted. It is called again below
                // when values are collected.
                var yCoordinate = chartHeight - (deltaHeightPerPoint * getter.Invoke(data));

                // Moves to the baseline start point once, before the first data point.
                if (i == 0)
                {
                    pathString += string.Format("M {0},{1}",
                        0,
                        chartHeight.ToString().Replace(',', '.'));
                }

                pathString += string.Format(" {0},{1}",
                    xCoordinate.ToString().Replace(',', '.'),
                    yCoordinate.ToString().Replace(',', '.'));

                if (values != null)
                    values.Add(new PathValue { Left = xCoordinate - 15, Top = yCoordinate - 20, Value = getter.Invoke(data) });

                ++i;

                // Example with two days at NumberInChart 0 and 1 and height 200: "M 0,200 15,y0
                // 45,y1 45,200 0,200". After the last point the outline drops to the baseline and
                // returns to the left edge.
                if (i == daysWithData.Count)
                {
                    pathString += string.Format(" {0},{1}",
                        xCoordinate.ToString().Replace(',', '.'),
                        chartHeight.ToString().Replace(',', '.'));

                    pathString += string.Format(" {0},{1}",
                        0,
                        chartHeight.ToString().Replace(',', '.'));
                }
            }

            return pathString;
        }


        /// <summary>
        /// Walks the task tree depth-first, adding each parent before its descendants to ids and,
        /// when tasks is given, to tasks as well. The same ids list is returned, so the recursive
        /// call's return value can be ignored. A task reached through two parents is added twice.
        /// </summary>
        public static IEnumerable<Guid> CollectTaskIds(IEnumerable<Model.Task> parents, List<Guid> ids, List<Model.Task> tasks)
        {
            foreach (var task in parents)
            {
                if (tasks != null)
                    tasks.Add(task);

                ids.Add(task.Id);

                // Recurses into children with the same output lists, so the whole subtree ends up
                // in one flat list.
                CollectTaskIds(task.ChildTasks, ids, tasks);
            }

            return ids;
        }


        /// <summary>
        /// Works on the real days only, sorted by date. It divides the first value minus the last
        /// value by the span in weeks: calendar days ÷ 7 when weekends count, or weekdays ÷ 5
        /// otherwise. Example: 50 down to 20 over 14 calendar days gives 30 / 2 = 15.0. With no
        /// real days, one day, or a zero span, it returns 0.
        /// </summary>
        public static double GetAverageDayVelocity(List<Day> cumulativeDays, bool includeWeekends)
        {
            // Fake days are dropped before any counting or ordering.
            var reportDays = cumulativeDays.Where(d => !d.IsFakeDay);
            double dayVelocity = 0;

            if (reportDays.Count() > 0)
            {
                var orderedEnumerable = reportDays.OrderBy(d => d.Date);

                var firstDay = orderedEnumerable.First().Date;
                var lastDay = orderedEnumerable.Last().Date;

                var firstPoints = orderedEnumerable.First().Value;
                var lastPoints = orderedEnumerable.Last().Value;
                // First minus last, so points falling over time give a positive velocity and a
                // rise gives a negative one.
                var deltaPoints = firstPoints - lastPoints;

                double deltaDays = 0;
                // The whole-day difference ignores time of day. Ten days become 10 / 7 ≈ 1.43
                // weeks.
                if (includeWeekends)
                {
                    deltaDays = (lastDay.Date - firstDay.Date).Days;
                    deltaDays /= 7;
                }
                else
                {
                    // Counts weekdays from the first date up to but not including the last date.
                    // Monday to the following Monday counts 5 days, which is 1 week.
                    while (firstDay.Date < lastDay.Date)
                    {
                        if (firstDay.Date.DayOfWeek != DayOfWeek.Sunday && firstDay.Date.DayOfWeek != DayOfWeek.Saturday)
                        {
                            ++deltaDays;
                        }
                        firstDay = firstDay.AddDays(1);
                    }

                    deltaDays /= 5;
                }
                // The guard skips division when the span is zero, as with a weekend-only span, and
                // the result stays 0.
                if (deltaDays > 0)
                    dayVelocity = deltaPoints / deltaDays;
            }

            // Rounded to one decimal with .NET's default midpoint rounding to even.
            return Math.Round(dayVelocity, 1);
        }
    }
}
