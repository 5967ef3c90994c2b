/*
 * Builds the board's view-model tree from the Board model and keeps it in step with later model
 * changes. BuildViewModel creates the root BoardViewModel, wires its commands and event
 * subscriptions, and binds its section and row collections through the Build*ViewModel factories.
 * Those factories nest: sections hold lanes; rows hold row-sections, which hold section rows,
 * which hold section-row lanes whose columns follow each lane view model's columns. Changes flow
 * from model to view model through PropertyChanged handlers, ExpressionHelper bindings and tracked
 * collections. LoadBoardState applies saved row visibility to the model's rows.
 */
using Velrevio.BoardModule.BoardUtils;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Common;
using Velrevio.Common.Events.TimeTracker;
using Velrevio.Common.ServiceContracts;
using Velrevio.Common.ServiceContracts.ContractClasses;
using Velrevio.Common.Utils;
using Velrevio.ImportExport;
using Velrevio.Model;
using Velrevio.Model.Events;
using Velrevio.Nui;
using Velrevio.Nui.Behaviors;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps;

namespace Velrevio.BoardModule
{
    public partial class BoardController
    {
        /// <summary>
        /// Creates the overflow validator and view-model service before binding the section and row
        /// collections, because the factories passed to BindCollection call _overFlowValidator.
        /// </summary>
        private void BuildViewModel()
        {
            _sw.Start();
            // IsIntegrated is true only when the board has a non-empty IntegrationUrl.
            _viewModel = new BoardViewModel
            {
                IsIntegrated = !string.IsNullOrEmpty(_board.IntegrationUrl),
                PinFirstSection = UserSettings.PinFirstSection,
                IsBoardView = GlobalStaticVars.IS_BOARD_MODE
            };

            _overFlowValidator = new OverflowValidator(_context, _board, _viewModel);
            _vmService = new ViewModelService(_viewModel, _cache);

            MapBoardProperties(_board, _viewModel);

            // On every board change, re-copies the scalar board properties and re-applies
            // MapBoardSettings for each value held in _cache.
            _board.MonitorObject(b => { MapBoardProperties(b, _viewModel); _cache.Values.Do(t => MapBoardSettings(_viewModel, t)); });

            _viewModel.Sections.BindCollection(_board.OrderedSections, BuildSectionViewModel);
            
            // Only rows whose IsHidden is false get a view model. A row hidden through
            // LoadBoardState, for example, has no row on screen.
            _viewModel.Rows.BindCollection(_board.OrderedRows, r => r.IsHidden == false, r => BuildRowViewModel(r, _viewModel));

            _viewModel.ShowCategoryColor = UserSettings.ShowCategoryColors;

            _viewModel.AddRowCommand = new DelegateCommand<object>(o => ExecuteAddRow(), o => CanExecuteAddRow());

            // The drop handler receives the dropped object and its index, and it accepts a drop
            // only when the payload is a RowViewModel.
            _viewModel.DropCommand = new ListDropCommand((o, i) => DropRow(o, i),
                                                (o, i) => o is RowViewModel);

            _viewModel.SelectScopeCommand = new Command<object>(o => ExecuteSelectScopeCommand());

            _viewModel.PrintBoardCommand = new DelegateCommand(() => ExecutePrintBoardCommand());

            // As the ribbon's board log: this board's logs, shown in the board log dialog.
            _viewModel.ShowBoardLog = new DelegateCommand(() =>
            {
                // The args object is published and then its Logs are read back. This relies on
                // subscribers filling args.Logs during Publish.
                var args = new GetBoardLogsEventArgs { BoardId = _board.Id };
                _eventAggregator.GetEvent<GetBoardLogsEvent>().Publish(args);
                _unity.Resolve<Dialogs.BoardLogsDialog.BoardLogsDialogController>().ShowDialog(_board.Id, args.Logs, _context);
            });

            // Zoom requests travel as the strings "ZoomIn" and "ZoomOut", so whoever handles
            // ControlBoardZoomEvent must match these exact values.
            _viewModel.ZoomInCommand = new Command<object>(o => _eventAggregator.GetEvent<ControlBoardZoomEvent>().Publish("ZoomIn"));
            _viewModel.ZoomOutCommand = new Command<object>(o => _eventAggregator.GetEvent<ControlBoardZoomEvent>().Publish("ZoomOut"));

            _board.TaskReferences.Track<TaskReference>(TaskReferenceAdded, TaskReferenceRemoved);

            // Applies the board's current estimation units once. The subscription below then keeps
            // them current, and its token is kept in a field.
            UpdateBoardEstimationUnitsView(_viewModel, new UpdateBoardEstimationUnitsEventArgs()
            {
                EstimationUnits = _board.EstimateUnits,
                BoardId = _board.Id
            });

            estimationUnitsChangedToken = _eventAggregator.GetEvent<UpdateBoardEstimationUnitsEvent>()
                                            .Subscribe(o => UpdateBoardEstimationUnitsView(_viewModel, o));

            trackerStateUpdatesToken = _eventAggregator.GetEvent<TrackerStateUpdatedEvent>()
                                            .Subscribe(TrackerStateUpdate);

            // The filter is created last, after the sections, rows and commands of the view model
            // are in place.
            _filter = new BoardFilter(_context, _eventAggregator, _board, _viewModel, _vmService);
        }

