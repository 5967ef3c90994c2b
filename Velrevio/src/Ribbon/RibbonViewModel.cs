/*
 * Holds the state a ribbon view binds to: flags that show, enable or check its parts, the search
 * box text and results, and ICommand slots for the ribbon's actions. The class builds no commands
 * and computes no state itself; an owner assigns each command and flag through the setters. Each
 * notifying setter stores the value and calls OnPropertyChanged with the property's name only when
 * the value differs from the stored one. SearchText also fires the public SearchTextChanged
 * delegate so an owner can react to typing. ShowOnlyMyTasks lives in the user settings and is kept
 * in step across the program through an event aggregator handed in by Initialize.
 */
namespace Velrevio.Ribbon
{
    using Velrevio.Common;
    using Velrevio.Common.Events;
    using Velrevio.Nui;
    using Microsoft.Practices.Prism.Events;
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    /// <summary>
    /// A new instance has board mode and the ribbon visible, every other flag false, every command
    /// and SearchResults null and SearchText empty; ShowOnlyMyTasks cannot be changed through it
    /// until Initialize has supplied the event aggregator.
    /// </summary>
    public class RibbonViewModel : ViewModel
    {
        /// <summary>
        /// Starts true, unlike most flags here, so bindings read true before anything is assigned;
        /// assigning true first raises no notification because of the setter's equality check.
        /// </summary>
        private Boolean _IsBoardMode = true;
        private Boolean _IsRibbonVisible = true;
        /// <summary>
        /// Assigned only by Initialize and stays null until then; ShowOnlyMyTasks publishes through
        /// it.
        /// </summary>
        private IEventAggregator _EventAggregator;
        private Boolean _IsEnabled;
        private ICommand _DeactivateViewsCommand;
        private Boolean _IsConfigurationAccessable;
        private ICommand _CloseWorkspaceCommand;
        private ICommand _ExitCommand;
        private ICommand _SelectScopeCommand;
        private ICommand _UndoCommand;
        private ICommand _RedoCommand;
        private ICommand _ToggleBoard;
        private ICommand _CopyLinkCommand;
        private ICommand _ToggleList;
        private Boolean _ShowUnassignButton;
        private Boolean _WorkspaceOpened;
        private ICommand _FitToScreenCommand;
        private ICommand _ZoomToNormalSizeCommand;
        private ICommand _FitToWidthCommand;
        private ICommand _SynchronizeBoardCommand;
        private ICommand _CancelSynchronizationCommand;
        private ICommand _OpenBoardLogCommand;
        private ICommand _OpenArchiveCommand;
        private Boolean _IsBoardIntegrated;
        /// <summary>
        /// Separate flags for the synchronize and cancel buttons; nothing in this class ties one to
        /// the other, so each has to be set on its own when synchronization starts or ends.
        /// </summary>
        private Boolean _IsCancelSyncVisible, _IsSyncVisible;
        private Boolean _IsBoardWithGoals;
        /// <summary>
        /// A public delegate field rather than an event; the SearchText setter invokes it with a
        /// null sender and EventArgs.Empty after storing the new text, so a handler that reads
        /// SearchText already sees the new value.
        /// </summary>
        public EventHandler SearchTextChanged;
        /// <summary>
        /// Starts as the empty string rather than null, so assigning "" changes nothing, while
        /// assigning null counts as a change and fires SearchTextChanged.
        /// </summary>
        private String _SearchText = "";
        /// <summary>
        /// Null until the owner assigns a collection; adding or removing items in the same
        /// collection raises that collection's own CollectionChanged but not a SearchResults
        /// notification, which fires only when a different instance is assigned.
        /// </summary>
        private ObservableCollection<Guid> _SearchResults;
        private String _SearchResultsText;
        private ICommand _ShowPreviuosSearchResultCommand;
        private ICommand _ShowNextSearchResultCommand;
        private Int32 _SelectedSearchResult;
        private ICommand _ResetSearchBoxCommand;
        private Boolean _IsSearchBoxEnabled;
        private Boolean _ShowSuggestions = false;
        private ICommand _ToggleDaylogCommand;
        private ICommand _ToggleMyTasksCommand;
        private ICommand _ToggleTeamCommand;
        private ICommand _ToggleDashboardCommand;
        private ICommand _ToggleCategoriesCommand;
        /// <summary>
        /// Check states for five toggle buttons; all start false, so every toggle is unchecked
        /// until the owner sets it.
        /// </summary>
        private Boolean _IsDaylogChecked, _IsMyTasksChecked, _IsTeamChecked, _IsDashboardChecked,
            _IsCategoriesChecked;
        private ICommand _ExportCommand;
        private ICommand _ImportCommand;

