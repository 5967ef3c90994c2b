/*
 * Builds the time report grouped by user and week. BuildViewModel resets the layout flag and calls
 * BuildDataForUserView. That method steps one week at a time from the week of the filter start
 * through the week of the filter end, calling GetWeekUsersdata for each week and passing the
 * previous week's result along with the filter text. GetWeekUsersdata gathers the week's logged
 * activities for tasks in the selected rows, resolves and filters users, then builds one row of
 * per-day tracked times, task details and estimations for each user. Week totals are added into
 * the view model's TotalTrackedTime, and each activity used is appended to _loggedActivities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Reports.TimeReport.Models;
using System.IO;
using Velrevio.Reports.TimeReport.Views;
using Task = Velrevio.Model.Task;

namespace Velrevio.Reports.TimeReport
{
    public class TimeReportByUserController : ReportControllerBase<UserReportView, ReportViewModel>
    {
       
        public TimeReportByUserController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) 
            : base(unity, eventAggregator, regionService, statisticsController)
        {
            CHART_REGION = RegionNames.TIME_REPORTS;
        }

        protected override ReportViewModel BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            if (ViewModel == null)
                ViewModel = new ReportViewModel();

            // The layout flag is re-read from user settings on every rebuild.
            ViewModel.IsHorizontal = UserSettings.IsReportsLayoutHorizontal;
            BuildDataForUserView(reportFilterVM);

            return ViewModel;
        }
        /// <summary>
        /// The uncategorized mode takes precedence over the categories-off flag. Otherwise a task
        /// with no CategoryId is matched as Guid.Empty, so listing Guid.Empty in categoryIds
        /// includes uncategorized tasks.
        /// </summary>
        public bool GetStateForTaskReference(TaskReference t)
        {
            if (_IsUncategorized)
            {
                return t.Task.Category == null;
            }
            else if (IsTurnOffCategoriesFilter)
            {
                return true;
            }
            else
            {
                return categoryIds.Contains(t.Task.CategoryId == null ? Guid.Empty : t.Task.CategoryId.Value);
            }
           
        }

        /// <summary>
        /// previuosWeek must be non-null when isFirstWeek is false, because its Users are read.
        /// BuildDataForUserView passes the prior week's result in that case.
        /// </summary>
        public UserReportWeek GetWeekUsersdata(DateTime weekStart, DateTime weekEnd, bool isFirstWeek, UserReportWeek previuosWeek, string userFilterText)
        {
            var week = new UserReportWeek();
            week.Users = new List<UserReport>();
            week.WeekDayTitles = StatisticsUtilityMethods.GetWeekDayTitles(_reportFilterViewModel, weekStart, weekEnd);

            IEnumerable<LoggedActivity> weekStatistics = null;
            IEnumerable<TaskReference> taskInRows = new List<TaskReference>();

            // The if governs only the assignment of an empty list. The row query below runs on
            // every call.
            if (categoryIds == null)
               
                categoryIds = new List<Guid>();
                
                taskInRows = _context.MemoryContext.GetRepository<TaskReference>()
                    .Find(t => t.SectionRow != null && rowIds.Contains(t.SectionRow.RowId) && GetStateForTaskReference(t)).ToList();
            
            var tasksInRowIds = new List<Guid>();
            // Only the task ids are needed here, so no task list is passed.
            StatisticsUtilityMethods.CollectTaskIds(taskInRows.Select(t => t.Task), tasksInRowIds, null);

            // Keeps activities dated within the week, in the current workspace, not named with the
            // localized "break" text, and on tasks in the selected rows.
            weekStatistics = _context.MemoryContext.GetRepository<LoggedActivity>()
                .Find(a => a.StartTime.Date >= weekStart.Date && a.StartTime.Date <= weekEnd.Date 
                    && a.WorkspaceId == _context.Workspace.Id && a.TaskName != ResourceManager.Current.GetString("break") && tasksInRowIds.Contains(a.TaskId))
                .ToList();


            var weekUsersIds = weekStatistics.Select(a => a.UserId).Distinct();

            var weekUsers = new List<User>();
            // Each distinct user id is looked up. Ids with no matching User are dropped.
            weekUsersIds.Do(i =>
            {
                var usr = _context.MemoryContext.GetRepository<User>().Find(u => u.Id == i).FirstOrDefault();
                if (usr != null)
                {
                    weekUsers.Add(usr);
                }
            });

            // Case-insensitive substring match on Name, Firstname or Lastname. For example, "an"
            // keeps a user named "Anna".
            if (!string.IsNullOrEmpty(userFilterText))
            {
                var tempUserList = new List<User>();
                weekUsers.Do(u =>
                {
                    if (u.Name.ToLower().Contains(userFilterText.ToLower()) ||
                        u.Firstname.ToLower().Contains(userFilterText.ToLower()) ||
                        u.Lastname.ToLower().Contains(userFilterText.ToLower()))
                    {
                        tempUserList.Add(u);
                    }
                });

                weekUsers = tempUserList;
            }

            // Users from the previous week keep their slots. A slot whose user is absent this week
            // goes to the first user who was not in the previous week, and any leftovers are
            // appended. Example: previous A, B, C and this week A, C, D, E gives A, D, C, E.
            if (!isFirstWeek)
            {
                var previuosWeekUsers = previuosWeek.Users.Select(u => u.User);
                var tempUserList = new List<User>();
                previuosWeekUsers.Do(u =>
                {
                    if (weekUsers.Contains(u))
                    {
                        tempUserList.Add(u);
                        weekUsers.Remove(u);
                    }
                    else
                    {
                        var newUser = weekUsers.Where(n => !previuosWeekUsers.Contains(n)).FirstOrDefault();
                        if (newUser != null)
                        {
                            tempUserList.Add(newUser);
                            weekUsers.Remove(newUser);
                        }
                    }
                });
                weekUsers.Do(u => tempUserList.Add(u));
                weekUsers = tempUserList;
            }
            
            // The flag flips before each user, so the first row is odd (false) and the second is
            // even (true).
            bool isEvenRow = true;
            // Rows are added in order of first name followed by last name.
            weekUsers.OrderBy(w => w.Firstname + w.Lastname).Do(u =>
            {
                var weekDays = new System.Collections.ObjectModel.ObservableCollection<ReportDay>();
                DateTime currentDate = weekStart;
                int weekDaysTotal = 0;
                isEvenRow = !isEvenRow;
                var estimation = 0d;
               
                    // Visits each day from weekStart through weekEnd inclusive. The loop stops
                    // when the date reaches the day after weekEnd.
                    while (currentDate.Date != weekEnd.Date.AddDays(1))
                    {
                    var trackLogs = weekStatistics.Where(s => s.UserId.Equals(u.Id) && s.StartTime.Date == currentDate.Date).ToList();
                    _loggedActivities.AddRange(trackLogs);
                     // Durations are summed as whole seconds and later turned into TimeSpans.
                     var trackSecs = trackLogs.Select(s => s.Duration).Sum();
                    List<DayDetails> details = new List<DayDetails>();
                    var taskIdsTrack = trackLogs.Select(tl => tl.TaskId).Distinct();
                    // One detail entry per task tracked that day. A task no longer in the
                    // repository is titled with the "removed_task" text.
                    taskIdsTrack.Do(tId =>
                    {
                            var task = _context.MemoryContext.GetRepository<Task>().Find(t => t.Id.Equals(tId)).FirstOrDefault();
                            var taskName = task != null ? task.Name : ResourceManager.Current.GetString("removed_task");
                            details.Add(new DayDetails()
                        {
                            TrackedTime = new TimeSpan(0, 0, trackLogs.Where(tl => tl.TaskId.Equals(tId)).Select(tl => tl.Duration).Sum()),
                            Title = taskName
                        });

                            // Each day adds the estimation of every task tracked that day to the
                            // user's running estimation.
                            if (task != null && task.Estimation != null)
                                estimation += task.Estimation.Value;

                        });

                        // Days outside the filter range are still shown but marked disabled, and
                        // their seconds are left out of weekDaysTotal.
                        if (currentDate.Date >= _reportFilterViewModel.FilterStartDate.Date && currentDate.Date <= _reportFilterViewModel.FilterEndDate.Date)
                        {
                            weekDaysTotal += trackSecs;
                            weekDays.Add(new ReportDay()
                            {
                                TrackedTime = new TimeSpan(0, 0, trackSecs),
                                IsCurrentDay = currentDate.Date == DateTime.Now.Date,
                                IsDisabled = false,
                                Details = details
                            });
                        }
                        else
                        {
                            weekDays.Add(new ReportDay()
                            {
                                TrackedTime = new TimeSpan(0, 0, trackSecs),
                                IsCurrentDay = currentDate.Date == DateTime.Now.Date,
                                IsDisabled = true,
                                Details = details
                            });
                        }
                        currentDate = currentDate.Date.AddDays(1);
                    }
                    
                    // The user photo is loaded and frozen as in BuildUserHeader. A missing or
                    // empty photo gives a null image and sets the default-photo flag.
                    var photo = new BitmapImage();
                    if (u.UserPhoto != null && u.UserPhoto.Length > 0)
                    {
                        photo.BeginInit();
                        if (u.UserPhoto != null)
                            photo.StreamSource = new MemoryStream(u.UserPhoto);
                        photo.EndInit();
                        photo.Freeze();
                    }

                    week.Users.Add(new UserReport()
                    {
                        User = u,
                        IsDefaultUserPhoto = u.UserPhoto == null || u.UserPhoto.Length == 0,
                        UserPhoto = u.UserPhoto != null && u.UserPhoto.Length > 0 ? photo : null,
                        Day = weekDays,
                        IsEvenRow = isEvenRow,
                        DaysTotal = new TimeSpan(0, 0, weekDaysTotal),
                        Estimation = estimation,
                        UserInitials = UserNameUtil.GetUserInitials(u.Firstname, u.Lastname)
                    });
                });

                //Calculates week total
                var weekTotal = new TimeSpan();
                // The week total adds the users' DaysTotal values, so only days inside the filter
                // range count.
                week.Users.Select(t => t.DaysTotal).Do(t =>
                {
                    weekTotal = weekTotal + t;
                });
                week.WeekTotal = weekTotal;
                week.WeekNumber = StatisticsUtilityMethods.GetWeekNumber(weekStart);
                week.WeekDateStrip = StatisticsUtilityMethods.GetWeekDateStrip(weekStart, weekEnd);
                // The estimation total adds the users' per-day estimation sums.
                week.EstimationTotal = week.Users.Sum(u => u.Estimation);
                return week;
            }

        
        public void BuildDataForUserView(ReportFilterViewModel reportFilterVM)
        {
            // weekStart is aligned to the start of the week containing the filter start, so the
            // first week can include days before the range.
            DateTime weekStart = StatisticsUtilityMethods.GetWeekStartDate(_reportFilterViewModel.FilterStartDate);
            ViewModel.UserReportWeeks = new List<UserReportWeek>();
            ViewModel.TotalTrackedTime = new TimeSpan();
            bool isFirstWeek = true;
            UserReportWeek previousWeek = new UserReportWeek();
            List<UserReportWeek> userReportWeeks = new List<UserReportWeek>();
            // Each pass covers one whole week and advances by seven days. The loop continues while
            // the week start is before the end of the week containing the filter end date.
            while (weekStart < StatisticsUtilityMethods.GetWeekEndDate(_reportFilterViewModel.FilterEndDate.Date))
            {
                if (isFirstWeek)
                {
                  // The first week has no predecessor, so null is passed and no reordering
                  // happens.
                  previousWeek = GetWeekUsersdata(StatisticsUtilityMethods.GetWeekStartDate(weekStart), StatisticsUtilityMethods.GetWeekEndDate(weekStart), true, null, _reportFilterViewModel.FilterText);
                    isFirstWeek = false;
                }
                else
                previousWeek = GetWeekUsersdata(StatisticsUtilityMethods.GetWeekStartDate(weekStart), StatisticsUtilityMethods.GetWeekEndDate(weekStart), false, previousWeek, _reportFilterViewModel.FilterText);
                // The overall total adds each week's in-range total.
                ViewModel.TotalTrackedTime = ViewModel.TotalTrackedTime + previousWeek.WeekTotal;
                userReportWeeks.Add(previousWeek);
                weekStart = weekStart.Date.AddDays(7);
            }
            ViewModel.UserReportWeeks = new List<UserReportWeek>(userReportWeeks);
            // The range bounds are shown as short date strings in the current culture.
            ViewModel.StartDate = _reportFilterViewModel.FilterStartDate.ToShortDateString();
            ViewModel.EndDate = _reportFilterViewModel.FilterEndDate.ToShortDateString();

        }
       
    }
}
