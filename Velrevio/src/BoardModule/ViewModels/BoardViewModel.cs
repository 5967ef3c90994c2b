/*
 * Holds the state a board view binds to: display flags, a zoom value, the section and row
 * collections, and slots for commands and request objects. Every settable property except
 * IsLoading and IsLoaded stores a value only when it differs from the current one and only then
 * calls OnPropertyChanged, so repeating an assignment raises nothing. The class never invokes its
 * commands or requests itself. The ICommand and IListDropCommand slots stay null until something
 * assigns them, while the request objects and both collections are created with the instance and
 * are never null unless a caller assigns null.
 */
using Velrevio.Common;
using Velrevio.Model;
using Velrevio.Nui.Behaviors;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    public class BoardViewModel : ViewModel
    {
        #region IsBoardView
        /// <summary>
        /// IsBoardView starts as true, unlike most flags in this class, which start false. A view
        /// reading it before any assignment gets the board layout flag already set.
        /// </summary>
        private bool _IsBoardView = true;
        public bool IsBoardView
        {
            get { return _IsBoardView; }
            set
            {
                // The comparison guards the notification, so assigning true while it is already
                // true changes nothing and raises no event.
                if (_IsBoardView != value)
                {
                    _IsBoardView = value;
                    OnPropertyChanged(nameof(IsBoardView));
                }
            }
        }
        #endregion IsBoardView

        #region IsIntegrated

        /// <summary>
        /// Starts false; the one-line setter follows the same compare, store, then notify order as
        /// the expanded setters.
        /// </summary>
        private bool _IsIntegrated;
  
        public bool IsIntegrated {
            get { return _IsIntegrated; }
            set { if (_IsIntegrated != value) { _IsIntegrated = value; OnPropertyChanged(nameof(IsIntegrated)); } }
        }

		#endregion IsIntegrated

		#region IsSyncing

		/// <summary>
		/// IsSyncing is a plain flag with no link to IsLoading or IsLoaded; setting one never
		/// changes the others.
		/// </summary>
		private bool _IsSyncing;

        public bool IsSyncing
        {
            get { return _IsSyncing; }
            set { if (_IsSyncing != value) { _IsSyncing = value; OnPropertyChanged(nameof(IsSyncing)); } }
        }

        #endregion IsSyncing

        #region DisableHtmlInDescription

        /// <summary>
        /// Starts false; this class only stores and reports the flag and never reads it.
        /// </summary>
        private bool _DisableHtmlInDescription;

        public bool DisableHtmlInDescription
        {
            get { return _DisableHtmlInDescription; }
            set { if (_DisableHtmlInDescription != value) { _DisableHtmlInDescription = value; OnPropertyChanged(nameof(DisableHtmlInDescription)); } }
        }

        #endregion DisableHtmlInDescription

        #region Name
        /// <summary>
        /// Strings compare by value with !=, so assigning an equal string held in a different
        /// instance raises nothing; null to null is also treated as no change.
        /// </summary>
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }
        #endregion Name

        #region ShowGoals
        /// <summary>
        /// Starts false; stored and reported only.
        /// </summary>
        private bool _ShowGoals;
        public bool ShowGoals
        {
            get { return _ShowGoals; }
            set
            {
                if (_ShowGoals != value)
                {
                    _ShowGoals = value;
                    OnPropertyChanged(nameof(ShowGoals));
                }
            }
        }
        #endregion ShowGoals

        #region PinFirstSection

        /// <summary>
        /// Starts false; this class does not reorder or pin anything in Sections itself.
        /// </summary>
        private bool _PinFirstSection;

        public bool PinFirstSection
        {
            get { return _PinFirstSection; }
            set { if (_PinFirstSection != value) { _PinFirstSection = value; OnPropertyChanged(nameof(PinFirstSection)); } }
        }

        #endregion PinFirstSection

        #region HasTasks

        /// <summary>
        /// HasTasks starts as true, so a view that reads it before any assignment treats the board
        /// as having tasks.
        /// </summary>
        private bool _HasTasks = true;

        public bool HasTasks
        {
            get { return _HasTasks; }
            set { if (_HasTasks != value) { _HasTasks = value; OnPropertyChanged(nameof(HasTasks)); } }
        }

		#endregion HasTasks

		#region AreRowsTimebound

		/// <summary>
		/// Starts false; no row in Rows is read or changed when this flag changes.
		/// </summary>
		private bool _AreRowsTimebound;

        public bool AreRowsTimebound
        {
            get { return _AreRowsTimebound; }
            set { if (_AreRowsTimebound != value) { _AreRowsTimebound = value; OnPropertyChanged(nameof(AreRowsTimebound)); } }
        }

        #endregion AreRowsTimebound

        #region DisableAnimation

        /// <summary>
        /// Starts false; stored and reported only.
        /// </summary>
        private bool _DisableAnimation;

        public bool DisableAnimation
        {
            get { return _DisableAnimation; }
            set { if (_DisableAnimation != value) { _DisableAnimation = value; OnPropertyChanged(nameof(DisableAnimation)); } }
        }

		#endregion DisableAnimation

		#region Zoom Workaround

		/// <summary>
		/// Zoom starts at 1.0. The guard uses exact double equality, so a value that differs only
		/// by rounding, such as 1.0000001 against 1.0, still counts as a change and raises a
		/// notification.
		/// </summary>
		private double _Zoom = 1.0;

        public double Zoom
        {
            get { return _Zoom; }
            set { if (_Zoom != value) { _Zoom = value; OnPropertyChanged(nameof(Zoom)); } }
        }

        #endregion Zoom Workaround

        #region ZoomInCommand
        /// <summary>
        /// Null until assigned; replacing it with a different command instance raises a change for
        /// ZoomInCommand.
        /// </summary>
        private ICommand _ZoomInCommand;
        public ICommand ZoomInCommand
        {
            get { return _ZoomInCommand; }
            set
            {
                if (_ZoomInCommand != value)
                {
                    _ZoomInCommand = value;
                    OnPropertyChanged(nameof(ZoomInCommand));
                }
            }
        }
        #endregion ZoomInCommand

        #region ZoomOutCommand
        /// <summary>
        /// Null until assigned, like ZoomInCommand; the two are independent slots.
        /// </summary>
        private ICommand _ZoomOutCommand;
        public ICommand ZoomOutCommand
        {
            get { return _ZoomOutCommand; }
            set
            {
                if (_ZoomOutCommand != value)
                {
                    _ZoomOutCommand = value;
                    OnPropertyChanged(nameof(ZoomOutCommand));
                }
            }
        }
        #endregion ZoomOutCommand

        #region ShowBoardLog
        /// <summary>
        /// Holds an ICommand even though the name does not end in Command; it is null until
        /// assigned.
        /// </summary>
        private ICommand _ShowBoardLog;
        public ICommand ShowBoardLog
        {
            get { return _ShowBoardLog; }
            set
            {
                if (_ShowBoardLog != value)
                {
                    _ShowBoardLog = value;
                    OnPropertyChanged(nameof(ShowBoardLog));
                }
            }
        }
        #endregion ShowBoardLog

        #region Sections
        /// <summary>
        /// Starts as an empty collection rather than null. The setter compares by reference: a new
        /// collection with the same items still raises a change, while adding or removing items
        /// inside the current collection is not reported through this setter.
        /// </summary>
        private ObservableCollection<SectionViewModel> _Sections = new ObservableCollection<SectionViewModel>();
        public ObservableCollection<SectionViewModel> Sections
        {
            get { return _Sections; }
            set
            {
                if (_Sections != value)
                {
                    _Sections = value;
                    OnPropertyChanged(nameof(Sections));
                }
            }
        }
		#endregion Sections

		#region Rows
        /// <summary>
        /// Same rules as Sections: starts empty, replacement is compared by reference, and edits
        /// inside the collection do not pass through this setter.
        /// </summary>
        private ObservableCollection<RowViewModel> _Rows = new ObservableCollection<RowViewModel>();

        public ObservableCollection<RowViewModel> Rows
        {
            get { return _Rows; }
            set { if (_Rows != value) { _Rows = value; OnPropertyChanged(nameof(Rows)); } }
        }
		#endregion Rows	
		
		#region AddRowCommand

		/// <summary>
		/// Null until assigned; this class never adds to Rows on its own.
		/// </summary>
		private ICommand _AddRowCommand;

        public ICommand AddRowCommand
        {
            get { return _AddRowCommand; }
            set { if (_AddRowCommand != value) { _AddRowCommand = value; OnPropertyChanged(nameof(AddRowCommand)); } }
        }

        #endregion AddRowCommand

        #region DropCommand

        /// <summary>
        /// Typed as IListDropCommand rather than ICommand, so only an implementation of that
        /// interface can be assigned.
        /// </summary>
        private IListDropCommand _DropCommand;

        public IListDropCommand DropCommand
        {
            get { return _DropCommand; }
            set { if (_DropCommand != value) { _DropCommand = value; OnPropertyChanged(nameof(DropCommand)); } }
        }

        #endregion DropCommand

        #region Simulate Drag

        /// <summary>
        /// Created with the instance, so it can be read before any assignment; assigning a
        /// different instance raises a change for SimulateDragRequest.
        /// </summary>
        private SimulateDragInteractionRequest<RowViewModel> _SimulateDragRequest
            = new SimulateDragInteractionRequest<RowViewModel>();
        public SimulateDragInteractionRequest<RowViewModel> SimulateDragRequest
        {
            get { return _SimulateDragRequest; }
            set { if (_SimulateDragRequest != value) { _SimulateDragRequest = value; OnPropertyChanged(nameof(SimulateDragRequest)); } }
        }

        #endregion Simulate Drag

        #region Simulate Drop

        /// <summary>
        /// Same type as SimulateDragRequest but a separate instance, so the two requests never
        /// share state.
        /// </summary>
        private SimulateDragInteractionRequest<RowViewModel> _SimulateDropRequest
             = new SimulateDragInteractionRequest<RowViewModel>();
        public SimulateDragInteractionRequest<RowViewModel> SimulateDropRequest
        {
            get { return _SimulateDropRequest; }
            set { if (_SimulateDropRequest != value) { _SimulateDropRequest = value; OnPropertyChanged(nameof(SimulateDropRequest)); } }
        }

        #endregion Simulate Drop

        #region ZoomToNormalSizeRequest

        /// <summary>
        /// Typed on object, so any payload type can be passed; created with the instance like the
        /// other requests.
        /// </summary>
        private InteractionRequest<object> _ZoomToNormalSizeRequest
            = new InteractionRequest<object>();
        public InteractionRequest<object> ZoomToNormalSizeRequest
        {
            get { return _ZoomToNormalSizeRequest; }
            set { if (_ZoomToNormalSizeRequest != value) { _ZoomToNormalSizeRequest = value; OnPropertyChanged(nameof(ZoomToNormalSizeRequest)); } }
        }

        #endregion ZoomToNormalSizeRequest

        #region FitToScreenRequest

        /// <summary>
        /// Created with the instance; it is independent of FitToWidthRequest and of the Zoom value.
        /// </summary>
        private InteractionRequest<object> _FitToScreenRequest
            = new InteractionRequest<object>();
        // fit the board in the screen (fit to height and width)
        public InteractionRequest<object> FitToScreenRequest
        {
            get { return _FitToScreenRequest; }
            set { if (_FitToScreenRequest != value) { _FitToScreenRequest = value; OnPropertyChanged(nameof(FitToScreenRequest)); } }
        }

        #endregion FitToScreenRequest

        #region FitToWidthRequest

        /// <summary>
        /// Created with the instance; nothing in this class raises it or reads it back.
        /// </summary>
        private InteractionRequest<object> _FitToWidthRequest
            = new InteractionRequest<object>();
        // set to fit the widht of the board
        public InteractionRequest<object> FitToWidthRequest
        {
            get { return _FitToWidthRequest; }
            set { if (_FitToWidthRequest != value) { _FitToWidthRequest = value; OnPropertyChanged(nameof(FitToWidthRequest)); } }
        }

        #endregion FitToWidthRequest

        #region FitToScreenZoomLevel

        // to store the zoom level
        private double _FitToScreenZoomLevel;
        /// <summary>
        /// Starts at 0, not 1.0 like Zoom; nothing in this class copies one value into the other,
        /// so each must be set on its own.
        /// </summary>
        public double FitToScreenZoomLevel
        {
            get { return _FitToScreenZoomLevel; }
            set { if (_FitToScreenZoomLevel != value) { _FitToScreenZoomLevel = value; OnPropertyChanged(nameof(FitToScreenZoomLevel)); } }
        }

        #endregion FitToScreenZoomLevel

        #region SelectScopeCommand

        /// <summary>
        /// Null until assigned; stored and reported only.
        /// </summary>
        private ICommand _SelectScopeCommand;

        public ICommand SelectScopeCommand
        {
            get { return _SelectScopeCommand; }
            set { if (_SelectScopeCommand != value) { _SelectScopeCommand = value; OnPropertyChanged(nameof(SelectScopeCommand)); } }
        }

        #endregion SelectScopeCommand

        #region PrintBoardCommand

        /// <summary>
        /// Null until assigned; stored and reported only.
        /// </summary>
        private ICommand _PrintBoardCommand;

        public ICommand PrintBoardCommand
        {
            get { return _PrintBoardCommand; }
            set { if (_PrintBoardCommand != value) { _PrintBoardCommand = value; OnPropertyChanged(nameof(PrintBoardCommand)); } }
        }

        #endregion PrintBoardCommand

        #region ShowStoryComplexity

        /// <summary>
        /// Starts false; the four Show flags for story and task figures are independent of each
        /// other.
        /// </summary>
        private bool _ShowStoryComplexity;

        public bool ShowStoryComplexity
        {
            get { return _ShowStoryComplexity; }
            set { if (_ShowStoryComplexity != value) { _ShowStoryComplexity = value; OnPropertyChanged(nameof(ShowStoryComplexity)); } }
        }

        #endregion ShowStoryComplexity

        #region ShowStoryHours

        /// <summary>
        /// Starts false; independent of ShowStoryComplexity.
        /// </summary>
        private bool _ShowStoryHours;

        public bool ShowStoryHours
        {
            get { return _ShowStoryHours; }
            set { if (_ShowStoryHours != value) { _ShowStoryHours = value; OnPropertyChanged(nameof(ShowStoryHours)); } }
        }

        #endregion ShowStoryHours

        #region ShowTaskComplexity

        /// <summary>
        /// Starts false; independent of the story flags.
        /// </summary>
        private bool _ShowTaskComplexity;

        public bool ShowTaskComplexity
        {
            get { return _ShowTaskComplexity; }
            set { if (_ShowTaskComplexity != value) { _ShowTaskComplexity = value; OnPropertyChanged(nameof(ShowTaskComplexity)); } }
        }

        #endregion ShowTaskComplexity

        #region ShowTaskHours

        /// <summary>
        /// Starts false; independent of ShowTaskComplexity.
        /// </summary>
        private bool _ShowTaskHours;

        public bool ShowTaskHours
        {
            get { return _ShowTaskHours; }
            set { if (_ShowTaskHours != value) { _ShowTaskHours = value; OnPropertyChanged(nameof(ShowTaskHours)); } }
        }

        #endregion ShowTaskHours

        #region ShowCategoryColor

        /// <summary>
        /// Starts false; stored and reported only.
        /// </summary>
        private bool _ShowCategoryColor;

        public bool ShowCategoryColor
        {
            get { return _ShowCategoryColor; }
            set { if (_ShowCategoryColor != value) { _ShowCategoryColor = value; OnPropertyChanged(nameof(ShowCategoryColor)); } }
        }

        #endregion ShowCategoryColor

        #region AutoCollapseTasks

        /// <summary>
        /// Starts false; this class collapses nothing on its own.
        /// </summary>
        private bool _AutoCollapseTasks;

        public bool AutoCollapseTasks
        {
            get { return _AutoCollapseTasks; }
            set { if (_AutoCollapseTasks != value) { _AutoCollapseTasks = value; OnPropertyChanged(nameof(AutoCollapseTasks)); } }
        }

        #endregion AutoCollapseTasks

        #region IsLoading

        /// <summary>
        /// The setter has no equality check, so every assignment raises a notification, even
        /// setting false while already false.
        /// </summary>
        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        #endregion

        #region HasLoaded

        /// <summary>
        /// Backs IsLoaded despite the region name HasLoaded; like IsLoading, it raises on every
        /// assignment with no equality check.
        /// </summary>
        private bool _isLoaded;

        public bool IsLoaded
        {
            get { return _isLoaded; }
            set
            {
                _isLoaded = value;
                OnPropertyChanged(nameof(IsLoaded));
            }
        }

        #endregion

    }
}