        public Boolean IsEnabled
        {
            get
            {
                return this._IsEnabled;
            }

            // Every notifying setter in this class follows this shape: compare, and only on a
            // change store the value and pass the exact property name to OnPropertyChanged.
            // Assigning the same value twice raises one notification, not two, and a misspelt name
            // string would leave bindings showing the old value.
            set
            {
                if (this._IsEnabled != value)
                {
                    this._IsEnabled = value;
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }

        public Boolean IsBoardMode
        {
            get
            {
                return this._IsBoardMode;
            }

            set
            {
                if (this._IsBoardMode != value)
                {
                    this._IsBoardMode = value;
                    this.OnPropertyChanged("IsBoardMode");
                }
            }
        }

        public Boolean IsRibbonVisible
        {
            get
            {
                return this._IsRibbonVisible;
            }

            set
            {
                if (this._IsRibbonVisible != value)
                {
                    this._IsRibbonVisible = value;
                    this.OnPropertyChanged("IsRibbonVisible");
                }
            }
        }

        public ICommand DeactivateViewsCommand
        {
            get
            {
                return this._DeactivateViewsCommand;
            }

            set
            {
                // Commands are compared by reference, so reassigning the same command object is
                // ignored, while a new object wrapping the same action is treated as a change and
                // notifies.
                if (this._DeactivateViewsCommand != value)
                {
                    this._DeactivateViewsCommand = value;
                    this.OnPropertyChanged("DeactivateViewsCommand");
                }
            }
        }

        /// <summary>
        /// The public name keeps the spelling IsConfigurationAccessable and the notification string
        /// matches it exactly; renaming one without the other, or without the bindings that use it,
        /// stops updates from reaching the view.
        /// </summary>
        public Boolean IsConfigurationAccessable
        {
            get
            {
                return this._IsConfigurationAccessable;
            }

            set
            {
                if (this._IsConfigurationAccessable != value)
                {
                    this._IsConfigurationAccessable = value;
                    this.OnPropertyChanged("IsConfigurationAccessable");
                }
            }
        }

        public ICommand CloseWorkspaceCommand
        {
            get
            {
                return this._CloseWorkspaceCommand;
            }

            set
            {
                if (this._CloseWorkspaceCommand != value)
                {
                    this._CloseWorkspaceCommand = value;
                    this.OnPropertyChanged("CloseWorkspaceCommand");
                }
            }
        }

        public ICommand ExitCommand
        {
            get
            {
                return this._ExitCommand;
            }

            set
            {
                if (this._ExitCommand != value)
                {
                    this._ExitCommand = value;
                    this.OnPropertyChanged("ExitCommand");
                }
            }
        }

        public ICommand SelectScopeCommand
        {
            get
            {
                return this._SelectScopeCommand;
            }

            set
            {
                if (this._SelectScopeCommand != value)
                {
                    this._SelectScopeCommand = value;
                    this.OnPropertyChanged("SelectScopeCommand");
                }
            }
        }

        /// <summary>
        /// Unlike the other commands this is a plain auto-property that raises no notification, so
        /// a value assigned after the view has read it is not picked up by bindings.
        /// </summary>
        public ICommand PrintBoardCommand { get; set; }

        public ICommand UndoCommand
        {
            get
            {
                return this._UndoCommand;
            }

            set
            {
                if (this._UndoCommand != value)
                {
                    this._UndoCommand = value;
                    this.OnPropertyChanged("UndoCommand");
                }
            }
        }

        public ICommand RedoCommand
        {
            get
            {
                return this._RedoCommand;
            }

            set
            {
                if (this._RedoCommand != value)
                {
                    this._RedoCommand = value;
                    this.OnPropertyChanged("RedoCommand");
                }
            }
        }

        /// <summary>
        /// Named without the Command suffix used by its neighbours; bindings must refer to
        /// ToggleBoard exactly as written, and the same holds for ToggleList.
        /// </summary>
        public ICommand ToggleBoard
        {
            get
            {
                return this._ToggleBoard;
            }

            set
            {
                if (this._ToggleBoard != value)
                {
                    this._ToggleBoard = value;
                    this.OnPropertyChanged("ToggleBoard");
                }
            }
        }

        public ICommand CopyLinkCommand
        {
            get
            {
                return this._CopyLinkCommand;
            }

            set
            {
                if (this._CopyLinkCommand != value)
                {
                    this._CopyLinkCommand = value;
                    this.OnPropertyChanged("CopyLinkCommand");
                }
            }
        }

        public ICommand ToggleList
        {
            get
            {
                return this._ToggleList;
            }

            set
            {
                if (this._ToggleList != value)
                {
                    this._ToggleList = value;
                    this.OnPropertyChanged("ToggleList");
                }
            }
        }

        public Boolean ShowUnassignButton
        {
            get
            {
                return this._ShowUnassignButton;
            }

            set
            {
                if (this._ShowUnassignButton != value)
                {
                    this._ShowUnassignButton = value;
                    this.OnPropertyChanged("ShowUnassignButton");
                }
            }
        }

        /// <summary>
        /// Starts false; like the other flags it only records what the owner assigns and does not
        /// change any command here.
        /// </summary>
        public Boolean WorkspaceOpened
        {
            get
            {
                return this._WorkspaceOpened;
            }

            set
            {
                if (this._WorkspaceOpened != value)
                {
                    this._WorkspaceOpened = value;
                    this.OnPropertyChanged("WorkspaceOpened");
                }
            }
        }

        public ICommand FitToScreenCommand
        {
            get
            {
                return this._FitToScreenCommand;
            }

            set
            {
                if (this._FitToScreenCommand != value)
                {
                    this._FitToScreenCommand = value;
                    this.OnPropertyChanged("FitToScreenCommand");
                }
            }
        }

        public ICommand ZoomToNormalSizeCommand
        {
            get
            {
                return this._ZoomToNormalSizeCommand;
            }

            set
            {
                if (this._ZoomToNormalSizeCommand != value)
                {
                    this._ZoomToNormalSizeCommand = value;
                    this.OnPropertyChanged("ZoomToNormalSizeCommand");
                }
            }
        }

        public ICommand FitToWidthCommand
        {
            get
            {
                return this._FitToWidthCommand;
            }

            set
            {
                if (this._FitToWidthCommand != value)
                {
                    this._FitToWidthCommand = value;
                    this.OnPropertyChanged("FitToWidthCommand");
                }
            }
        }

        public ICommand SynchronizeBoardCommand
        {
            get
            {
                return this._SynchronizeBoardCommand;
            }

            set
            {
                // Reference comparison as with the other commands; assigning null over a set
                // command is a change and notifies, leaving the bound button with no command.
                if (this._SynchronizeBoardCommand != value)
                {
                    this._SynchronizeBoardCommand = value;
                    this.OnPropertyChanged("SynchronizeBoardCommand");
                }
            }
        }

        public ICommand CancelSynchronizationCommand
        {
            get
            {
                return this._CancelSynchronizationCommand;
            }

            set
            {
                if (this._CancelSynchronizationCommand != value)
                {
                    this._CancelSynchronizationCommand = value;
                    this.OnPropertyChanged("CancelSynchronizationCommand");
                }
            }
        }

        public ICommand OpenBoardLogCommand
        {
            get
            {
                return this._OpenBoardLogCommand;
            }

            set
            {
                if (this._OpenBoardLogCommand != value)
                {
                    this._OpenBoardLogCommand = value;
                    this.OnPropertyChanged("OpenBoardLogCommand");
                }
            }
        }

        public ICommand OpenArchiveCommand
        {
            get
            {
                return this._OpenArchiveCommand;
            }

            set
            {
                if (this._OpenArchiveCommand != value)
                {
                    this._OpenArchiveCommand = value;
                    this.OnPropertyChanged("OpenArchiveCommand");
                }
            }
        }

        public Boolean IsBoardIntegrated
        {
            get
            {
                return this._IsBoardIntegrated;
            }

            set
            {
                if (this._IsBoardIntegrated != value)
                {
                    this._IsBoardIntegrated = value;
                    this.OnPropertyChanged("IsBoardIntegrated");
                }
            }
        }

        public Boolean IsCancelSyncVisible
        {
            get
            {
                return this._IsCancelSyncVisible;
            }

            set
            {
                if (this._IsCancelSyncVisible != value)
                {
                    this._IsCancelSyncVisible = value;
                    this.OnPropertyChanged("IsCancelSyncVisible");
                }
            }
        }

        public Boolean IsSyncVisible
        {
            get
            {
                return this._IsSyncVisible;
            }

            set
            {
                if (this._IsSyncVisible != value)
                {
                    this._IsSyncVisible = value;
                    this.OnPropertyChanged("IsSyncVisible");
                }
            }
        }

        public Boolean IsBoardWithGoals
        {
            get
            {
                return this._IsBoardWithGoals;
            }

            set
            {
                if (this._IsBoardWithGoals != value)
                {
                    this._IsBoardWithGoals = value;
                    this.OnPropertyChanged("IsBoardWithGoals");
                }
            }
        }

        /// <summary>
        /// Besides the usual notification, a changed value also runs the SearchTextChanged
        /// delegate, which is how the owner learns about typing.
        /// </summary>
        public String SearchText
        {
            get
            {
                return this._SearchText;
            }

            set
            {
                // String != compares contents ordinally, so changing only letter case, for example
                // "task" to "Task", counts as a change and runs the handler.
                if (this._SearchText != value)
                {
                    this._SearchText = value;
                    // The delegate is null until an owner attaches a handler; without one only the
                    // property notification is raised.
                    if (this.SearchTextChanged != null)
                    {
                        // The sender passed is null, not this view model, so a handler cannot use
                        // the sender to find the ribbon it came from.
                        this.SearchTextChanged(null, EventArgs.Empty);
                    }

                    // Raised after the delegate has returned, so anything the handler changes
                    // synchronously is already in place when bindings refresh SearchText.
                    this.OnPropertyChanged("SearchText");
                }
            }
        }

        public ObservableCollection<Guid> SearchResults
        {
            get
            {
                return this._SearchResults;
            }

            set
            {
                if (this._SearchResults != value)
                {
                    this._SearchResults = value;
                    this.OnPropertyChanged("SearchResults");
                }
            }
        }

        /// <summary>
        /// Only a display string: nothing here derives it from SearchResults or
        /// SelectedSearchResult, so it keeps its last value until assigned again.
        /// </summary>
        public String SearchResultsText
        {
            get
            {
                return this._SearchResultsText;
            }

            set
            {
                if (this._SearchResultsText != value)
                {
                    this._SearchResultsText = value;
                    this.OnPropertyChanged("SearchResultsText");
                }
            }
        }

        /// <summary>
        /// The spelling Previuos is part of the public name and of the notification string;
        /// bindings must use it as spelled.
        /// </summary>
        public ICommand ShowPreviuosSearchResultCommand
        {
            get
            {
                return this._ShowPreviuosSearchResultCommand;
            }

            set
            {
                if (this._ShowPreviuosSearchResultCommand != value)
                {
                    this._ShowPreviuosSearchResultCommand = value;
                    this.OnPropertyChanged("ShowPreviuosSearchResultCommand");
                }
            }
        }

        public ICommand ShowNextSearchResultCommand
        {
            get
            {
                return this._ShowNextSearchResultCommand;
            }

            set
            {
                if (this._ShowNextSearchResultCommand != value)
                {
                    this._ShowNextSearchResultCommand = value;
                    this.OnPropertyChanged("ShowNextSearchResultCommand");
                }
            }
        }

        /// <summary>
        /// Starts at 0 and is not checked against SearchResults: negative values or values past the
        /// collection's count are stored and announced as given.
        /// </summary>
        public Int32 SelectedSearchResult
        {
            get
            {
                return this._SelectedSearchResult;
            }

            set
            {
                if (this._SelectedSearchResult != value)
                {
                    this._SelectedSearchResult = value;
                    this.OnPropertyChanged("SelectedSearchResult");
                }
            }
        }

        public ICommand ResetSearchBoxCommand
        {
            get
            {
                return this._ResetSearchBoxCommand;
            }

            set
            {
                if (this._ResetSearchBoxCommand != value)
                {
                    this._ResetSearchBoxCommand = value;
                    this.OnPropertyChanged("ResetSearchBoxCommand");
                }
            }
        }

        /// <summary>
        /// Starts false, so bindings read a disabled search box until the owner sets it to true.
        /// </summary>
        public Boolean IsSearchBoxEnabled
        {
            get
            {
                return this._IsSearchBoxEnabled;
            }

            set
            {
                if (this._IsSearchBoxEnabled != value)
                {
                    this._IsSearchBoxEnabled = value;
                    this.OnPropertyChanged("IsSearchBoxEnabled");
                }
            }
        }

        public Boolean ShowSuggestions
        {
            get
            {
                return this._ShowSuggestions;
            }

            set
            {
                if (this._ShowSuggestions != value)
                {
                    this._ShowSuggestions = value;
                    this.OnPropertyChanged("ShowSuggestions");
                }
            }
        }

        /// <summary>
        /// The five toggle commands pair by name with the IsDaylogChecked, IsMyTasksChecked,
        /// IsTeamChecked, IsDashboardChecked and IsCategoriesChecked flags below; nothing in this
        /// class links a command to its flag, so each pair is stored and notified independently.
        /// </summary>
        public ICommand ToggleDaylogCommand
        {
            get
            {
                return this._ToggleDaylogCommand;
            }

            set
            {
                if(this._ToggleDaylogCommand != value)
                {
                    this._ToggleDaylogCommand = value;
                    this.OnPropertyChanged("ToggleDaylogCommand");
                }
            }
        }

        public ICommand ToggleMyTasksCommand
        {
            get
            {
                return this._ToggleMyTasksCommand;
            }

            set
            {
                if(this._ToggleMyTasksCommand != value)
                {
                    this._ToggleMyTasksCommand = value;
                    this.OnPropertyChanged("ToggleMyTasksCommand");
                }
            }
        }

        public ICommand ToggleTeamCommand
        {
            get
            {
                return this._ToggleTeamCommand;
            }

            set
            {
                if(this._ToggleTeamCommand != value)
                {
                    this._ToggleTeamCommand = value;
                    this.OnPropertyChanged("ToggleTeamCommand");
                }
            }
        }

        public ICommand ToggleDashboardCommand
        {
            get
            {
                return this._ToggleDashboardCommand;
            }

            set
            {
                if(this._ToggleDashboardCommand != value)
                {
                    this._ToggleDashboardCommand = value;
                    this.OnPropertyChanged("ToggleDashboardCommand");
                }
            }
        }

        public ICommand ToggleCategoriesCommand
        {
            get
            {
                return this._ToggleCategoriesCommand;
            }

            set
            {
                if(this._ToggleCategoriesCommand != value)
                {
                    this._ToggleCategoriesCommand = value;
                    this.OnPropertyChanged("ToggleCategoriesCommand");
                }
            }
        }

        /// <summary>
        /// Holds only the checked state that is assigned; running ToggleDaylogCommand does not
        /// change it from inside this class.
        /// </summary>
        public Boolean IsDaylogChecked  
        {
            get
            {
                return this._IsDaylogChecked;
            }

            set
            {
                if(this._IsDaylogChecked != value)
                {
                    this._IsDaylogChecked = value;
                    this.OnPropertyChanged("IsDaylogChecked");
                }
            }
        }

        public Boolean IsMyTasksChecked
        {
            get
            {
                return this._IsMyTasksChecked;
            }

            set
            {
                if (this._IsMyTasksChecked != value)
                {
                    this._IsMyTasksChecked = value;
                    this.OnPropertyChanged("IsMyTasksChecked");
                }
            }
        }

        public Boolean IsTeamChecked
        {
            get
            {
                return this._IsTeamChecked;
            }

            set
            {
                if (this._IsTeamChecked != value)
                {
                    this._IsTeamChecked = value;
                    this.OnPropertyChanged("IsTeamChecked");
                }
            }
        }

        public Boolean IsDashboardChecked
        {
            get
            {
                return this._IsDashboardChecked;
            }

            set
            {
                if (this._IsDashboardChecked != value)
                {
                    this._IsDashboardChecked = value;
                    this.OnPropertyChanged("IsDashboardChecked");
                }
            }
        }

        public Boolean IsCategoriesChecked
        {
            get
            {
                return this._IsCategoriesChecked;
            }

            set
            {
                if (this._IsCategoriesChecked != value)
                {
                    this._IsCategoriesChecked = value;
                    this.OnPropertyChanged("IsCategoriesChecked");
                }
            }
        }

        /// <summary>
        /// Export and import follow the same reference-equality, notify-on-change rule as the other
        /// commands; both are null until assigned.
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                return _ExportCommand;
            }
            set
            {
                if (this._ExportCommand != value)
                {
                    this._ExportCommand = value;
                    this.OnPropertyChanged("ExportCommand");
                }
            }
        }

