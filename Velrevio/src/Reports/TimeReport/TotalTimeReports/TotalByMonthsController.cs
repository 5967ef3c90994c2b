/*
 * Fills a total-time grid with one column per calendar month. BuildHeaders stores first-of-month
 * dates in _months and adds a year-month header for each. BuildCell uses the column index to find
 * its month in _months, so BuildHeaders has to run before any cell is built.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Reports.GridViewModels;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Reports.TimeReport.TotalTimeReports
{
    public class TotalByMonthsController : TotalTimeControllerBase
    {
        private List<DateTime> _months;

        public TotalByMonthsController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) :
            base(unity, eventAggregator, regionService, statisticsController)
        {
            _reportTitle = ResourceManager.Current.GetString("total_time_by_months");
        }

        protected override void BuildCell(Task task, GridRowVM<TimeSpan> row, int index, IEnumerable<LoggedActivity> activities)
        {
            var month = _months[index];
            // Sums, in seconds, the durations of this task's activities whose EndTime falls in the
            // month. An activity that ends just after midnight on the first of a month counts for
            // the new month.
            row.Cells.Add(new GridCellVM<TimeSpan>
                (TimeSpan.FromSeconds(activities.Where(l => l.TaskId.Equals(task.Id) && l.EndTime.Year == month.Year && l.EndTime.Month == month.Month).Sum(l => l.Duration))));
        }

        protected override void BuildHeaders(DateTime startDate, DateTime endDate)
        {
            _months = new List<DateTime>();

            // Both bounds are moved to day 1, so the end month is included even when endDate is
            // earlier in its month than startDate. A range from the 20th of one month to the 5th
            // of the month two later yields three columns.
            for (var date = new DateTime(startDate.Year, startDate.Month, 1);
                 date <= new DateTime(endDate.Year, endDate.Month, 1);
                 date = date.AddMonths(1))
            {
                _months.Add(date);
                // The month is not zero-padded, so March shows as the year followed by "-3".
                ViewModel.Headers.Add(new GridCellVM<string>(date.Year + "-" + date.Month));
            }
        }
    }
}
