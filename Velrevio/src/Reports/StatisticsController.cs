/*
 * Drives the reports area. It keeps one selected board, one report filter and one statistics view
 * model, and switches which report controller renders into the reports region. Workspace and board
 * events from the event aggregator, and the public Show methods, set the board, the row ids and
 * the filter. Each report button on the view model raises an event, and a Show method handles it
 * by setting selection and filter-visibility flags and then assigning LatestSelectedChart.
 * Assigning a different chart starts a background worker that closes the shown chart and renders
 * the new one under a lock, while filter, layout and board changes re-render the latest chart in
 * place. Initialize must run before the workspace events arrive, and a workspace must be open
 * before a board is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.Events;
using Velrevio.Model;
using Velrevio.Model.Data;
using Velrevio.Reports.Burndowns;
using Velrevio.Reports.CFD;
using Velrevio.Reports.Dashboard;
using Velrevio.Reports.LeadCycleGrid;
using Velrevio.Reports.LeadCycleReports;
using Velrevio.Reports.Workflow;
using Velrevio.Utils;
using Velrevio.WorkspaceArea;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Reports.TimeReport;
using Microsoft.Practices.Prism.Commands;
using Velrevio.Reports.TimeReport.TotalTimeReports;
using Velrevio.Reports.TaskTotals;
using SUT.PrintEngine.Utils;
using SUT.PrintEngine.ViewModels;
using System.ComponentModel;

namespace Velrevio.Reports
{
	// This class needs to be a singleton for now so that the reports don't cause memory leaks.
	public class StatisticsController
	{
		#region Fields

		readonly IEventAggregator eventAggregator;
		/// <summary>
		/// Report controllers are resolved from this container. The constructor registers them with
		/// ContainerControlledLifetimeManager, so repeated Resolve calls for one type return the
		/// same instance.
		/// </summary>
		readonly IUnityContainer unity;
		readonly IRegionService regionService;
		/// <summary>
		/// view and viewModel are created on the first call that shows reports and are reused for
		/// every later board; isInitialized records that the view was already activated in the
		/// reports region.
		/// </summary>
		StatisticsViewModel viewModel;
		StatisticsView view;
		bool isInitialized = false;
		/// <summary>
		/// Set by each WorkspaceOpenedEvent. Every board, row and category lookup reads through its
		/// memory context, so a workspace must be open before any Show method runs.
		/// </summary>
		IVelrevioWorkspaceContext workspaceContext;

		public ReportsScrollViewer ReportsScrollViewer;

		/// <summary>
		/// _latestSelectedChart is the chart requested last and is updated at once on the calling
		/// thread. _shownChart is the chart actually rendered and changes only inside a worker that
		/// holds chartLock. The two differ while a worker is pending, or after a worker skipped
		/// itself.
		/// </summary>
		private IReportController _latestSelectedChart;
		private IReportController _shownChart;
		private readonly object chartLock = new object();
		/// <summary>
		/// Assigning the controller that is already latest does nothing. A chart whose inputs
		/// changed must therefore be re-rendered by calling ChangeChart directly, as ShowTaskTotals
		/// and ShowLeadCycleGrid do.
		/// </summary>
		public IReportController LatestSelectedChart
		{
			get { return _latestSelectedChart; }
			set
			{
				// If we haven't already got this chart showing, unload the most recent one
				if (_latestSelectedChart != value)
					ChangeChart(_latestSelectedChart, value);
			}
		}

		/// <summary>
		/// Closing goes through _shownChart, the chart really on screen, rather than the previously
		/// requested chart. A requested chart whose worker skipped itself is therefore never
		/// closed.
		/// </summary>
		private void ChangeChart(IReportController recentChart, IReportController newChart)
		{
			// The close and show steps run on a thread-pool thread supplied by the
			// BackgroundWorker, not on the caller's thread.
			BackgroundWorker bw = new BackgroundWorker();
			// The field is assigned before the worker starts, so a second selection made
			// meanwhile compares against the new value.
			_latestSelectedChart = newChart;
			bw.DoWork += (o, e) =>
			{
				// The lock makes workers run one at a time, so the close-then-show of one worker
				// never interleaves with another's. Example: selecting A and then B quickly starts
				// two workers. If A's worker runs second, it sees that _latestSelectedChart is B
				// and returns, which leaves B shown.
				lock (chartLock)
				{
					// A worker whose chart has since been replaced by a newer selection does nothing.
					if (_latestSelectedChart != newChart)
						return;

					if (_shownChart != null)
						_shownChart.CloseChart();

					// The filter, row ids and category ids are read when the worker runs, not when
					// it was queued, so changes made in between are used.
					newChart.ShowChart(workspaceContext, currentSelectedBoardId, filterViewModel, rowIds, categoryIds);
					_shownChart = newChart;
				}
			};
			bw.RunWorkerCompleted += (o, e) =>
			{
				// Exceptions from CloseChart or ShowChart arrive here, and only the innermost
				// message is shown. If ShowChart threw, _shownChart still points at the previously
				// shown chart, because the assignment after the call was never reached.
				if (e.Error != null)
					MessageBox.Show(e.Error.GetBaseException().Message);
			};
			bw.RunWorkerAsync();
		}

		#region Filter fields

		/// <summary>
		/// Filter state for the current board. filterViewModel is replaced when the board changes;
		/// rowIds holds the rows the reports cover, and categoryIds the categories. All three are
		/// passed to every ShowChart call.
		/// </summary>
		ReportFilterViewModel filterViewModel;
		Guid currentSelectedBoardId;
		Board selectedBoard;
		/// <summary>
		/// Declared as IEnumerable so that a report mode change can store a deferred repository
		/// query instead of a list.
		/// </summary>
		IEnumerable<Guid> rowIds = new List<Guid>();
		List<Guid> categoryIds = new List<Guid>();

		#endregion

		/// <summary>
		/// Holds the last print preview so that HidePrint can run its cancel command.
		/// </summary>
		SUT.PrintEngine.ViewModels.PrintControlViewModel printControl;

		#endregion

		/// <summary>
		/// Registers eighteen report controllers as one shared instance each per container. The
		/// reference comparisons in ShowTaskTotals and ShowLeadCycleGrid depend on Resolve
		/// returning that same instance.
		/// </summary>
		public StatisticsController(IEventAggregator eventAggregator, IUnityContainer unity, IRegionService regionService)
		{
			this.eventAggregator = eventAggregator;
			this.unity = unity;
			this.regionService = regionService;

			this.unity.RegisterType<TimeReportByTaskController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<TimeReportByUserController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<BurndownByTaskController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<BurndownByStoryPointsController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<BurndownByEstimationController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<LeadTimeHistogramController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<CycleTimeHistogramController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<LeadTimeControlChartController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<CycleTimeControlChartController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<CFDByTaskController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<CFDByStoryPointsController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<CFDByEstimationController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<DashboardController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<WorkflowController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<LeadCycleGridController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<TaskTotalsController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<TotalByUsersController>(new ContainerControlledLifetimeManager());
			this.unity.RegisterType<TotalByMonthsController>(new ContainerControlledLifetimeManager());
		}

		/// <summary>
		/// Subscribes the handlers for four aggregator events. None of them runs until its event is
		/// published, and all of them use workspaceContext, which the first handler sets.
		/// </summary>
		public void Initialize()
		{
			eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe(w =>
			{
				// A new workspace clears the board and both chart fields. Resetting the board id
				// makes the next ShowStatisticsView rebuild the filter for this workspace, even
				// when the same id comes again. Closing the previous chart is left to
				// WorkspaceClosedEvent.
				workspaceContext = w;
				selectedBoard = null;
				currentSelectedBoardId = Guid.Empty;
				_latestSelectedChart = null;
				_shownChart = null;
			});

			eventAggregator.GetEvent<CheckBoardReportsEvent>().Subscribe(g =>
			{
				// This reuses the board already selected (the checked one when the reports were not
				// shown yet) and passes its visible rows.
				var boardId = currentSelectedBoardId == Guid.Empty ? g : currentSelectedBoardId;
				// ShowStatisticsView runs first, so filterViewModel exists, freshly built for a
				// new board, before the mode checks below read it.
				ShowStatisticsView(boardId, workspaceContext.MemoryContext.GetRepository<BoardRow>()
							.Find(r => r.BoardId.Equals(boardId) && !r.IsHidden)
							.Select(r => r.Id).ToList(), ReportMode.SelectedBoard);

				// Single row mode needs exactly one checked row, otherwise fall back to board mode
				if (filterViewModel.WorkspaceAreaVM.Items.Count(i => i.IsChecked) != 1 && filterViewModel.ReportMode == ReportMode.SelectedRow)
					filterViewModel.ReportMode = ReportMode.SelectedBoard;

				filterViewModel.IsSingleRowEnabled = false;
			});

			//boards menu banner item selected

			eventAggregator.GetEvent<SelectCurrentBoardEvent>().Subscribe(g =>
			{
				// Reacts only while the statistics tab is selected, so choosing a board elsewhere
				// neither builds nor renders reports.
				if (unity.Resolve<VelrevioController>().ViewModel.IsStatisticsTabSelected)
					ShowStatisticsView(g, workspaceContext.MemoryContext.GetRepository<BoardRow>()
									.Find(r => r.BoardId.Equals(g) && !r.IsHidden)
									.Select(r => r.Id).ToList(), ReportMode.SelectedBoard);
			});

			eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(o =>
			{
				// The chart shown is closed with the workspace, so it is not left in its region
				// under the next workspace's charts.
				if (_latestSelectedChart != null)
					_latestSelectedChart.CloseChart();

				// Detaches the collection handlers added in BuildFilterViewModel, so the closed
				// board and its workspace no longer reference this controller.
				if (selectedBoard != null && selectedBoard.OrderedRows != null)
				{
					selectedBoard.OrderedRows.CollectionChanged -=
						OrderedRows_CollectionChanged;
					if (selectedBoard.Workspace != null)
						selectedBoard.Workspace.Categories.CollectionChanged -=
						Categories_CollectionChanged;
				}
			});
		}

		#region Private Methods

		/// <summary>
		/// Stores the row ids, rebuilds the filter only on a board change, creates and activates
		/// the view once, and then re-renders the latest chart. Example: two calls for the same
		/// board with different row lists keep the same filter, and the chart is re-rendered with
		/// the second list.
		/// </summary>
		public void ShowStatisticsView(Guid boardId, List<Guid> rowIds, ReportMode mode)
		{
			this.rowIds = rowIds;
			// If the board matches the last one selected, don't rebuild the view model
			// as the controls will still have all their data
			if (currentSelectedBoardId != boardId)
			{
				// Get the selected board
				selectedBoard = workspaceContext.MemoryContext.GetRepository<Board>().Exact(boardId);
				// Rebuild the filter view
				BuildFilterViewModel();
			}

			currentSelectedBoardId = boardId;

			// Only the first call creates the view and its view model, binds them together and
			// activates the view in the reports region.
			if (!isInitialized)
			{
				if (view == null)
					view = new StatisticsView();

				if (viewModel == null)
				{
					BuildViewModel();
				}
				view.DataContext = viewModel;

				isInitialized = true;

				regionService.ActivateView(view, RegionNames.REPORTS_REGION);
			}


			// Resolved on every call, so the filter always uses the workspace area controller's
			// current view model.
			filterViewModel.WorkspaceAreaVM = unity.Resolve<WorkspaceAreaController>().WorkspaceAreaVM;
			// Set the current viewmodel
			viewModel.FilterViewModel = filterViewModel;

			// Renders synchronously on this thread, unlike a chart switch, and falls back to the
			// dashboard when no chart has been chosen.
			ShowMostRecentChart();
		}

		/// <summary>
		/// Opens the burndown by task for a single row. InitializeFilters must run first, so that
		/// the filter and view model exist before ShowBurndownByTasks sets their flags.
		/// </summary>
		public void ShowBurndownByTaskForRow(Guid boardId, Guid rowId)
		{		
			InitializeFilters(boardId, rowId);

			ShowBurndownByTasks();
		}

		/// <summary>
		/// Same sequence as ShowBurndownByTaskForRow, ending in the time report by user.
		/// </summary>
		public void ShowReportByUserForRow(Guid boardId, Guid rowId)
		{
			InitializeFilters(boardId, rowId);

			ShowTimeReportByUser();
		}

		/// <summary>
		/// Prepares filter state for one row without rendering anything. The row list becomes just
		/// rowId and the category list is emptied. The filter is rebuilt when the board changed or
		/// when no filter exists yet, and is then put into selected-row mode with all categories.
		/// </summary>
		private void InitializeFilters(Guid boardId, Guid rowId)
		{
			rowIds = new List<Guid>() { rowId };
			categoryIds = new List<Guid>();

			if(currentSelectedBoardId != boardId || filterViewModel == null)
			{
				// Get the selected board
				selectedBoard = workspaceContext.MemoryContext.GetRepository<Board>().Exact(boardId);

				// Rebuild the filter view
				BuildFilterViewModel();
			}

			// SingleOrDefault leaves SelectedRow null when rowId is not among the board's rows,
			// and throws if two filter rows share the id.
			filterViewModel.SelectedRowSetter = filterViewModel.Rows.Where(r => r.ID.Equals(rowId)).SingleOrDefault();
			filterViewModel.ReportModeSetter = ReportMode.SelectedRow;
			filterViewModel.CategoryModeSetter = CategoryMode.All;

			currentSelectedBoardId = boardId;

			if (!isInitialized)
			{
				if (view == null)
					view = new StatisticsView();

				if (viewModel == null)
				{
					BuildViewModel();
				}
				view.DataContext = viewModel;

				isInitialized = true;

				regionService.ActivateView(view, RegionNames.REPORTS_REGION);
			}
			// Would have to resolve later on because of the requirement of a current timer instance stored
			if (filterViewModel.WorkspaceAreaVM == null)
				filterViewModel.WorkspaceAreaVM = unity.Resolve<WorkspaceAreaController>().WorkspaceAreaVM;
			// Set the current viewmodel
			viewModel.FilterViewModel = filterViewModel;
		}

		/// <summary>
		/// Creates the view model and routes each of its report events to the matching Show method.
		/// The task totals and lead/cycle grid handlers read the view model's option flags at the
		/// moment the event fires. The returned object is the same one stored in viewModel.
		/// </summary>
		StatisticsViewModel BuildViewModel()
		{
			viewModel = new StatisticsViewModel();
			viewModel.ShowCFDByTaskEvent += (o, e) => ShowCFDByTask();
			viewModel.ShowCFDByEstimationEvent += (o, e) => ShowCFDByEstimation();
			viewModel.ShowCFDByStoryPointsEvent += (o, e) => ShowCFDByStoryPoints();
			viewModel.ShowCFDEvent += (o, e) => ShowCFD();
			viewModel.ShowBurndownByEstimationEvent += (o, e) => ShowBurnDownByEstimation();
			viewModel.ShowBurndownByStorypointsEvent += (o, e) => ShowBurndownByStorypoints();
			viewModel.ShowBurndownByTasksEvent += (o, e) => ShowBurndownByTasks();
			viewModel.ShowBurndownEvent += (o, e) => ShowBurndowns();
			viewModel.ShowCycletimeEvent += (o, e) => ShowCycletime();
			viewModel.ShowLeadtimeEvent += (o, e) => ShowLeadtime();
			viewModel.ShowTimeReportByTaskEvent += (o, e) => ShowTimeReportByTask();
			viewModel.ShowTimeReportByUserEvent += (o, e) => ShowTimeReportByUser();
			viewModel.ShowMonthlyByTaskEvent += (o, e) => ShowMonthlyTimeReportByTask();
			viewModel.ShowMonthlyByCategoryEvent += (o, e) => ShowMonthlyTimeReportByCategory();
			viewModel.ShowTimeByMonthEvent += (o, e) => ShowTotalsByMonths();
			viewModel.ShowTimeByUsersEvent += (o, e) => ShowTotalsByUsers();
			viewModel.ShowTimeReportsEvent += (o, e) => ShowTimeReports();
			viewModel.ShowTaskTotalsEvent += (o, e) => ShowTaskTotals(viewModel.IsTaskTotalsUnderestimatedOnly , viewModel.IsTaskTotalsWithEstimateOnly);
			viewModel.ShowLeadtimeHistogramEvent += (o, e) => ShowLeadtimeHistogram();
			viewModel.ShowCycletimeHistogramEvent += (o, e) => ShowCycletimeHistogram();
			viewModel.ShowLeadCycleGridEvent += (o, e) => ShowLeadCycleGrid(viewModel.IsUnderestimatedOnly , viewModel.IsOnlyWithEstimate);
			// Changing the underestimate option re-runs the grid with the current flags.
			// ShowLeadCycleGrid forces a re-render even though the grid is usually already the
			// latest chart.
			viewModel.IsUnderestimatedChangedEvent += (o, e) => ShowLeadCycleGrid(viewModel.IsUnderestimatedOnly, viewModel.IsOnlyWithEstimate);
			viewModel.ShowDashboardEvent += (o, e) => ShowDashboard();
			viewModel.ShowPrintViewCommand = new DelegateCommand(ExecuteShowPrintView);
			viewModel.ChangeLayoutCommand = new DelegateCommand(ExecuteChangeLayoutCommand);
			viewModel.ExportToExcelCommand = new DelegateCommand(ExecuteExportToExcelCommand);
			viewModel.ShowWorkflowEvent += (o, e) => ShowWorkflow();

			return viewModel;
		} 

		/// <summary>
		/// Builds a new filter for selectedBoard, so selectedBoard must be set first. The filter
		/// starts in board mode, with rows sorted by name and every workspace category. When a
		/// previous filter exists, its visibility flags are copied over.
		/// </summary>
		void BuildFilterViewModel()
		{
			// Only build the filter the one time to avoid duplication
			if (filterViewModel != null)
			{
				filterViewModel.FiltersChanged -= (o, e) => ShowMostRecentChart();
			}

			ReportFilterViewModel newFilterVM = new ReportFilterViewModel();
			newFilterVM.ReportModeSetter = ReportMode.SelectedBoard;
			newFilterVM.Rows = new System.Collections.ObjectModel.ObservableCollection<FilterRowVM>();
			newFilterVM.ShowReportModes = selectedBoard.ShowGoals;

			// The default range runs from GetWeekStartDate of the date seven days before now to
			// GetWeekEndDate of now.
			newFilterVM.FilterStartDateSetter = StatisticsUtilityMethods.GetWeekStartDate(DateTime.Now.AddDays(-7));
			newFilterVM.FilterEndDateSetter = StatisticsUtilityMethods.GetWeekEndDate(DateTime.Now);

			// Add the filter callback
			newFilterVM.FiltersChanged += (o, e) => ShowMostRecentChart();

			newFilterVM.Rows = new System.Collections.ObjectModel.ObservableCollection<FilterRowVM>(
				selectedBoard.OrderedRows.OrderBy(r => r.Name).Select(r => BuildFilterRowVM(r))
				);

			newFilterVM.Categories = new System.Collections.ObjectModel.ObservableCollection<FilterCategoryVM>();
			newFilterVM.ToggleDateFiltering = new DelegateCommand(() =>
			{
				newFilterVM.ShowDatesFilter = !filterViewModel.ShowDatesFilter;
				newFilterVM.InvokeFiltersChanged();
			});
			
			// The initial categories come from the repository. Later refreshes in
			// Categories_CollectionChanged read selectedBoard.Workspace.Categories instead.
			workspaceContext.MemoryContext.GetRepository<Category>().GetAll()
				.OrderBy(c => c.Name)
				.Do(c => newFilterVM.Categories.Add(BuildFilterCategoryVM(c)));


			// Copying the flags keeps the current report's filter layout across a board switch. In
			// that case the previous ShowReportModes value overrides the one taken from the
			// board's ShowGoals.
			if (filterViewModel != null)
			{
				newFilterVM.IsTurnOffCategoriesFilter = filterViewModel.IsTurnOffCategoriesFilter;
				newFilterVM.ShowDatesFilter = filterViewModel.ShowDatesFilter;
				newFilterVM.ShowCategoriesFilter = filterViewModel.ShowCategoriesFilter;
				newFilterVM.ShowReportModes = filterViewModel.ShowReportModes;
				newFilterVM.ShowTextSearch = filterViewModel.ShowTextSearch;
			}
			filterViewModel = newFilterVM;


			// Both subscriptions are removed in the WorkspaceClosedEvent handler.
			selectedBoard.OrderedRows.CollectionChanged += OrderedRows_CollectionChanged;
			selectedBoard.Workspace.Categories.CollectionChanged += Categories_CollectionChanged;
		}

		/// <summary>
		/// Any change to the board's rows replaces the whole collection with new view models sorted
		/// by name; the single change described in e is not applied on its own.
		/// </summary>
		void OrderedRows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			filterViewModel.Rows = new System.Collections.ObjectModel.ObservableCollection<FilterRowVM>(
				selectedBoard.OrderedRows.OrderBy(r => r.Name).Select(r => BuildFilterRowVM(r))
				);
		}

		/// <summary>
		/// Any change to the workspace categories rebuilds the whole category list, sorted by name.
		/// </summary>
		void Categories_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			filterViewModel.Categories = new System.Collections.ObjectModel.ObservableCollection<FilterCategoryVM>(
				selectedBoard.Workspace.Categories.OrderBy(c => c.Name)
				.Select(c => BuildFilterCategoryVM(c))
				);
		}

		/// <summary>
		/// The dashboard is also the fallback in ShowMostRecentChart. It hides the date and text
		/// filters and limits the workspace area to a single board.
		/// </summary>
		void ShowDashboard()
		{
			viewModel.IsDashboardSelectedSetter = true;
			viewModel.IsTimeReportsSelectedSetter = false;
			filterViewModel.ShowCategoriesFilter = true;
			filterViewModel.ShowDatesFilter = false;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;

			LatestSelectedChart = unity.Resolve<DashboardController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/Dashboard");
		}

		/// <summary>
		/// The time reports group opens on the monthly by task report.
		/// </summary>
		void ShowTimeReports()
		{
			ShowMonthlyTimeReportByTask();
		}

		/// <summary>
		/// Sets the six time-report flags so that exactly one is true, plus the group flag. The
		/// other time-report methods follow the same pattern and differ only in which flag is true
		/// and whether the category filter shows. Time reports switch the workspace area to
		/// multi-board, which the other reports turn off.
		/// </summary>
		void ShowTimeReportByUser()
		{
			viewModel.IsTimeReportByUserSelectedSetter = true;
			viewModel.IsTimeReportByTaskSelectedSetter = false;
			viewModel.IsMonthlyByTaskSelectedSetter = false;
			viewModel.IsMonthlyByCategorySelectedSetter = false;
			viewModel.IsTimeByMonthsSelectedSetter = false;
			viewModel.IsTimeByUsersSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = true;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = true;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;

			// The null check covers the case where no earlier call has assigned the workspace area
			// view model to this filter.
			if (filterViewModel.WorkspaceAreaVM == null)
				filterViewModel.WorkspaceAreaVM = unity.Resolve<WorkspaceAreaController>().WorkspaceAreaVM;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = true;
			
			LatestSelectedChart = unity.Resolve<TimeReportByUserController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/TimeByUser");
		}

		void ShowTimeReportByTask()
		{
			viewModel.IsTimeReportByTaskSelectedSetter = true;
			viewModel.IsTimeReportByUserSelectedSetter = false;
			viewModel.IsMonthlyByTaskSelectedSetter = false;
			viewModel.IsMonthlyByCategorySelectedSetter = false;
			viewModel.IsTimeByMonthsSelectedSetter = false;
			viewModel.IsTimeByUsersSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = true;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = true;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = true;
			LatestSelectedChart = unity.Resolve<TimeReportByTaskController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/TimeByTask");
		}

		void ShowMonthlyTimeReportByTask()
		{
			viewModel.IsTimeReportByTaskSelectedSetter = false;
			viewModel.IsTimeReportByUserSelectedSetter = false;
			viewModel.IsMonthlyByTaskSelectedSetter = true;
			viewModel.IsMonthlyByCategorySelectedSetter = false;
			viewModel.IsTimeByMonthsSelectedSetter = false;
			viewModel.IsTimeByUsersSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = true;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = true;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = true;

			LatestSelectedChart = unity.Resolve<MonthlyByTaskController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/MonthlyByTask");
		}

		void ShowMonthlyTimeReportByCategory()
		{
			viewModel.IsTimeReportByTaskSelectedSetter = false;
			viewModel.IsTimeReportByUserSelectedSetter = false;
			viewModel.IsMonthlyByTaskSelectedSetter = false;
			viewModel.IsMonthlyByCategorySelectedSetter = true;
			viewModel.IsTimeByMonthsSelectedSetter = false;
			viewModel.IsTimeByUsersSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = true;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = true;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = true;

			LatestSelectedChart = unity.Resolve<MonthlyByCategoryController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/MonthlyByCategory");
		}

		/// <summary>
		/// Totals by months and totals by users hide the category filter, while the other time
		/// reports show it.
		/// </summary>
		void ShowTotalsByMonths()
		{
			viewModel.IsTimeReportByTaskSelectedSetter = false;
			viewModel.IsTimeReportByUserSelectedSetter = false;
			viewModel.IsMonthlyByTaskSelectedSetter = false;
			viewModel.IsMonthlyByCategorySelectedSetter = false;
			viewModel.IsTimeByMonthsSelectedSetter = true;
			viewModel.IsTimeByUsersSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = true;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = true;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = false;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = true;


			LatestSelectedChart = unity.Resolve<TotalByMonthsController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/TotalsByMonths");
		}

		void ShowTotalsByUsers()
		{
			viewModel.IsTimeReportByTaskSelectedSetter = false;
			viewModel.IsTimeReportByUserSelectedSetter = false;
			viewModel.IsMonthlyByTaskSelectedSetter = false;
			viewModel.IsMonthlyByCategorySelectedSetter = false;
			viewModel.IsTimeByMonthsSelectedSetter = false;
			viewModel.IsTimeByUsersSelectedSetter = true;
			viewModel.IsTimeReportsSelectedSetter = true;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = true;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = false;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = true;


			LatestSelectedChart = unity.Resolve<TotalByUsersController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/TotalsByUsers");
		}

		/// <summary>
		/// Task totals and the lead/cycle grid store their two flags on the filter and then force a
		/// re-render when the same controller is already latest. Otherwise the setter would ignore
		/// the repeated instance, and the new flags would never reach the chart.
		/// </summary>
		void ShowTaskTotals(Boolean isOnlyUnderestimated , Boolean isEstimatedOnly)
		{
			viewModel.IsTaskTotalsSelectedSetter = true;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;
			filterViewModel.IsOnlyUderestimated = isOnlyUnderestimated;
			filterViewModel.IsOnlyWithEstimation = isEstimatedOnly;
			var latest = unity.Resolve<TaskTotalsController>();
			if (LatestSelectedChart == latest)
				ChangeChart(LatestSelectedChart, LatestSelectedChart);
			else
				LatestSelectedChart = latest;
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/TaskTotals");
		}

		void ShowLeadtimeHistogram()
		{
			viewModel.IsLeadtimeHistogramSelectedSetter = true;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;

			LatestSelectedChart = unity.Resolve<LeadTimeHistogramController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/LeadHistogram");
		}

		void ShowCycletimeHistogram()
		{
			viewModel.IsCycletimeHistogramSelectedSetter = true;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;


			LatestSelectedChart = unity.Resolve<CycleTimeHistogramController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/CycleHistogram");
		}

		void ShowLeadCycleGrid(bool isUnderEstimatedOnly, bool isOnlyWithEstimation)
		{
			// If isUnderEstimatedOnly = true we can go to the same screen but with unterestimate only condition
			viewModel.IsLeadCycleGridSelectedSetter = true;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;
			filterViewModel.IsOnlyUderestimated = isUnderEstimatedOnly;
			filterViewModel.IsOnlyWithEstimation = isOnlyWithEstimation;

			// Same forced re-render as in ShowTaskTotals, so that new option flags take effect on
			// an already shown grid.
			var latest = unity.Resolve<LeadCycleGridController>();
			if (LatestSelectedChart == latest)
				ChangeChart(LatestSelectedChart, LatestSelectedChart);
			else
				LatestSelectedChart = latest;
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/LeadCycleGrid");
		}

		/// <summary>
		/// Lead and cycle control charts show the date filter but not the text search.
		/// </summary>
		void ShowLeadtime()
		{
			viewModel.IsLeadtimeSelectedSetter = true;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;

			LatestSelectedChart = unity.Resolve<LeadTimeControlChartController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/LeadChart");
		}

		void ShowCycletime()
		{
			viewModel.IsCycletimeSelectedSetter = true;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;

			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;

			LatestSelectedChart = unity.Resolve<CycleTimeControlChartController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/CycleChart");
		}

		/// <summary>
		/// The burndown group opens on the by-task variant.
		/// </summary>
		void ShowBurndowns()
		{
			ShowBurndownByTasks();
		}

		/// <summary>
		/// Each burndown method keeps exactly one burndown flag true, and all of them hide the date
		/// and text filters.
		/// </summary>
		void ShowBurndownByTasks()
		{
			viewModel.IsBurndownByTasksSelectedSetter = true;
			viewModel.IsBurndownByStorypointsSelectedSetter = false;
			viewModel.IsBurndownByEstimationSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = false;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;
			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;

			LatestSelectedChart = unity.Resolve<BurndownByTaskController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/BurndownTasks");
		}

		void ShowBurndownByStorypoints()
		{
			viewModel.IsBurndownByStorypointsSelectedSetter = true;
			viewModel.IsBurndownByTasksSelectedSetter = false;
			viewModel.IsBurndownByEstimationSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = false;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;
			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;


			LatestSelectedChart = unity.Resolve<BurndownByStoryPointsController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/BurndownStoryPoints");
		}

		void ShowBurnDownByEstimation()
		{
			viewModel.IsBurndownByEstimationSelectedSetter = true;
			viewModel.IsBurndownByTasksSelectedSetter = false;
			viewModel.IsBurndownByStorypointsSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = false;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;
			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;

			LatestSelectedChart = unity.Resolve<BurndownByEstimationController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/BurndownEstimation");
		}

		/// <summary>
		/// The CFD group opens on the by-task variant. Its three methods set exclusive flags and
		/// hide the same filters as the burndowns.
		/// </summary>
		void ShowCFD()
		{
			ShowCFDByTask();
		}

		void ShowCFDByTask()
		{
			viewModel.IsCFDByTaskSelectedSetter = true;
			viewModel.IsCFDByEstimationSelectedSetter = false;
			viewModel.IsCFDByStoryPointsSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = false;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;
			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;

			LatestSelectedChart = unity.Resolve<CFDByTaskController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/CFDTask");
		}

		void ShowCFDByEstimation()
		{
			viewModel.IsCFDByEstimationSelectedSetter = true;
			viewModel.IsCFDByTaskSelectedSetter = false;
			viewModel.IsCFDByStoryPointsSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = false;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;
			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;

			LatestSelectedChart = unity.Resolve<CFDByEstimationController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/CFDEstimation");
		}

		void ShowCFDByStoryPoints()
		{
			viewModel.IsCFDByStoryPointsSelectedSetter = true;
			viewModel.IsCFDByEstimationSelectedSetter = false;
			viewModel.IsCFDByTaskSelectedSetter = false;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = false;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;
			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;

			LatestSelectedChart = unity.Resolve<CFDByStoryPointsController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/CFDStoryPoints");
		}

		/// <summary>
		/// Workflow shows the date and category filters on a single board.
		/// </summary>
		void ShowWorkflow()
		{
			viewModel.IsWorkflowSelectedSetter = true;
			viewModel.IsTimeReportsSelectedSetter = false;

			filterViewModel.ShowDatesFilter = true;
			filterViewModel.ShowTextSearch = false;
			filterViewModel.ShowReportModes = true;
			filterViewModel.ShowCategoriesFilter = true;
			filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;

			LatestSelectedChart = unity.Resolve<WorkflowController>();
			AnalyticsHelper.Current.LogEvent("Reports", "Reports/Workflow");
		}

		/// <summary>
		/// Re-renders the latest chart in place on the calling thread, without closing anything
		/// first. With no chart chosen yet, ShowDashboard assigns one through the setter, which
		/// goes through ChangeChart and its background worker.
		/// </summary>
		void ShowMostRecentChart()
		{
			if (LatestSelectedChart != null)
			{
				LatestSelectedChart.ShowChart(workspaceContext, currentSelectedBoardId, filterViewModel, rowIds, categoryIds);
			}
			else
			{
				ShowDashboard();
			}
		}

		/// <summary>
		/// Maps a report mode name to the rows the reports cover and then re-renders. Enum.Parse
		/// throws ArgumentException for a name that is not a ReportMode member. Example: "All"
		/// yields every row id of the current board, hidden rows included.
		/// </summary>
		private void ExecuteChangeReportModeCommand(String mode)
		{
			// Can toggle between specific row, whole board or all goals
			switch ((ReportMode)Enum.Parse(typeof(ReportMode), mode))
			{
				case ReportMode.SelectedRow :
					// Need to have a value set to the selected row
					if (filterViewModel.SelectedRow == null) return;
					rowIds = new List<Guid>() { filterViewModel.SelectedRow.ID };
					break;
				case ReportMode.SelectedBoard:
					// Board mode uses only visible rows, while All below also includes hidden
					// ones. Both results stay lazy queries and are evaluated each time the ids are
					// enumerated.
					rowIds = workspaceContext.MemoryContext.GetRepository<BoardRow>()
						.Find(r => r.BoardId.Equals(currentSelectedBoardId) && !r.IsHidden).Select(r => r.Id);
					break;
				case ReportMode.All:
					rowIds = workspaceContext.MemoryContext.GetRepository<BoardRow>()
						.Find(r => r.BoardId.Equals(currentSelectedBoardId)).Select(r => r.Id);
					break;
				default:
					// Any defined mode without its own case leaves an empty row list.
					rowIds = new List<Guid>();
					break;
			}

			ShowMostRecentChart();
		}

		/// <summary>
		/// Keeps the row's display name current: any property change on the row copies its name
		/// into the filter item.
		/// </summary>
		FilterRowVM BuildFilterRowVM(BoardRow row)
		{
			FilterRowVM vm = new FilterRowVM() { ID = row.Id, RowName = row.Name };
			row.PropertyChanged += (o, e) => { vm.RowName = row.Name; };
			return vm;
		}

		/// <summary>
		/// Same name syncing for categories: any property change on the category copies its name
		/// into the filter item.
		/// </summary>
		FilterCategoryVM BuildFilterCategoryVM(Category category)
		{
			FilterCategoryVM vm = new FilterCategoryVM() { ID = category.Id, CategoryName = category.Name };
			category.PropertyChanged += (o, e) => { vm.CategoryName = category.Name; };
			return vm;
		}

		/// <summary>
		/// Finds the earliest start and latest end over the rows in rowIds. Min and Max on nullable
		/// dates skip nulls and return null when no value remains. Example: rows starting on day 5
		/// and day 2 with no end dates give (day 2, null).
		/// </summary>
		Tuple<DateTime?, DateTime?> GetStartEndDates(IObjectContext context)
		{
			List<BoardRow> rows = context.GetRepository<BoardRow>().Find(r => rowIds.Contains(r.Id)).ToList();
			DateTime? start = null;
			DateTime? finish = null;

			start = rows.Where(r => r.StartDate.HasValue).Select(r => r.StartDate).Min();
			finish = rows.Where(r => r.EndDate.HasValue).Select(r => r.EndDate).Max();

			return new Tuple<DateTime?, DateTime?>(start, finish);
		}
		/// <summary>
		/// Public route into the print preview, for callers other than the view model's command.
		/// </summary>
		public void ShowPrint()
		{
			ExecuteShowPrintView();
		}
		/// <summary>
		/// Wraps the latest chart's view in a print preview, so a chart must have been requested
		/// first, and shows it in the print placeholder region. The cancel command removes the
		/// preview again.
		/// </summary>
		void ExecuteShowPrintView()
		{
			printControl = PrintControlFactory.Create(LatestSelectedChart.GetView()) as PrintControlViewModel;
			printControl.CancelPrintCommand = new DelegateCommand(() => ExecuteHidePrintView(printControl.View as FrameworkElement));

			regionService.ActivateView(printControl.View as FrameworkElement, RegionNames.REPORTS_PRINTVIEW_PLACEHOLDER_REGION);
		}

		/// <summary>
		/// Flips the saved layout setting and redraws the latest chart with it.
		/// </summary>
		void ExecuteChangeLayoutCommand()
		{
			UserSettings.IsReportsLayoutHorizontal = !UserSettings.IsReportsLayoutHorizontal;
			ShowMostRecentChart();
		}

		void ExecuteExportToExcelCommand()
		{
			// Exports from the chart requested last, through its own ExportToExcel.
			LatestSelectedChart.ExportToExcel();
		}

		/// <summary>
		/// Does nothing until a print preview has been shown once; after that it runs the preview's
		/// cancel command.
		/// </summary>
		public void HidePrint()
		{
			if (printControl != null)
				printControl.CancelPrintCommand.Execute(null);
		}

		/// <summary>
		/// Takes the preview out of the print placeholder region.
		/// </summary>
		void ExecuteHidePrintView(FrameworkElement view)
		{
			regionService.DeactivateView(view, RegionNames.REPORTS_PRINTVIEW_PLACEHOLDER_REGION);
		}

		#endregion
	}
}
