/*
 * Builds the monthly time report used by concrete month-report controllers. BuildViewModel creates
 * or reuses a MonthlyReportVM and calls BuildData. BuildData gathers the task references in the
 * selected rows, resolves their task ids, then walks month by month over the filter range, calling
 * BuildMonth for each month. BuildMonth loads that month's logged activities, makes one header per
 * user who logged time, and lets the subclass fill the rows through BuildMonthRows before it
 * shades the rows and adds column and month totals. Subclasses also choose, through
 * GetStateForTaskReference, which task references count. Every activity found is appended to the
 * shared _loggedActivities list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.IO;
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Reports.TimeReport.Models;
using Task = Velrevio.Model.Task;
using Velrevio.Reports.TimeReport.Views;

namespace Velrevio.Reports.TimeReport
{
    public abstract class MonthlyReportControllerBase<T> : ReportControllerBase<T, MonthlyReportVM> where T : UserControl, new()
    {
        public MonthlyReportControllerBase(IUnityContainer unity,IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) 
            : base(unity, eventAggregator, regionService, statisticsController)
        {
            // The report is placed in the time-reports region.
            CHART_REGION = RegionNames.TIME_REPORTS;
        }

        protected override MonthlyReportVM BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            // The view model is reused across rebuilds, so BuildData resets Months and Total on
            // every call.
            if (ViewModel == null)
                ViewModel = new MonthlyReportVM();

            BuildData(reportFilterVM);
            return ViewModel;
        }

        protected void BuildData(ReportFilterViewModel reportFilterVM)
        {
            ViewModel.Months = new List<MonthReport>();
            ViewModel.Total = 0;
            // The chart title, layout flag and date bounds are taken from the
            // _reportFilterViewModel field, not from the reportFilterVM argument.
            ViewModel.ChartTitle = StatisticsUtilityMethods.GetTimeSheetTitle(_context.MemoryContext, _reportFilterViewModel);
            ViewModel.IsHorizontal = UserSettings.IsReportsLayoutHorizontal;

            // The walk starts on the 1st of the filter's end month and moves back to the 1st of
            // the start month when start and end fall in different months.
            var startDate = _reportFilterViewModel.FilterEndDate;
            var currentDate = new DateTime(startDate.Year, startDate.Month, 1);
            var endDate = DateTime.Today;

            if (_reportFilterViewModel.FilterEndDate.Month != _reportFilterViewModel.FilterStartDate.Month
                || _reportFilterViewModel.FilterEndDate.Year != _reportFilterViewModel.FilterStartDate.Year)
                currentDate = new DateTime(_reportFilterViewModel.FilterStartDate.Year, _reportFilterViewModel.FilterStartDate.Month, 1);

            // endDate stays at today unless the filter ends in an earlier month than the current
            // one; then it is that month's last day. Example: filter ends Mar 20 and today is Jun
            // 5, so endDate is Mar 31. A filter ending later in the current month, or in any
            // future month, keeps today, so no month after today is built.
            if (_reportFilterViewModel.FilterEndDate.Date < DateTime.Today.Date && (DateTime.Today.Year != _reportFilterViewModel.FilterEndDate.Year
                                                                                    || DateTime.Today.Month != _reportFilterViewModel.FilterEndDate.Month))
                endDate =
                    new DateTime(_reportFilterViewModel.FilterEndDate.Year, _reportFilterViewModel.FilterEndDate.Month, DateTime.DaysInMonth(_reportFilterViewModel.FilterEndDate.Year, _reportFilterViewModel.FilterEndDate.Month));

            IEnumerable<TaskReference> taskInRows = new List<TaskReference>();
            // A null categoryIds becomes an empty list so GetStateForTaskReference has a list to
            // test. The row query below runs in every case, because the if governs only this
            // assignment.
            if(categoryIds == null)
                categoryIds = new List<Guid>();
           
                taskInRows =
                    _context.MemoryContext.GetRepository<TaskReference>()
                        .Find(t => t.SectionRow != null && rowIds.Contains(t.SectionRow.RowId) && GetStateForTaskReference(t)).ToList();

            var tasksInRowIds = new List<Guid>();
            var tasks = new List<Task>();
            // Both lists are handed in to be filled from the row tasks. Duplicates are removed
            // afterwards.
            StatisticsUtilityMethods.CollectTaskIds(taskInRows.Select(t => t.Task), tasksInRowIds, tasks);

            tasks = tasks.Distinct().ToList();
            tasksInRowIds = tasksInRowIds.Distinct().ToList();

            // Tasks are sorted by name once, and every month receives the same ordered list.
            tasks = new List<Task>(tasks.OrderBy(t => t.Name));

            // The loop adds one MonthReport per month. Example: currentDate Jan 1 and endDate Mar
            // 31 gives January, February and March; Apr 1 is past the bound and ends the loop.
            while (currentDate.Date <= endDate.Date || (currentDate.Year == endDate.Year && currentDate.AddMonths(1).Month == endDate.Month))
            {
                ViewModel.Months.Add(BuildMonth(currentDate, tasksInRowIds, tasks));
                currentDate = currentDate.AddMonths(1);
            }
        }

        protected MonthReport BuildMonth(DateTime currentDate, IEnumerable<Guid> tasksInRowIds, List<Task> tasks)
        {
            var monthRep = new MonthReport();
            monthRep.Rows = new List<MonthRowReport>();
            monthRep.Totals = new List<Header>();

            // The title comes from a resource key built from the month number, e.g. "m_3" for
            // March, and is upper-cased.
            monthRep.Title = ResourceManager.Current.GetString(string.Format("m_{0}", currentDate.Month)).ToUpper();
            var monthEnd = new DateTime(currentDate.Year, currentDate.Month, DateTime.DaysInMonth(currentDate.Year, currentDate.Month));
            // The query keeps activities that fall on any day of this month, belong to the current
            // workspace, are not named with the localized "break" text, and belong to a task in
            // the selected rows.
            var monthStatistics = _context.MemoryContext.GetRepository<LoggedActivity>().Find(a => a.StartTime.Date >= currentDate.Date && a.StartTime.Date <= monthEnd.Date
                && a.WorkspaceId == _context.Workspace.Id && a.TaskName != ResourceManager.Current.GetString("break") && tasksInRowIds.Contains(a.TaskId)).ToList();

            _loggedActivities.AddRange(monthStatistics);

            monthRep.Headers = BuildMonthHeaders(monthStatistics, tasks);

            // Runs after the headers exist because the subclass builds its rows against them. Rows
            // flagged IsTotal are left out of the shading and sums below.
            BuildMonthRows(monthRep, tasksInRowIds, tasks, monthRep.Headers, monthStatistics);

            // Shading alternates only over non-total rows. For rows A, Total, B, row A gets false
            // and row B gets true.
            var shadow = false;
            for (int i = 0; i < monthRep.Rows.Count; i++)
            {
                if (monthRep.Rows[i].IsTotal)
                    continue;
                monthRep.Rows[i].SetIsEven(shadow);
                shadow = !shadow;
            }

            // Each column total sums Hours[i] of the non-total rows, so every such row needs at
            // least as many Hours entries as there are headers.
            for (int i = 0; i < monthRep.Headers.Count; i++)
            {
                var dayHours = 0d;
                foreach (var r in monthRep.Rows)
                {
                    if (!r.IsTotal)
                        dayHours += r.Hours[i];
                }

                monthRep.Totals.Add(new Header(GetHoursString(dayHours)));
            }


            // The month total and the estimation total also skip total rows.
            monthRep.MonthTotal = GetHoursString(monthRep.Rows.Where(r => !r.IsTotal).Sum(r => r.TotalHours));
            monthRep.MonthEstimationTotal = GetHoursString(monthRep.Rows.Where(r => !r.IsTotal).Sum(r => r.TotalEstimationHours));
            return monthRep;
        }

        /// <summary>
        /// Implemented by subclasses.
        /// </summary>
        protected abstract MonthRowReport BuildRowReport(Guid id, string parentName, IEnumerable<Guid> taskInRowIds, IEnumerable<Task> tasks, Header header, List<Header> userHeaders,
            IEnumerable<LoggedActivity> monthStatistics);

        /// <summary>
        /// Must fill monthRep.Rows. It is called once per month, after the headers are built.
        /// </summary>
        protected abstract void BuildMonthRows(MonthReport monthRep, IEnumerable<Guid> taskInRowIds, IEnumerable<Task> tasks, List<Header> userHeaders, IEnumerable<LoggedActivity> monthStatistics);

        /// <summary>
        /// Predicate applied to each TaskReference in the row query of BuildData.
        /// </summary>
        protected abstract bool GetStateForTaskReference(TaskReference t);
        

       
        /// <summary>
        /// The photo is frozen so it can be shared across threads; an empty or missing photo is
        /// never initialized, yields a null image and flags the default picture.
        /// </summary>
        protected Header BuildUserHeader(User user)
        {
            var photo = new BitmapImage();
            if (user.UserPhoto != null && user.UserPhoto.Length > 0)
            {
                photo.BeginInit();
                if (user.UserPhoto != null)
                    photo.StreamSource = new MemoryStream(user.UserPhoto);
                photo.EndInit();
                photo.Freeze();
            }
            // Title joins first and last name with a single space.
            var usrHeader = new Header
            {
                Title = user.Firstname + " " + user.Lastname,
                Firstname = user.Firstname,
                Lastname = user.Lastname,
                UserPhoto = user.UserPhoto != null && user.UserPhoto.Length > 0 ? photo : null,
                IsDefaultUserPhoto = user.UserPhoto == null || user.UserPhoto.Length == 0,
                Id = user.Id
            };

            return usrHeader;
        }

        protected List<Header> BuildMonthHeaders(List<LoggedActivity> monthStatistics, List<Task> tasks)
        {
            // Only users who appear in this month's activities get a header, ordered by first name
            // followed by last name.
            var usersIds = _context.Workspace.Members.Select(m => m.Id).ToList();
            var headers = new List<Header>();
            var userIds = monthStatistics.Select(m => m.UserId).Distinct();
            var workspaceMembers =
                _context.MemoryContext.GetRepository<WorkspaceMember>().Find(m => userIds.Contains(m.UserId)).OrderBy(m => m.User.Firstname + m.User.Lastname);
            foreach (var wm in workspaceMembers)
            {
                headers.Add(BuildUserHeader(wm.User));
            }
            return headers;
        }

        /// <summary>
        /// Formats a positive number of hours. 3.0 gives "3" plus the "hour" text. 2.5 gives "2",
        /// the "hour_abr" text, "30" and the "minute_abr" text. Zero or negative input gives an
        /// empty string.
        /// </summary>
        protected string GetHoursString(double hours)
        {
            if (hours > 0)
            {
                var time = TimeSpan.FromHours(hours);
                if (time.TotalHours % 1 == 0)
                    return string.Format("{0} {1}", (int)time.TotalHours, ResourceManager.Current.GetString("hour"));

                if (time.TotalHours > 0 || time.TotalMinutes > 1)
                    return string.Format("{0} {1} {2} {3}", (int)time.TotalHours, ResourceManager.Current.GetString("hour_abr"),
                        time.Minutes, ResourceManager.Current.GetString("minute_abr"));
            }
            return string.Empty;
        }
    }
}