        /// <summary>
        /// Copies the four scalar board properties. It runs once at build time and again on each
        /// board change through MonitorObject.
        /// </summary>
        private void MapBoardProperties(Board board, BoardViewModel boardVM)
        {
            boardVM.Name = board.Name;
            boardVM.ShowGoals = board.ShowGoals;
            boardVM.AreRowsTimebound = board.AreRowsTimebound;
            boardVM.AutoCollapseTasks = board.AutoCollapseTasks;
        }

        /// <summary>
        /// Shared-scope boards keep their own row visibility. Otherwise the state is read using the
        /// board Id string as its key, and nothing changes when no state is stored.
        /// </summary>
        private void LoadBoardState(Board board)
        {
            if (_board.IsSharedScope)
                return;

            var state = _persistenceService.ReadValue<BoardState>(board.Id.ToString());
            if (state == null)
                return;

            board.OrderedRows.Do(r =>
            {
                // Rows without a saved entry keep their current IsHidden. If several entries share
                // a RowId, the first one wins. A saved IsVisible of false gives IsHidden true.
                if (state.RowStates.Any(rState => rState.RowId.Equals(r.Id)))
                    r.IsHidden = !state.RowStates.First(rState => rState.RowId.Equals(r.Id)).IsVisible;
            });
        }

        
        /// <summary>
        /// Copies Id, Name and Limit, then refreshes them on any property change of the section.
        /// Lanes are bound to the section's ordered lanes.
        /// </summary>
        public SectionViewModel BuildSectionViewModel(BoardSection section)
        {
            var sectionVM = new SectionViewModel();
            sectionVM.Id = section.Id;
            sectionVM.Name = section.Name;
            sectionVM.Limit = section.Limit;

            section.PropertyChanged += (o, e) =>
            {
                sectionVM.Id = section.Id;
                sectionVM.Name = section.Name;

                // The old and new Limit are compared before Limit is assigned on the next line.
                // Assigning first would make this check never fire, so overflow would not be
                // re-evaluated.
                if (sectionVM.Limit != section.Limit)
                    sectionVM.SectionCapacityOverflow = _overFlowValidator.EvaluateOverflow(sectionVM, section.Limit, 0);
                sectionVM.Limit = section.Limit;
                // Any section property change invalidates every lane view model of that section.
                sectionVM.Lanes.Do(l => InvalidateLaneVM(sectionVM, l));
            };
            sectionVM.Lanes.BindCollection(section.OrderedLanes, BuildLaneViewModel);
            // The initial overflow is evaluated after the lanes are bound.
            sectionVM.SectionCapacityOverflow = _overFlowValidator.EvaluateOverflow(sectionVM, 0);

            return sectionVM;
        }