        public ICommand ImportCommand
        {
            get
            {
                return _ImportCommand;
            }
            set
            {
                if (this._ImportCommand != value)
                {
                    this._ImportCommand = value;
                    this.OnPropertyChanged("ImportCommand");
                }
            }
        }

        /// <summary>
        /// Has no backing field: both accessors go through
        /// Common.Utils.UserSettings.ShowOnlyMyTasks, so every instance reads the same stored
        /// value, and bindings refresh when this setter runs or when the
        /// ShowOnlyMyTasksSettingChanged event reaches a subscribed instance.
        /// </summary>
        public Boolean ShowOnlyMyTasks      // pulls from a persistence mechanism
        {
            get
            {
                return Common.Utils.UserSettings.ShowOnlyMyTasks;
            }
            set
            {
                // Comparing with the stored setting rather than a local copy means a value already
                // written there by other code is treated as unchanged, and nothing is raised or
                // published.
                if (Common.Utils.UserSettings.ShowOnlyMyTasks != value)
                {
                    Common.Utils.UserSettings.ShowOnlyMyTasks = value;
                    // The setting is written before this notification and before the publish, so
                    // any subscriber that reads UserSettings sees the new value.
                    this.OnPropertyChanged("ShowOnlyMyTasks");
                    // Needs Initialize to have run; until then _EventAggregator is null, and this
                    // line throws after the setting has already been saved. This instance also
                    // receives its own publish through the subscription made in Initialize, so
                    // ShowOnlyMyTasks is raised a second time.
                    _EventAggregator.GetEvent<ShowOnlyMyTasksSettingChanged>().Publish(value);
                }
            }
        }

        /// <summary>
        /// Call once before ShowOnlyMyTasks is changed through this instance; each further call
        /// adds another subscription, so every publish would then raise the notification once more
        /// per call.
        /// </summary>
        public void Initialize(IEventAggregator eventAggregator)
        {
            _EventAggregator = eventAggregator;
            // The handler ignores the published value and only re-raises ShowOnlyMyTasks, so
            // bindings re-read UserSettings whenever any publisher changes the setting.
            _EventAggregator.GetEvent<ShowOnlyMyTasksSettingChanged>().Subscribe(b => this.OnPropertyChanged("ShowOnlyMyTasks"));
        }
    }
}
