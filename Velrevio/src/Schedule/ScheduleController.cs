/*
 * Drives the schedule tab. It listens on the event aggregator for workspace, board-selection and
 * task-details events, builds a filter view model for the selected board, and renders the schedule
 * onto the view's canvas. ShowSchedule is the main entry point and needs a workspace context from
 * an earlier WorkspaceOpenedEvent. It replaces the filter view model only when the board id
 * changes, and creates and activates the view once. LoadSchedule shows a loader, builds the
 * schedule view model on the UI scheduler, then renders and removes the loader.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Events;
using Velrevio.Model;
using Velrevio.Reports;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Velrevio.BoardModule.Events;
using System.Threading.Tasks;
using System.Threading;
using SUT.PrintEngine.ViewModels;
using SUT.PrintEngine.Utils;
using System.ComponentModel;
using Velrevio.WorkspaceArea;

namespace Velrevio.Schedule
{
    public class ScheduleController
    {
        private IEventAggregator eventAggregator;
        private IUnityContainer _unity;
        private IRegionService regionService;
        private ScheduleVM viewModel;
        private ScheduleView view;
        private ReportsLoader loaderView;
        private const string SCHEDULE_REGION = "ScheduleRegion";
        private const string PRINTVIEW_PLACEHOLDER_REGION = "schedulePrintViewPlaceholderRegion";
        private const string LOADER_REGION = "scheduleLoaderRegion";
        private IVelrevioWorkspaceContext workspaceContext;
        private ScheduleFilterViewModel filterViewModel;
        /// <summary>
        /// Id of the board whose filter view model is current; ShowSchedule compares against it to
        /// decide whether to rebuild filters, and it is reset to Guid.Empty when a workspace opens.
        /// </summary>
        private Guid currentSelectedBoardId;
        private Board selectedBoard;
        private IEnumerable<Guid> rowIds;
        private List<Guid> categoryIds;
        private PrintControlViewModel printControl = null;
        private ScheduleRender render;
        /// <summary>
        /// Guards the one-time creation of the view and its activation in the schedule region;
        /// later calls only refresh its data.
        /// </summary>
        private bool isInitialized = false;

        public ScheduleController(IEventAggregator eventAggregator, IUnityContainer unity, IRegionService regionService)
        {
            this.eventAggregator = eventAggregator;
            _unity = unity;
            this.regionService = regionService;
            render = new ScheduleRender();
        }

        /// <summary>
        /// Each subscription reads state set by the others, so workspaceContext stays null until a
        /// WorkspaceOpenedEvent arrives.
        /// </summary>
        public void Initialize()
        {
            eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe((w) => 
            {
                workspaceContext = w;
                // Clearing the board and its id forces the next ShowSchedule to reload the board
                // and rebuild filters from the new workspace, even if the same board id is
                // selected again.
                selectedBoard = null;
                currentSelectedBoardId = Guid.Empty;
            });

            eventAggregator.GetEvent<SelectCurrentBoardEvent>().Subscribe((g) => {
                // The controller is resolved on each event rather than stored, and the schedule is
                // refreshed only while its tab is selected, with the ids of the board's rows that
                // are not hidden.
                var velrevioController = _unity.Resolve<VelrevioController>();
                if (velrevioController.ViewModel.IsScheduleTabSelected)
                    ShowSchedule(g, workspaceContext.MemoryContext.GetRepository<BoardRow>().Find(r =>
                        r.BoardId.Equals(g) && !r.IsHidden).Select(r => r.Id).ToList());
            });

            eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(o =>
            {
                // Detaches the handlers attached in BuildFilterViewModel; delegates built from the
                // same instance method and target compare equal, so -= removes them and the old
                // board stops rebuilding this controller's filter lists.
                if( selectedBoard != null && selectedBoard.OrderedRows != null)
                {
                    selectedBoard.OrderedRows.CollectionChanged -= new NotifyCollectionChangedEventHandler(OrderedRows_CollectionChanged);
                    if (selectedBoard.Workspace != null)
                        selectedBoard.Workspace.Categories.CollectionChanged -= new NotifyCollectionChangedEventHandler(Categories_CollectionChanged);
                }
            });

            eventAggregator.GetEvent<TaskDetailsClosedEvent>().Subscribe((t) =>
            {
                // Reloads after task details close, again only while the schedule tab is selected,
                // so edits made there appear on the canvas.
                var velrevioController = _unity.Resolve<VelrevioController>();
                if (velrevioController.ViewModel.IsScheduleTabSelected)
                    LoadSchedule();
            });


        }

        /// <summary>
        /// Stores the row ids, swaps board and filters only on a board change, creates the view and
        /// view model on the first call, then attaches the filter view model and reloads.
        /// </summary>
        public void ShowSchedule(Guid boardId, List<Guid> rowIds)
        {
            this.rowIds = rowIds;
            if (currentSelectedBoardId != boardId)
            {
                selectedBoard = workspaceContext.MemoryContext.GetRepository<Board>().Exact(boardId);
                BuildFilterViewModel();
            }
            currentSelectedBoardId = boardId;
            if (!isInitialized)
            {
                if (view == null)
                    view = new ScheduleView();
                if (viewModel == null)
                {
                    BuildViewModel();
                }
                view.DataContext = viewModel;
                isInitialized = true;
                regionService.ActivateView(view, SCHEDULE_REGION);
            }
            // Refreshed on each call because the workspace area view model is taken from the
            // container each time.
            filterViewModel.WorkspaceAreaVM = _unity.Resolve<WorkspaceAreaController>().WorkspaceAreaVM;
            viewModel.FilterViewModel = filterViewModel;
            LoadSchedule();
        }

        /// <summary>
        /// Same set-up as ShowSchedule but focused on one row: the filter selects that row in
        /// SelectedRow mode with all categories, and no schedule load is started.
        /// </summary>
        private void InitializeFilters(Guid boardId, Guid rowId)
        {
            rowIds = new List<Guid>() { rowId };
            categoryIds = new List<Guid>();
            if (currentSelectedBoardId != boardId)
            {
                selectedBoard = workspaceContext.MemoryContext.GetRepository<Board>().Exact(boardId);
                BuildFilterViewModel();
            }
            // SingleOrDefault gives null when the id is not among the board's rows and throws if
            // it appears more than once.
            filterViewModel.SelectedRowSetter = filterViewModel.Rows.Where(r => r.ID.Equals(rowId)).SingleOrDefault();
            filterViewModel.ReportModeSetter = ReportMode.SelectedRow;
            filterViewModel.CategoryModeSetter = CategoryMode.All;

            currentSelectedBoardId = boardId;
            if (!isInitialized)
            {
                if (view == null)
                    view = new ScheduleView();
                if (viewModel == null)
                {
                    BuildViewModel();
                }
                view.DataContext = viewModel;
                isInitialized = true;
                regionService.ActivateView(view, SCHEDULE_REGION);
            }
            viewModel.FilterViewModel = filterViewModel;
        }

        private ScheduleVM BuildViewModel()
        {
            viewModel = new ScheduleVM();
            viewModel.ShowPrintViewCommand = new DelegateCommand(ExecuteShowPrintView);
            return viewModel;
        }

        /// <summary>
        /// Requires selectedBoard to be set. Rows and categories are sorted by name, and the date
        /// window runs from five days before now to 21 days after, e.g. on the 10th of a 31-day
        /// month it spans the 5th to the 31st.
        /// </summary>
        private void BuildFilterViewModel()
        {
            if( filterViewModel != null)
            {
                filterViewModel.FiltersChanged -= (o, e) => LoadSchedule();
            }
            filterViewModel = new ScheduleFilterViewModel();
            filterViewModel.ReportModeSetter = ReportMode.SelectedBoard;
            filterViewModel.CategoryModeSetter = CategoryMode.All;
            filterViewModel.Rows = new ObservableCollection<FilterRowVM>();
            filterViewModel.ShowReportModes = selectedBoard.ShowGoals;
            filterViewModel.FilterStartDateSetter = DateTime.Now.AddDays(-5);
            filterViewModel.FilterEndDateSetter = DateTime.Now.AddDays(21);

            filterViewModel.FiltersChanged += (o, e) => LoadSchedule();
            filterViewModel.Rows = new ObservableCollection<FilterRowVM>(
                    selectedBoard.OrderedRows.OrderBy(r => r.Name).Select(r => BuildFilterRowVM(r)));
            filterViewModel.Categories = new ObservableCollection<FilterCategoryVM>();
            // Categories come from the repository here, while Categories_CollectionChanged later
            // rebuilds them from the board's workspace collection.
            workspaceContext.MemoryContext.GetRepository<Category>().GetAll().OrderBy(c => c.Name).Do(c =>
            {
                filterViewModel.Categories.Add(BuildFilterCategoryVM(c));
            });

            // These subscriptions keep the filter lists in step with the board and workspace until
            // WorkspaceClosedEvent removes them.
            selectedBoard.OrderedRows.CollectionChanged += new NotifyCollectionChangedEventHandler(OrderedRows_CollectionChanged);
            selectedBoard.Workspace.Categories.CollectionChanged += new NotifyCollectionChangedEventHandler(Categories_CollectionChanged);

            filterViewModel.WorkspaceAreaVM = _unity.Resolve<WorkspaceAreaController>().WorkspaceAreaVM;
            // The schedule filters work on one board, so multi-board mode is switched off on the
            // shared workspace area view model.
            filterViewModel.WorkspaceAreaVM.IsMultiBoard = false;
        }

        /// <summary>
        /// Rebuilds the whole list in name order on any change rather than applying the change item
        /// by item, so the list stays sorted after adds, removals and moves.
        /// </summary>
        private void OrderedRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            filterViewModel.Rows = new ObservableCollection<FilterRowVM>(
                selectedBoard.OrderedRows.OrderBy(r => r.Name).Select(r => BuildFilterRowVM(r)));
        }

        private void Categories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            filterViewModel.Categories = new ObservableCollection<FilterCategoryVM>(
                selectedBoard.Workspace.Categories.OrderBy(r => r.Name).Select(c => BuildFilterCategoryVM(c)));
        }

        /// <summary>
        /// The loader is activated synchronously on the dispatcher, and the build runs as a task on
        /// the UI scheduler with LoadSchedule itself as its reload callback. The continuation
        /// renders to the canvas and removes the loader, and it runs whether or not the build
        /// threw, since ContinueWith is given no condition.
        /// </summary>
        private void LoadSchedule()
        {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                loaderView = new ReportsLoader();
                regionService.ActivateView(loaderView, LOADER_REGION);
            }));
            TaskFactory ui = new TaskFactory();
            ui.StartNew(o =>
            {
                ScheduleModelBuilder.BuildScheduleVM(selectedBoard, viewModel, workspaceContext, eventAggregator, new Action(() => LoadSchedule()), _unity);
            }, Common.SynchronizationContext.UIScheduler).ContinueWith(o => {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    render.Render(viewModel, view.Canvas);
                    regionService.DeactivateView(loaderView, LOADER_REGION);
                }));
            }, Common.SynchronizationContext.UIScheduler);
        }

        /// <summary>
        /// Enum.Parse throws on a name ReportMode does not define. SelectedRow with no selected row
        /// returns without reloading; SelectedBoard takes visible rows only, All includes hidden
        /// ones, and any other defined mode leaves an empty list.
        /// </summary>
        private void ExecuteChangeReportModeCommand(string mode)
        {
            switch ((ReportMode)Enum.Parse(typeof(ReportMode), mode))
            {
                case ReportMode.SelectedRow:
                    {
                        if (filterViewModel.SelectedRow == null)
                            return;
                        rowIds = new List<Guid>() { filterViewModel.SelectedRow.ID };
                        break;
                    }
                case ReportMode.SelectedBoard:
                    {
                        rowIds = workspaceContext.MemoryContext.GetRepository<BoardRow>().Find(r =>
                            r.BoardId.Equals(currentSelectedBoardId) && !r.IsHidden).Select(r => r.Id);
                        break;
                    }
                case ReportMode.All:
                    {
                        rowIds = workspaceContext.MemoryContext.GetRepository<BoardRow>().Find(r =>
                        r.BoardId.Equals(currentSelectedBoardId)).Select(r => r.Id);
                        break;
                    }
                default:
                    {
                        rowIds = new List<Guid>();
                        break;
                    }
            }

            LoadSchedule();
        }

        private FilterRowVM BuildFilterRowVM(BoardRow row)
        {
            FilterRowVM vm = new FilterRowVM() { ID = row.Id, RowName = row.Name };
            // The row VM follows later renames, since any property change on the row copies its
            // current name.
            row.PropertyChanged += (o, e) =>
            {
                vm.RowName = row.Name;
            };
            return vm;
        }

        private FilterCategoryVM BuildFilterCategoryVM(Category category)
        {
            FilterCategoryVM vm = new FilterCategoryVM() { ID = category.Id, CategoryName = category.Name };
            category.PropertyChanged += (o, e) =>
            {
                vm.CategoryName = category.Name;
            };
            return vm;
        }

        public void ShowPrint()
        {
            ExecuteShowPrintView();
        }

        /// <summary>
        /// Builds a print control over the current canvas, so ShowSchedule must already have
        /// created the view; cancel removes that same print view from the placeholder region.
        /// </summary>
        private void ExecuteShowPrintView()
        {
            printControl = PrintControlFactory.Create(view.Canvas) as PrintControlViewModel;

            printControl.CancelPrintCommand = new DelegateCommand(() => ExecuteHidePrintView((printControl.View as FrameworkElement)));
            regionService.ActivateView(printControl.View as FrameworkElement, PRINTVIEW_PLACEHOLDER_REGION);
        }

        /// <summary>
        /// Goes through the cancel command, so hiding takes the same path as the print view's own
        /// cancel; before any print view has been shown it does nothing.
        /// </summary>
        public void HidePrint()
        {
            if (printControl != null)
                printControl.CancelPrintCommand.Execute(null);
        }


        private void ExecuteHidePrintView(FrameworkElement view)
        {
            regionService.DeactivateView(view, PRINTVIEW_PLACEHOLDER_REGION);
        }

    }
}