        public LaneViewModel BuildLaneViewModel(BoardLane lane)
        {
            var laneVM = new LaneViewModel();
            laneVM.Id = lane.Id;
            laneVM.Name = lane.Name;
            laneVM.DefinitionOfDone = lane.DefinitionOfDone;
            laneVM.Limit = lane.Limit;
            // A lane counts as a detail lane when at least one of its columns IsDetail.
            laneVM.IsDetail = lane.Columns.Select(c => c.IsDetail).Contains(true);
            // For example, a section with AllowSubtasks true and a lane with no detail column
            // gives IsBeforeDetail true.
            laneVM.IsBeforeDetail = lane.Section.AllowSubtasks && laneVM.IsDetail == false;
            laneVM.Color = lane.Color;
            BindPersonalLimit(lane, laneVM, _context);
            // Whenever any member limit of the lane is added or removed, the personal limit is
            // bound again.
            lane.MemberLimits.Track<LaneMemberLimit>(() => BindPersonalLimit(lane, laneVM, _context));

            // Existing columns are added first. The Track call then handles columns added or
            // removed later.
            lane.OrderedColumns.Do(bc => ColumnAdded(laneVM, lane, bc));
            lane.OrderedColumns.Track<BoardColumn>(bc => ColumnAdded(laneVM, lane, bc), bc => ColumnRemoved(laneVM, lane, bc));

            laneVM.LaneCapacityOverflow = _overFlowValidator.EvaluateOverflow(laneVM, 0, false);

            lane.PropertyChanged += (o, e) =>
            {
                laneVM.Id = lane.Id;
                laneVM.Name = lane.Name;
                laneVM.Color = lane.Color;
                // As for sections, overflow is evaluated only when Limit differs, and before the
                // new value is stored.
                if (laneVM.Limit != lane.Limit)
                    laneVM.LaneCapacityOverflow = _overFlowValidator.EvaluateOverflow(laneVM, lane.Limit, 0, false);
                laneVM.Limit = lane.Limit;
                laneVM.DefinitionOfDone = lane.DefinitionOfDone;
                // The detail flags are recomputed only while the lane still has a section, because
                // IsBeforeDetail reads lane.Section.AllowSubtasks.
                if (lane.Section != null)
                {
                    laneVM.IsDetail = lane.Columns.Select(lc => lc.IsDetail).Contains(true);
                    laneVM.IsBeforeDetail = lane.Section.AllowSubtasks && laneVM.IsDetail == false;
                }
            };

            return laneVM;
        }

        /// <summary>
        /// Looks up the workspace member for the current user. SingleOrDefault throws if more than
        /// one member matches.
        /// </summary>
        private void BindPersonalLimit(BoardLane lane, LaneViewModel laneVM, IVelrevioWorkspaceContext context)
        {
            var currentMember = context.MemoryContext.GetRepository<WorkspaceMember>().Find(wm => wm.UserId.Equals(context.ClientContext.CurrentUser.Id)).SingleOrDefault();
            if (currentMember != null)
            {
                var limit = lane.MemberLimits.Where(lm => lm.WorkspaceMemberId.Equals(currentMember.Id)).FirstOrDefault();
                if (limit != null)
                {
                    // When the member has a limit on this lane, PersonalLimitSetter is bound to
                    // that limit's value and the method returns. In every other case the setter
                    // falls back to 0.
                    ExpressionHelper.Bind(() => laneVM.PersonalLimitSetter, () => limit.Limit, laneVM, limit);
                    return;
                }
            }
            laneVM.PersonalLimitSetter = 0;
        }

        /// <summary>
        /// Builds a column view model that carries only Id and IsQueue, with IsSeparator set to
        /// false.
        /// </summary>
        private ColumnViewModel BuildColumnViewModel(BoardColumn column)
        {
            var columnVM = new ColumnViewModel();
            columnVM.Id = column.Id;
            columnVM.IsQueue = column.IsQueue;
            columnVM.IsSeparator = false;

            return columnVM;
        }

