/*
 * Builds the rows of a monthly time report grouped by task category, with one column per user.
 * BuildMonthRows picks the categories that have logged activity this month and asks BuildRowReport
 * for one row per category. Whenever the parent category changes, it inserts a totals row from
 * BuildParentCategoryTotalsRow, and it ends with an uncategorized row. Both row builders turn
 * logged seconds into hours per user and sum task estimations. GetStateForTaskReference decides
 * which task references pass the category filter.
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
	public class MonthlyByCategoryController : MonthlyReportControllerBase<MonthlyByCategoryView>
	{
		const string EMPTY_CATEGORY = "___";
		public MonthlyByCategoryController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController):
			base(unity, eventAggregator, regionService, statisticsController)
		{
		}

		protected override void BuildMonthRows (MonthReport monthRep, IEnumerable<Guid> taskInRowIds, IEnumerable<Task> tasks, List<Header> Headers, IEnumerable<LoggedActivity>  monthStatistics)
		{
			var monthIds = monthStatistics.Select(l => l.TaskId);

			// Only categories of tasks with activity in monthStatistics are kept. Ordering by
			// parent name, with "" for top-level categories, puts parentless categories first and
			// keeps siblings together, so the loop below sees each parent as one run.
			var categories = tasks.Where(t => (t.Category != null) && monthIds.Contains(t.Id))
				.Select(t => t.Category).Distinct().OrderBy(c => c.ParentCategory != null ? c.ParentCategory.Name : "").ThenBy(c => c.Name);

			var members = _context.MemoryContext.GetRepository<User>()
				.Find (u => monthStatistics.Select (t =>t.UserId).Distinct ().Contains (u.Id))
				.OrderBy (u => u.Firstname + u.Lastname);

			Category previousParenCategory = null;
			Header header;
			MonthRowReport rowmon;
			foreach (var category in categories)
			{				
				var header1 = new Header { Title = category.Name, Id = category.Id, IsUncategorized = false };
				var parentCategory = category.ParentCategory != null ? category.ParentCategory.Name : null;

				// Parents are compared by name, not id. When one parent's run ends, its totals row
				// goes in before the next category's row: for A/x, A/y, B/z, the A totals row
				// lands between A/y and B/z. Totals rows skip the TotalHours check that category
				// rows get.
				if (previousParenCategory != null && previousParenCategory.Name != parentCategory)
				{
					var rowmon2 = BuildParentCategoryTotalsRow(previousParenCategory.Id, previousParenCategory.Name, taskInRowIds, tasks, Headers, monthStatistics);
					monthRep.Rows.Add(rowmon2);
				}

				previousParenCategory = category.ParentCategory;

				var row = BuildRowReport(category.Id, parentCategory, taskInRowIds, tasks, header1, Headers, monthStatistics);
				if (row.TotalHours > 0)
					monthRep.Rows.Add(row);
			}

			// Closes the last parent run, whose end the loop never sees.
			if (previousParenCategory != null)
			{
				var rowmon2 = BuildParentCategoryTotalsRow(previousParenCategory.Id, previousParenCategory.Name, taskInRowIds, tasks, Headers, monthStatistics);
				monthRep.Rows.Add(rowmon2);
			}

			header = new Header { 
				Title = Common.Localization.ResourceManager.Current.GetString("uncategorized"),
				IsUncategorized = true };

			// Guid.Empty makes BuildRowReport select tasks with no CategoryId, and the localized
			// label doubles as the row's parent name.
			rowmon = BuildRowReport(Guid.Empty, Common.Localization.ResourceManager.Current.GetString("uncategorized"), taskInRowIds, tasks, header, Headers, monthStatistics);

			if (rowmon.TotalHours > 0)
			{
				monthRep.Rows.Add(rowmon);
			}
			
		}

		protected override MonthRowReport BuildRowReport (Guid id, string parentName, IEnumerable<Guid> taskInRowIds, IEnumerable<Task> tasks, Header header, List<Header> userHeaders, IEnumerable<LoggedActivity>  monthStatistics)
		{
			IEnumerable<Guid> taskIdsInCategory;
			// Guid.Empty selects tasks whose CategoryId is null, and any other id selects tasks in
			// exactly that category, so tasks in its subcategories are not counted.
			if (Guid.Empty == id)
				taskIdsInCategory = tasks.Where (t => t.CategoryId == null).Select (t => t.Id);
			else
				taskIdsInCategory = tasks.Where (t => (t.CategoryId != null) && t.CategoryId.Equals(id)).Select (t => t.Id);

			var monthRowResults = new MonthRowReport ();

			var usersId = userHeaders.Select (h => h.Id);
			var someMonth = monthStatistics.Where (s => usersId.Contains (s.UserId) && taskIdsInCategory.Contains (s.TaskId));

			// With no matching activity, a fresh MonthRowReport comes back with Header, cells and
			// totals left unset.
			if (someMonth.Count() == 0)
				return monthRowResults;

			
			monthRowResults.HoursValue = new List<RowCell>();
			monthRowResults.Header = header;
			monthRowResults.ParentName = parentName;

			double totalHourOfMonth = 0;
			// There is one cell per user header, in header order, so cells line up with the user
			// columns. Duration is divided by 3600, so 5400 logged seconds show as 1.5 hours.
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

			// Estimations are summed as stored, with no conversion, over every task in the
			// category whether or not it was logged this month.
			var totalEstimation = tasks.Where (t => taskIdsInCategory.Contains (t.Id) && t.Estimation.HasValue).Sum (t => t.Estimation.Value);
			monthRowResults.TotalHours = totalHourOfMonth;
			monthRowResults.TotalValue = GetHoursString(totalHourOfMonth);
			monthRowResults.TotalEstimationValue = GetHoursString(totalEstimation);
			monthRowResults.TotalEstimationHours = totalEstimation;

			return monthRowResults;
		}

		protected MonthRowReport BuildParentCategoryTotalsRow (Guid id, string parentName, IEnumerable<Guid> taskInRowIds, IEnumerable<Task> tasks, List<Header> userHeaders, IEnumerable<LoggedActivity>  monthStatistics)
		{
			IEnumerable<Guid> taskIdsInCategory;
			// Unlike BuildRowReport, this matches every task whose category has a direct parent
			// with this name, so all sibling categories under that parent are summed together.
			if (Guid.Empty == id)
				taskIdsInCategory = tasks.Where (t => t.CategoryId == null).Select (t => t.Id);
			else
				taskIdsInCategory = tasks.Where (t => (t.Category != null) && (t.Category.ParentCategory != null) && (t.Category.ParentCategory.Name == parentName)).Select (t => t.Id);

			var monthRowResults = new MonthRowReport ();


			var usersId = userHeaders.Select (h => h.Id);
			var someMonth = monthStatistics.Where (s => usersId.Contains (s.UserId) && taskIdsInCategory.Contains (s.TaskId));

			if (someMonth.Count() == 0)
				return monthRowResults;


			monthRowResults.HoursValue = new List<RowCell>();
			monthRowResults.Header = new Header { IsUncategorized = false, Title = Common.Localization.ResourceManager.Current.GetString("total") };
			monthRowResults.ParentName = parentName;

			double totalHourOfMonth = 0;
			foreach (var member in userHeaders)
			{
				double temp = 0D;
				var  data= someMonth.Where(m => m.UserId.Equals(member.Id));
				temp =data.Sum(m => m.Duration) /3600D;
				var strValue = GetHoursString(temp);

				totalHourOfMonth += temp;
				monthRowResults.Hours.Add(temp);
				// RowCell gets true as its third argument here, where category rows pass false.
				monthRowResults.HoursValue.Add(new RowCell(monthRowResults.IsEvenRow, strValue, true));

			}

			var totalEstimation = tasks.Where (t => taskIdsInCategory.Contains (t.Id) && t.Estimation.HasValue).Sum (t => t.Estimation.Value);
			monthRowResults.TotalHours = totalHourOfMonth;
			monthRowResults.TotalValue = GetHoursString(totalHourOfMonth);
			monthRowResults.TotalEstimationValue = GetHoursString(totalEstimation);
			monthRowResults.TotalEstimationHours = totalEstimation;
			monthRowResults.IsTotal = true;

			return monthRowResults;
		}

		/// <summary>
		/// Uncategorized mode keeps only tasks with no category, and with the filter off everything
		/// passes. Otherwise a task without a CategoryId is looked up as Guid.Empty, so it passes
		/// only if Guid.Empty is among categoryIds.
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
