/*
 * Builds the view model for a duration histogram. Subclasses supply per-task durations in minutes
 * through GetValues. BuildViewModel rescales those durations to hours or days, groups equal
 * durations into columns, and derives a ten-step count axis and bar heights. The base GetValues
 * returns an empty list, so the chart stays empty unless a subclass overrides it. One view model
 * is reused across builds and its lists are reset on each call.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Utils;
using Velrevio.Nui;
using Velrevio.Reports.LeadCycleReports.ViewModels;
using Velrevio.Reports.LeadCycleReports.Views;
using Velrevio.Reports.Queries;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Reports.LeadCycleReports
{
    public class HistogramControllerBase : ReportControllerBase<HistogramView, HistogramViewModel>
    {
        /// <summary>
        /// Copied into ViewModel.IsLeadMode on every build; LeadTimeHistogramController sets it in
        /// its constructor.
        /// </summary>
        protected bool _isLeadTime;
        /// <summary>
        /// Height that the axis top value maps to; each bar's height scales its TaskCount against
        /// that top value.
        /// </summary>
        protected readonly double CHART_HEIGHT = 400;

        public HistogramControllerBase(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) :
         base(unity, eventAggregator, regionService, statisticsController)
        {
            CHART_REGION = RegionNames.LEADTIMEHISTOGRAM_REGION;
        }

        #region overrides


        protected override HistogramViewModel BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            _reportFilterViewModel = reportFilterVM;

            if (ViewModel == null)
                ViewModel = new HistogramViewModel();

            ViewModel.IsLeadMode = _isLeadTime;
            // New lists on every call, so a reused view model never keeps columns or axis labels
            // from an earlier filter.
            ViewModel.Columns = new List<HistogramColumnViewModel>();
            ViewModel.TaskCountStaticValues = new List<double>();
            ViewModel.TimeValue = new List<int>();
            ViewModel.FilterStartDate = reportFilterVM.FilterStartDate;
            ViewModel.FilterEndDate = reportFilterVM.FilterEndDate;

            List<Guid> lanesInInputIds = BoardStructureHelper.GetLanesInInputIds(_currentBoard).ToList();
            List<Guid> lanesInWipIds = BoardStructureHelper.GetLanesInWipIds(_currentBoard).ToList();
            List<Guid> lanesInClosedIds = BoardStructureHelper.GetLanesInClosedIds(_currentBoard).ToList();

            List<TaskDetailsViewModel> tasks = GetValues(reportFilterVM, lanesInInputIds, lanesInWipIds, lanesInClosedIds).OrderBy(l => l.Duration).ToList();

            // With no tasks the view model keeps its empty lists, and no time-unit title is set
            // here.
            if (tasks.Count == 0)
                return ViewModel;


            // The unit is chosen from the average, not the maximum: an average of 90 minutes gives
            // hours, 2000 gives days, and 60 or less keeps minutes. Conversion truncates, so 150
            // minutes becomes 2 hours and tasks under an hour become 0.
            bool isMinutesMoreThanHour = tasks.Average(l => l.Duration) > 60;
            bool isMinutesMoreThanDay = tasks.Average(l => l.Duration) > 60 * 24;

            if (isMinutesMoreThanHour && !isMinutesMoreThanDay)
            {
                tasks.Do(l => l.Duration = (int)(l.Duration / 60));
                // Keeps the list ordered for the grouping loop, which relies on the first item
                // being the shortest.
                tasks = tasks.OrderBy(l => l.Duration).ToList();
                ViewModel.TimeAmountTitle = ResourceManager.Current.GetString("hours");

            }
            else if (isMinutesMoreThanDay)
            {
                tasks.Do(l => l.Duration = (int)(l.Duration / (60 * 24)));
                tasks = tasks.OrderBy(l => l.Duration).ToList();
                ViewModel.TimeAmountTitle = ResourceManager.Current.GetString("days");
            }

            // Each pass takes the shortest remaining duration, makes one column for all tasks with
            // that duration and removes them. Columns therefore come out in ascending order with
            // no duplicate durations, and durations that never occur get no column.
            while (tasks.Count() > 0)
            {

                int duration = (int)tasks.First().Duration;
                List<TaskDetailsViewModel> taskForTime = tasks.Where(l => (int)l.Duration == duration).ToList();

                List<TaskDetailsViewModel> tasksToAdd = taskForTime.OrderByDescending(l => l.MovedToFinal).Take(10).ToList();
                // A column lists at most the ten most recently finished tasks by MovedToFinal, and
                // TasksToMuch records that more were cut off.
                if (taskForTime.Count() > 0)
                    ViewModel.Columns.Add(new HistogramColumnViewModel()
                    {
                        TaskCount = taskForTime.Count(),
                        TasksDetails = taskForTime.OrderByDescending(l => l.MovedToFinal).Take(10).ToList(),
                        TasksToMuch = taskForTime.Count > 10,
                        Duration = duration
                    });

                taskForTime.Do(l => tasks.Remove(l));
            }

            if (ViewModel.Columns.Count == 0)
                return ViewModel;

            // Finds the axis step by bumping taskCount until ten steps reach it, so the top value
            // always exceeds the tallest column. For a maximum of 5 it stops at step 1 and top 10.
            // For 20 it runs up to 27, giving step 3 and top 30. Counts below 9 always use step 1.
            int taskCount = ViewModel.Columns.Max(c => c.TaskCount); int topValue = 0; int column;
            do
            {
                taskCount++; column = taskCount / 9;
                if (taskCount < 9)
                {
                    column = 1;
                }
                topValue = column * 10;
            } while (topValue < taskCount);

            // Labels are added from the top down, for example 30, 27, …, 3 for step 3.
            for (int i = 10; i >= 1; i--)
            {
                ViewModel.TaskCountStaticValues.Add(column * i);
            }
            // Bars scale linearly and truncate: with top 30, a column of 20 tasks gets 400 / 30 *
            // 20 = 266.
            ViewModel.Columns.Do(c => c.BarHeight = (int)(CHART_HEIGHT / (topValue) * c.TaskCount));
            // TimeValue mirrors Columns one to one and supplies the x-axis labels in the same
            // ascending order.
            ViewModel.Columns.Do(c => ViewModel.TimeValue.Add(c.Duration));

            return ViewModel;
        }

        /// <summary>
        /// Receives the board's input, WIP and closed lane ids and returns tasks whose Duration is
        /// in minutes.
        /// </summary>
        protected virtual List<TaskDetailsViewModel> GetValues(ReportFilterViewModel filterVM, IEnumerable<Guid> lanesInInputIds, IEnumerable<Guid> lanesInWipIds, IEnumerable<Guid> lanesInClosedIds)
        {
            return new List<TaskDetailsViewModel>();
        }
        #endregion
    }
}
