/*
 * Holds the editable settings of one board for the configure view and keeps bound controls in step
 * through property change notifications. Many settings have two or three properties over one
 * backing field. The plain property calls FireUpdateRequested. The Model variant only notifies
 * when the value differs. The Setter variant notifies on every assignment, even with an unchanged
 * value. Only Name and ShowGoals also set HasChanges. The auto-sync interval works differently: it
 * is written to user settings keyed by the workspace URL and published through the event
 * aggregator, and IsAutoSyncEnabled reads the stored setting rather than the field. Commands are
 * assigned from outside and only stored and announced here.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Nui.Behaviors;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;


namespace Velrevio.Ribbon.Configure
{
    public class BoardViewModel : BaseStructureViewModel, ISelectableMember
    {

        #region Private Fields

        /// <summary>
        /// May be null; both places that publish AutoSyncDelayChangedEvent check for null first.
        /// </summary>
        private IEventAggregator _EventAggregator;
        /// <summary>
        /// Key under which the auto-sync interval is read from and written to user settings; it is
        /// assigned only in the constructor.
        /// </summary>
        private string _WorkspaceUrl;

        Guid _Id;
        ICommand _OpenBurndownDataManager;
        string _Name;
        /// <summary>
        /// Local copy of the interval in minutes. Nothing here loads it from user settings, so on a
        /// new instance it is 0 whatever the stored setting holds.
        /// </summary>
        int _AutoSyncMinutes;
        bool _ShowGoals;
        bool _HasChanges;
        /// <summary>
        /// Starts as an empty collection, so ClearHandlers can iterate it before any sections are
        /// assigned.
        /// </summary>
        ObservableCollection<SectionViewModel> _Sections = new ObservableCollection<SectionViewModel>();
        object _SelectedStructureItem;
        ICommand _DeleteBoardCommand;
        ICommand _AddSectionCommand;
        ICommand _SaveAsTemplateCommand;
        ICommand _InsertBoardCommand;
        ListDropCommand _DropSectionCommand;
        ICommand _RemoveBoard;
        ICommand _RenameCommand;
        bool _AlowOverFlow;
        ICommand _ChangeAllowOverFlowStatusCommand;
        bool _IsIntegration;
        ICommand _EditIntegrationCommand;
        bool _AreRowsTimebound;
        bool _CountSubTasks;
        bool _DisableHtmlInDescription;
        bool _AutoClearEstimations;
        bool _IsSharedScope;
        bool _AllowChangeParent;
        bool _ShowWeekendsInBurndowns;
        bool _AutoCollapseTasks;
        ICommand _ShowRowsWithDatesCommand;
        bool _StoryComplexityCheckboxStatus;
        bool _StoryHoursCheckboxStatus;
        bool _TaskComplexityCheckboxStatus;
        bool _TaskHoursCheckboxStatus;
        EstimateUnitsFlags _EstimationUnits;
        ICommand _ChangeEstimationUnitsFlagCommand;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Neither argument is checked. A null aggregator only skips the auto-sync publishes, and
        /// the URL is passed as-is to the settings calls.
        /// </summary>
        public BoardViewModel(IEventAggregator eventAggregator, string workspaceUrl) 
        {
            this._EventAggregator = eventAggregator;
            _WorkspaceUrl = workspaceUrl;
        }

        #endregion Constructors

        #region Public Properties

        public Guid Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }


        public ICommand OpenBurndownDataManager
        {
            get { return _OpenBurndownDataManager; }
            set
            {
                if (_OpenBurndownDataManager != value)
                {
                    _OpenBurndownDataManager = value;
                    OnPropertyChanged("OpenBurndownDataManager");
                }
            }
        }
        public string Name
        {
            get { return _Name; }
            set
            {
                // Strings compare by value here, so assigning an equal string does nothing.
                if (_Name != value)
                {
                    
                    _Name = value;
                    // FireUpdateRequested runs before the change notification and HasChanges is
                    // set last, so any edit through this property marks the board as changed.
                    FireUpdateRequested();
                    OnPropertyChanged("Name");
                    HasChanges = true;
                }
            }
        }
        /// <summary>
        /// Writes the same field as Name and notifies under Name, so bindings to Name refresh. It
        /// calls neither FireUpdateRequested nor HasChanges, so assignments made this way leave the
        /// board unmarked.
        /// </summary>
        public string NameModel
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        public bool IsAutoSyncEnabled
        {
            get
            {
                // Reads the stored setting for this workspace, not _AutoSyncMinutes, so it reports
                // true for any stored interval above 0 even while the field is still 0.
                return Velrevio.Common.Utils.UserSettings.GetAutoSyncForBoard(_WorkspaceUrl) > 0;
            }
            set
            {
                // Turning on asks for a 5-minute interval through AutoSyncMinutes, which stores
                // and publishes it only when the field does not already hold 5.
                if (value)
                    AutoSyncMinutes = 5;
                else
                {
                    AutoSyncMinutes = 0;
                    // The stored value can still be on while the field was already 0.
                    if (IsAutoSyncEnabled)
                    {
                        // Example: a new instance has the field at 0 while the setting holds 10,
                        // so AutoSyncMinutes = 0 above does nothing and 0 is written and published
                        // here directly. When the field was nonzero, the setter already stored 0,
                        // so this block is skipped.
                        Velrevio.Common.Utils.UserSettings.SetAutoSyncForBoard(_WorkspaceUrl, 0);
                        if (_EventAggregator != null)
                            _EventAggregator.GetEvent<AutoSyncDelayChangedEvent>().Publish(0);
                    }
                }

                // Raised in both branches, because the AutoSyncMinutes setter notifies
                // IsAutoSyncEnabled only when the new value is 0.
                OnPropertyChanged("IsAutoSyncEnabled");
            }
        }

        public int AutoSyncMinutes
        {
            get { return _AutoSyncMinutes; }
            set
            {
                // A negative value throws before any field, setting or event changes. A value of 0
                // means auto-sync is off.
                if (value < 0)
                    throw new ArgumentOutOfRangeException();
                if (_AutoSyncMinutes != value)
                {
                    _AutoSyncMinutes = value;

                    // Stored before IsAutoSyncEnabled is notified, since that property's getter
                    // reads the setting, not the field.
                    Velrevio.Common.Utils.UserSettings.SetAutoSyncForBoard(_WorkspaceUrl, value);

                    if (value == 0)
                        this.OnPropertyChanged("IsAutoSyncEnabled");

                    // Subscribers receive the new interval in minutes, which is 0 when auto-sync
                    // was turned off.
                    if (_EventAggregator != null)
                        _EventAggregator.GetEvent<AutoSyncDelayChangedEvent>().Publish(value);

                    OnPropertyChanged("AutoSyncMinutes");
                }
            }
        }
        public bool ShowGoals
        {
            get { return _ShowGoals; }
            set
            {
                if (_ShowGoals != value)
                {
                    _ShowGoals = value;
                    // Same order as Name: FireUpdateRequested, then the notification, then
                    // HasChanges is set to true.
                    FireUpdateRequested();
                    OnPropertyChanged("ShowGoals");
                    HasChanges = true;
                }
            }
        }
        /// <summary>
        /// Same field as ShowGoals and notifies under ShowGoals, but skips FireUpdateRequested and
        /// HasChanges.
        /// </summary>
        public bool ShowGoalsModel
        {
            get { return _ShowGoals; }
            set
            {
                if (_ShowGoals != value)
                {
                    _ShowGoals = value;
                    OnPropertyChanged("ShowGoals");
                }
            }
        }
        /// <summary>
        /// Only the Name and ShowGoals setters set this to true, and nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool HasChanges
        {
            get { return _HasChanges; }
            set
            {
                if (_HasChanges != value)
                {
                    
                    _HasChanges = value;
                    OnPropertyChanged("HasChanges");
                }
            }
        }
        /// <summary>
        /// Raises Sections only when a different collection instance is assigned. Adding or
        /// removing items in the current instance is reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<SectionViewModel> Sections
        {
            get { return _Sections; }
            set
            {
                if (_Sections != value)
                {
                    _Sections = value;
                    OnPropertyChanged("Sections");
                }
            }
        }
        /// <summary>
        /// Compared by reference, so assigning an equal but distinct object still counts as a
        /// change.
        /// </summary>
        public object SelectedStructureItem
        {
            get { return _SelectedStructureItem; }
            set
            {
                if (_SelectedStructureItem != value)
                {
                    _SelectedStructureItem = value;
                    OnPropertyChanged("SelectedStructureItem");
                }
            }
        }
        /// <summary>
        /// Commands are supplied from outside. This class never creates or runs them; it only
        /// stores them and raises the notification when a different instance is assigned.
        /// </summary>
        public ICommand DeleteBoardCommand
        {
            get { return _DeleteBoardCommand; }
            set
            {
                if (_DeleteBoardCommand != value)
                {
                    _DeleteBoardCommand = value;
                    OnPropertyChanged("DeleteBoardCommand");
                }
            }
        }
        public ICommand AddSectionCommand
        {
            get { return _AddSectionCommand; }
            set
            {
                if (_AddSectionCommand != value)
                {
                    _AddSectionCommand = value;
                    OnPropertyChanged("AddSectionCommand");
                }
            }
        }
        public ICommand SaveAsTemplateCommand
        {
            get { return _SaveAsTemplateCommand; }
            set
            {
                if (_SaveAsTemplateCommand != value)
                {
                    _SaveAsTemplateCommand = value;
                    OnPropertyChanged("SaveAsTemplateCommand");
                }
            }
        }
        public ICommand InsertBoardCommand
        {
            get { return _InsertBoardCommand; }
            set
            {
                if (_InsertBoardCommand != value)
                {
                    _InsertBoardCommand = value;
                    OnPropertyChanged("InsertBoardCommand");
                }
            }
        }
        /// <summary>
        /// Typed as ListDropCommand rather than ICommand, so only that type can be assigned.
        /// </summary>
        public ListDropCommand DropSectionCommand
        {
            get { return _DropSectionCommand; }
            set
            {
                if (_DropSectionCommand != value)
                {
                    _DropSectionCommand = value;
                    OnPropertyChanged("DropSectionCommand");
                }
            }
        }
        public ICommand RemoveBoard
        {
            get { return _RemoveBoard; }
            set
            {
                if (_RemoveBoard != value)
                {
                    _RemoveBoard = value;
                    OnPropertyChanged("RemoveBoard");
                }
            }
        }
        public ICommand RenameCommand
        {
            get { return _RenameCommand; }
            set
            {
                if (_RenameCommand != value)
                {
                    _RenameCommand = value;
                    OnPropertyChanged("RenameCommand");
                }
            }
        }
        /// <summary>
        /// Unlike Name and ShowGoals, this setter and the other FireUpdateRequested setters below
        /// leave HasChanges untouched.
        /// </summary>
        public bool AlowOverFlow
        {
            get { return _AlowOverFlow; }
            set
            {
                if (_AlowOverFlow != value)
                {
                    _AlowOverFlow = value;
                    FireUpdateRequested();
                    OnPropertyChanged("AlowOverFlow");
                }
            }
        }
        /// <summary>
        /// Notifies under AlowOverFlow, so bindings to the plain property refresh, but never calls
        /// FireUpdateRequested.
        /// </summary>
        public bool AlowOverFlowModel
        {
            get { return _AlowOverFlow; }
            set
            {
                if (_AlowOverFlow != value)
                {
                    _AlowOverFlow = value;
                    OnPropertyChanged("AlowOverFlow");
                }
            }
        }
        public ICommand ChangeAllowOverFlowStatusCommand
        {
            get { return _ChangeAllowOverFlowStatusCommand; }
            set
            {
                if (_ChangeAllowOverFlowStatusCommand != value)
                {
                    _ChangeAllowOverFlowStatusCommand = value;
                    OnPropertyChanged("ChangeAllowOverFlowStatusCommand");
                }
            }
        }
        /// <summary>
        /// Has no Model variant and never calls FireUpdateRequested; a change only raises the
        /// notification.
        /// </summary>
        public bool IsIntegration
        {
            get { return _IsIntegration; }
            set
            {
                if (_IsIntegration != value)
                {
                    _IsIntegration = value;
                    OnPropertyChanged("IsIntegration");
                }
            }
        }
        public ICommand EditIntegrationCommand
        {
            get { return _EditIntegrationCommand; }
            set
            {
                if (_EditIntegrationCommand != value)
                {
                    _EditIntegrationCommand = value;
                    OnPropertyChanged("EditIntegrationCommand");
                }
            }
        }
        public bool AreRowsTimebound
        {
            get { return _AreRowsTimebound; }
            set
            {
                if (_AreRowsTimebound != value)
                {
                    _AreRowsTimebound = value;
                    FireUpdateRequested();
                    OnPropertyChanged("AreRowsTimebound");
                }
            }
        }
        /// <summary>
        /// Spelled with a capital B in Bound, unlike AreRowsTimebound, so a binding path must use
        /// this exact name. It notifies under AreRowsTimebound without FireUpdateRequested.
        /// </summary>
        public bool AreRowsTimeBoundModel
        {
            get { return _AreRowsTimebound; }
            set
            {
                if (_AreRowsTimebound != value)
                {
                    _AreRowsTimebound = value;
                    OnPropertyChanged("AreRowsTimebound");
                }
            }
        }
        public bool CountSubTasks
        {
            get { return _CountSubTasks; }
            set
            {
                if (_CountSubTasks != value)
                {
                    _CountSubTasks = value;
                    FireUpdateRequested();
                    OnPropertyChanged("CountSubTasks");
                }
            }
        }
        /// <summary>
        /// Same field as CountSubTasks; notifies under that name and skips FireUpdateRequested.
        /// </summary>
        public bool CountSubTasksModel
        {
            get { return _CountSubTasks; }
            set
            {
                if (_CountSubTasks != value)
                {
                    _CountSubTasks = value;
                    OnPropertyChanged("CountSubTasks");
                }
            }
        }
        /// <summary>
        /// Has no equality check, so every assignment raises DisableHtmlInDescription, even with
        /// the same value. It never calls FireUpdateRequested.
        /// </summary>
        public bool DisableHtmlInDescriptionSetter
        {
            get { return _DisableHtmlInDescription; }
            set
            {
                _DisableHtmlInDescription = value;
                OnPropertyChanged("DisableHtmlInDescription");
            }
        }
        public bool DisableHtmlInDescription
        {
            get { return _DisableHtmlInDescription; }
            set
            {
                if (_DisableHtmlInDescription != value)
                {
                    _DisableHtmlInDescription = value;
                    FireUpdateRequested();
                    OnPropertyChanged("DisableHtmlInDescription");
                }
            }
        }
        /// <summary>
        /// Only this property calls FireUpdateRequested for _AutoClearEstimations;
        /// AutoClearEstimationsSetter below only notifies.
        /// </summary>
        public bool AutoClearEstimations
        {
            get { return _AutoClearEstimations; }
            set
            {
                if (_AutoClearEstimations != value)
                {
                    _AutoClearEstimations = value;
                    FireUpdateRequested();
                    OnPropertyChanged("AutoClearEstimations");
                }
            }
        }
        /// <summary>
        /// Notifies on every assignment, including an unchanged value, and calls no
        /// FireUpdateRequested.
        /// </summary>
        public bool AutoClearEstimationsSetter
        {
            get { return _AutoClearEstimations; }
            set
            {
                _AutoClearEstimations = value;
                OnPropertyChanged("AutoClearEstimations");
            }
        }
        public bool IsSharedScope
        {
            get { return _IsSharedScope; }
            set
            {
                if (_IsSharedScope != value)
                {
                    _IsSharedScope = value;
                    FireUpdateRequested();
                    OnPropertyChanged("IsSharedScope");
                }
            }
        }
        /// <summary>
        /// Like the other Setter variants, it writes the field unconditionally and notifies under
        /// IsSharedScope.
        /// </summary>
        public bool IsSharedScopeSetter
        {
            get { return _IsSharedScope; }
            set
            {
                _IsSharedScope = value;
                OnPropertyChanged("IsSharedScope");
            }
        }
        public bool AllowChangeParent
        {
            get { return _AllowChangeParent; }
            set
            {
                if (_AllowChangeParent != value)
                {
                    _AllowChangeParent = value;
                    FireUpdateRequested();
                    OnPropertyChanged("AllowChangeParent");
                }
            }
        }
        /// <summary>
        /// Writes _AllowChangeParent and notifies under AllowChangeParent on every assignment,
        /// without FireUpdateRequested.
        /// </summary>
        public bool AllowChangeParentSetter
        {
            get { return _AllowChangeParent; }
            set
            {
                _AllowChangeParent = value;
                OnPropertyChanged("AllowChangeParent");
            }
        }
        /// <summary>
        /// One of three properties over _ShowWeekendsInBurndowns. This one always notifies, the
        /// Model one notifies only on change, and ShowWeekendsInBurndowns alone calls
        /// FireUpdateRequested.
        /// </summary>
        public bool ShowWeekendsInBurndownsSetter
        {
            get { return _ShowWeekendsInBurndowns; }
            set
            {
                _ShowWeekendsInBurndowns = value;
                OnPropertyChanged("ShowWeekendsInBurndowns");
            }
        }
        public bool ShowWeekendsInBurndowns
        {
            get { return _ShowWeekendsInBurndowns; }
            set
            {
                if (_ShowWeekendsInBurndowns != value)
                {
                    _ShowWeekendsInBurndowns = value;
                    FireUpdateRequested();
                    OnPropertyChanged("ShowWeekendsInBurndowns");
                }
            }
        }
        public bool ShowWeekendsInBurndownsModel
        {
            get { return _ShowWeekendsInBurndowns; }
            set
            {
                if (_ShowWeekendsInBurndowns != value)
                {
                    _ShowWeekendsInBurndowns = value;
                    OnPropertyChanged("ShowWeekendsInBurndowns");
                }
            }
        }
        public bool AutoCollapseTasks
        {
            get { return _AutoCollapseTasks; }
            set
            {
                if (_AutoCollapseTasks != value)
                {

                    _AutoCollapseTasks = value;
                    FireUpdateRequested();
                    OnPropertyChanged("AutoCollapseTasks");
                }
            }
        }
        /// <summary>
        /// Always notifies under AutoCollapseTasks, whether or not the value changed, and skips
        /// FireUpdateRequested.
        /// </summary>
        public bool AutoCollapseTasksSetter
        {
            get { return _AutoCollapseTasks; }
            set
            {
                _AutoCollapseTasks = value;
                OnPropertyChanged("AutoCollapseTasks");
            }
        }
        public ICommand ShowRowsWithDatesCommand
        {
            get { return _ShowRowsWithDatesCommand; }
            set
            {
                if (_ShowRowsWithDatesCommand != value)
                {
                    _ShowRowsWithDatesCommand = value;
                    OnPropertyChanged("ShowRowsWithDatesCommand");
                }
            }
        }

        /// <summary>
        /// Clears each section's handlers before calling the base class. If Sections was set to
        /// null, the loop throws NullReferenceException before the base call runs.
        /// </summary>
        public override void ClearHandlers()
        {
            foreach (var section in Sections)
                section.ClearHandlers();

            base.ClearHandlers();
        }

        #endregion Public Properties

        /// <summary>
        /// The four checkbox flags only notify on change. None of them calls FireUpdateRequested or
        /// touches EstimationUnits.
        /// </summary>
        public bool StoryComplexityCheckboxStatus
        {
            get { return _StoryComplexityCheckboxStatus; }
            set { if (_StoryComplexityCheckboxStatus != value){_StoryComplexityCheckboxStatus = value;OnPropertyChanged("StoryComplexityCheckboxStatus"); } }
        }
        public bool StoryHoursCheckboxStatus
        {
            get { return _StoryHoursCheckboxStatus; }
            set { if (_StoryHoursCheckboxStatus != value) { _StoryHoursCheckboxStatus = value; OnPropertyChanged("StoryHoursCheckboxStatus"); } }
        }
        public bool TaskComplexityCheckboxStatus
        {
            get { return _TaskComplexityCheckboxStatus; }
            set { if (_TaskComplexityCheckboxStatus != value) { _TaskComplexityCheckboxStatus = value; OnPropertyChanged("TaskComplexityCheckboxStatus"); } }
        }
        public bool TaskHoursCheckboxStatus
        {
            get { return _TaskHoursCheckboxStatus; }
            set { if (_TaskHoursCheckboxStatus != value) { _TaskHoursCheckboxStatus = value; OnPropertyChanged("TaskHoursCheckboxStatus"); } }
        }
        public EstimateUnitsFlags EstimationUnits
        {
            get { return _EstimationUnits; }
            // The flags value is compared as a whole, so changing any single flag counts as a
            // change and calls FireUpdateRequested.
            set { if (_EstimationUnits != value) { _EstimationUnits = value; FireUpdateRequested(); OnPropertyChanged("EstimationUnits"); } }
        }
        /// <summary>
        /// Same field as EstimationUnits; notifies under that name but skips FireUpdateRequested.
        /// </summary>
        public EstimateUnitsFlags EstimationUnitsModel
        {
            get { return _EstimationUnits; }
            set { if (_EstimationUnits != value) { _EstimationUnits = value; OnPropertyChanged("EstimationUnits"); } }
        }
        public ICommand ChangeEstimationUnitsFlagCommand
        {
            get { return _ChangeEstimationUnitsFlagCommand; }
            set
            {
                if (_ChangeEstimationUnitsFlagCommand != value)
                {
                    _ChangeEstimationUnitsFlagCommand = value;
                    OnPropertyChanged("ChangeEstimationUnitsFlagCommand");
                }
            }
        }

        bool _IsSelected;
        ICommand _SelectThis;
        /// <summary>
        /// Changes only through this setter, which raises IsSelected when the value differs.
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Assigned from outside like the other commands and only stored and announced here.
        /// </summary>
        public ICommand SelectThis
        {
            get { return _SelectThis; }
            set
            {
                if (_SelectThis != value)
                {
                    _SelectThis = value;
                    OnPropertyChanged("SelectThis");
                }
            }
        }
    }
}