        public RowViewModel BuildRowViewModel(BoardRow row, BoardViewModel boardVM)
        {
            var rowVM = new RowViewModel { Id = row.Id };

            // Each row property is bound by ExpressionHelper.Bind to the matching view-model
            // property, with the row as its source.
            ExpressionHelper.Bind(() => rowVM.Name, () => row.Name, rowVM, row);
            ExpressionHelper.Bind(() => rowVM.IsHidden, () => row.IsHidden, rowVM, row);
            ExpressionHelper.Bind(() => rowVM.StartDateSetter, () => row.StartDate, rowVM, row);
            ExpressionHelper.Bind(() => rowVM.EndDateSetter, () => row.EndDate, rowVM, row);
            ExpressionHelper.Bind(() => rowVM.Order, () => row.Order, rowVM, row);
            ExpressionHelper.Bind(() => rowVM.LimitSetter, () => row.Limit, rowVM, row);
            ExpressionHelper.Bind(() => rowVM.IsIntegrated, () => boardVM.IsIntegrated, rowVM, boardVM);

            // Overflow for the row is evaluated now and again whenever row.Limit changes.
            ExpressionHelper.Monitor(() => row.Limit, o => _overFlowValidator.RowLimitChanged(rowVM, row));
            _overFlowValidator.RowLimitChanged(rowVM, row);

            // Binding to the board's Sections gives every row one row-section per board section,
            // in the same order.
            rowVM.Sections.BindCollection(boardVM.Sections, s => BuildRowSectionViewModel(row, rowVM, s));

            rowVM.InsertRowCommand = new DelegateCommand<object>(o => ExecuteInsertRow(rowVM), o => CanExecuteAddRow(rowVM));

            rowVM.RenameCommand = new DelegateCommand<string>(s => ExecuteRenameRow(rowVM, s), s => CanExecuteRenameRow(rowVM, s));

            rowVM.DeleteCommand = new DelegateCommand<object>(o => ExecuteDeleteRow(rowVM), o => CanExecuteDeleteRow(rowVM));

            rowVM.HideRowCommand = new DelegateCommand<object>(o => ExecuteHideRow(rowVM));

            // Editing is enabled under the same rule as renaming, checked with an empty name.
            rowVM.EditCommand = new DelegateCommand<object>(o => rowVM.EditRequest.Raise(null), o => CanExecuteRenameRow(rowVM, string.Empty));

            rowVM.ChangeLimitCommand = new DelegateCommand<object>(g => ExecuteShowRowLimitsCommand(rowVM));

            rowVM.ArchiveRowTasksCommand = new DelegateCommand<object>(r => ExecuteArchiveRowTasksCommand(rowVM));

            // Changes to start date, end date or limit raised by the view model are passed to
            // UpdateRow with the sending view model.
            rowVM.StartDateChangedEvent += (o, e) => UpdateRow(o);
            rowVM.EndDateChangedEvent += (o, e) => UpdateRow(o);
            rowVM.LimitChanged += (o, e) => UpdateRow(o);

            var data = new CanUpdateRowEventArgs
            {
                BoardId = _board.Id,
                RowId = row.Id
            };

            // Subscribers set data.Result during Publish. When it comes back false, both date
            // pickers are disabled.
            _eventAggregator.GetEvent<CanUpdateRowEvent>().Publish(data);

            if (data.Result == false)
            {
                rowVM.IsStartDatePickerEnabled = false;
                rowVM.IsEndDatePickerEnabled = false;
            }

            //This check should be last in the methods inside this BuilderRow
            CheckForPendingRowDragsAndDrops(row.Id);

            return rowVM;
        }

        public RowSectionViewModel BuildRowSectionViewModel(BoardRow row, RowViewModel rowVM, SectionViewModel sectionVM)
        {
            var rowSectionViewModel = new RowSectionViewModel();

            // Keeps only the section rows of this row whose SectionId matches the section view
            // model's Id.
            rowSectionViewModel.SectionRows.BindCollection(row.OrderedSectionRows, sr => sr.SectionId.Equals(sectionVM.Id), r => BuildSectionRowViewModel(r, sectionVM));

            return rowSectionViewModel;
        }

        public SectionRowViewModel BuildSectionRowViewModel(BoardSectionRow row, SectionViewModel sectionVM)
        {
            // section == > Design | implementation | QA
            //section row => high priority| normal| low
            //section lane => [list of lanes for section normal]  analysis | in progress| Done
            var sectionRowVM = new SectionRowViewModel();
            // Gives this section row one lane view model per lane of the section, and follows
            // later changes to the section's lanes.
            sectionRowVM.Lanes.BindCollection(sectionVM.Lanes, l => BuildSectionRowLaneViewModel(row, l));
            return sectionRowVM;
        }

        public SectionRowLaneViewModel BuildSectionRowLaneViewModel(BoardSectionRow row, LaneViewModel laneVM)
        {
            //section row ' normal  ==> section row lane and then columns
            var srlVM = new SectionRowLaneViewModel
            {
                LaneName = laneVM.Name
            };

            // New tasks go into the lane's first column. When the lane has no columns, null is
            // passed.
            srlVM.AddTaskCommand = new DelegateCommand(() => ExecuteAddTask(srlVM.Columns.FirstOrDefault()));

            srlVM.ArrangeTasks = new DelegateCommand(() => ExecuteArrangeTasksInLane(laneVM));

            ExpressionHelper.Bind(() => srlVM.LaneName, () => laneVM.Name, srlVM, laneVM);
            ExpressionHelper.Bind(() => srlVM.IsDetailsLane, () => laneVM.IsDetail, srlVM, laneVM);
            // Each column view model receives the lane's IsDetail value as it stands at the moment
            // that column is built.
            srlVM.Columns.BindCollection(laneVM.Columns, c => BuildSectionRowColumnViewModel(row, c, laneVM.IsDetail));

            return srlVM;
        }
    }
}
