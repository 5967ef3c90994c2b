/*
 * Builds the rows of a monthly time report with one row per task and one column per user.
 * BuildMonthRows walks the ordered tasks and has BuildRowReport turn each task's logged seconds
 * into per-user hours plus an estimation total. It keeps only rows with hours, then re-sorts them
 * by parent task and title. GetStateForTaskReference applies the same category filter as the
 * by-category report.
 */
using System;
using Velrevio.Reports.TimeReport.Models;
using Velrevio.Common;
using Velrevio.Reports.TimeReport.Views;
using Velrevio.Model;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Reports.TimeReport
{
	public class MonthlyByTaskController : MonthlyReportControllerBase<MonthlyByTaskView>
	{
		public MonthlyByTaskController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController):
			base(unity, eventAggregator, regionService, statisticsController)
		{
		}

		protected override void BuildMonthRows (MonthReport monthRep, IEnumerable<Guid> taskInRowIds, IEnumerable<Task> orderedTasks, List<Header> userHeaders, IEnumerable<LoggedActivity>  monthStatistics)
		{
			// orderedTasks may hold null entries, which the placeholder handling below covers.
			for (int i = 0; i < orderedTasks.Count(); i++)
			{
				var task = orderedTasks.ElementAt(i);
				// A null task is given a placeholder name and an empty id.
				string taskName = task != null ? task.Name : Common.Localization.ResourceManager.Current.GetString("removed_task");
				var parentTask = task != null && task.ParentTask != null ? task.ParentTask.Name : null;
				var row = BuildRowReport (task != null ? task.Id : Guid.Empty, parentTask, taskInRowIds, orderedTasks, new Header(taskName), userHeaders, monthStatistics);
				if (row.TotalHours > 0)
				{
					monthRep.Rows.Add(row);
				}
			}

			// This sort replaces the input order: rows are ordered by parent task name, with
			// parentless (null) rows first under the default string comparer, then by title.
			monthRep.Rows = monthRep.Rows.OrderBy(r => r.ParentName).ThenBy(r => r.Header.Title).ToList();
		}

		protected override MonthRowReport BuildRowReport (Guid taskId, string parentName, IEnumerable<Guid> taskInRowIds, IEnumerable<Task> orderedTasks, Header header, List<Header> userHeaders, IEnumerable<LoggedActivity>  monthStatistics)
		{
			var monthRowResults = new MonthRowReport ();

			var usersId = userHeaders.Select (h => h.Id);
			// Activity is matched by exact task id, so a null task's Guid.Empty matches only
			// activities whose TaskId is empty.
			var someMonth = monthStatistics.Where (s => usersId.Contains (s.UserId) && s.TaskId.Equals (taskId));

			if (someMonth.Count() == 0)
				return monthRowResults;


			monthRowResults.HoursValue = new List<RowCell>();
			monthRowResults.Header = header;
			monthRowResults.ParentName = parentName;

			double totalHourOfMonth = 0;
			// For each user, seconds are divided by 3600, so 1800 s gives 0.5 h, and cells follow
			// userHeaders order.
			foreach (var member in userHeaders)
			{
				double temp = 0D;
				var  data= someMonth.Where(m => m.UserId.Equals(member.Id));
				temp =data.Sum(m => m.Duration) /3600D;
				var strValue = GetHoursString(temp);

				totalHourOfMonth += temp;
				monthRowResults.Hours.Add(temp);
				monthRowResults.HoursValue.Add(new RowCell(monthRowResults.IsEvenRow, strValue, false));

			}

			// Null tasks are skipped, so a removed task's row sums no estimations and shows zero.
			var totalEstimation = orderedTasks.Where (t => t != null && t.Id.Equals(taskId) && t.Estimation.HasValue).Sum (t => t.Estimation.Value);

			monthRowResults.TotalHours = totalHourOfMonth;
			monthRowResults.TotalValue = GetHoursString(totalHourOfMonth);
			monthRowResults.TotalEstimationValue = GetHoursString(totalEstimation);
			monthRowResults.TotalEstimationHours = totalEstimation;

			return monthRowResults;
		}
		/// <summary>
		/// Same rule as the category report: in uncategorized mode only tasks with no category
		/// pass, with the filter off all pass, and otherwise the category id must be in
		/// categoryIds, with a missing id checked as Guid.Empty.
		/// </summary>
		protected override bool GetStateForTaskReference (TaskReference t)
		{
			if (_IsUncategorized)
			{
				return t.Task.Category == null;
			}
			else
				if (IsTurnOffCategoriesFilter)
					return true;
				else
					return categoryIds.Contains (!t.Task.CategoryId.HasValue ? Guid.Empty : t.Task.CategoryId.Value);
		}
	}
}
