/*
 * Holds the main window's tab selection flags, enabled flags, child view models and commands
 * assigned from outside, and turns tab selection changes into events and analytics entries. A tab
 * flag setter updates its field and raises PropertyChanged, then for some tabs logs analytics,
 * then raises a Click event when the flag turns true or a Closing event when it turns false. The
 * Pressed commands read IsBoardEnabled and the current tab flag to choose between that tab and the
 * board. Setting one tab flag never changes another, and the two Setter properties share fields
 * with the statistics and schedule flags to sync them without events.
 */
using System;
using Microsoft.Practices.Prism.Events;
using System.Windows;
using Velrevio.Common.Localization;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using Velrevio.TimeTracker;
using Velrevio.Common;
using Velrevio.Utils;
using Velrevio.Common.ServiceContracts;
using Velrevio.Help;
using Velrevio.Search;
using Velrevio.Schedule;
using Velrevio.Ribbon;
using System.Linq.Expressions;
using System.ServiceModel;
using Velrevio.Login;
using Velrevio.Ribbon.Services;
using Velrevio.TFS;
using System.Windows.Controls;

namespace Velrevio
{
    /// <summary>
    /// State behind the main window's tabs and commands. Each property setter notifies only when
    /// the value actually changes, so bindings can write repeatedly without echoing events.
    /// </summary>
    public class VelrevioViewModel : ViewModel
    {
        #region Events

        /// <summary>
        /// Raised only when the file tab becomes selected, never when it is deselected.
        /// </summary>
        public event EventHandler FileClick;

        /// <summary>
        /// Raised after PropertyChanged when IsStatisticsTabSelected goes from false to true; a
        /// write through IsStatisticsTabSelectedSetter moves the same field without raising it.
        /// </summary>
        public event EventHandler StatisticsClick;

        /// <summary>
        /// Raised after the schedule analytics entry when IsScheduleTabSelected turns true, so a
        /// handler that throws cannot stop that entry from being logged.
        /// </summary>
        public event EventHandler ScheduleClick;

        /// <summary>
        /// Raised when the schedule tab is deselected, before any other tab's click event can
        /// follow from the same change.
        /// </summary>
        public event EventHandler ScheduleClosing;

        /// <summary>
        /// Raised when the general, categories or user configure flag turns true; the team
        /// configure flag logs analytics but never raises it.
        /// </summary>
        public event EventHandler ConfigureClick;

        /// <summary>
        /// Raised when IsHelpTabSelected turns true; the help tab logs no analytics, unlike the
        /// schedule and configure tabs.
        /// </summary>
        public event EventHandler HelpClick;

        /// <summary>
        /// Raised by both IsTutorialsTabSelected and IsVideosTabSelected with this view model as
        /// sender and EventArgs.Empty, so the arguments do not tell which tab caused it.
        /// </summary>
        public event EventHandler TutorialsClick;

        /// <summary>
        /// Raised when the statistics tab is deselected, so listeners can release statistics state.
        /// </summary>
        public event EventHandler StatisticsClosing;

        #endregion

        #region Commands
        /// <summary>
        /// Pressing the tab that is already open sends the user back to the board, but only while
        /// the board is enabled; otherwise the press just selects the tab again, which changes
        /// nothing. A new command object is built on every get, so callers must not rely on
        /// reference identity.
        /// </summary>
        public ICommand FilePressed { get { return new DelegateCommand<object>(o => { if (IsBoardEnabled && IsFileTabSelected) IsBoardTabSelected = true; else IsFileTabSelected = true; }); } }
        
        /// <summary>
        /// Same toggle rule as FilePressed, applied to the statistics tab.
        /// </summary>
        public ICommand StatisticsPressed { get { return new DelegateCommand<object>(o => { if (IsBoardEnabled && IsStatisticsTabSelected) IsBoardTabSelected = true; else IsStatisticsTabSelected = true; }); } }

        /// <summary>
        /// Same toggle rule as FilePressed; leaving the schedule tab this way raises
        /// ScheduleClosing once the view deselects it.
        /// </summary>
        public ICommand SchedulePressed { get { return new DelegateCommand<object>(o => { if (IsBoardEnabled && IsScheduleTabSelected) IsBoardTabSelected = true; else IsScheduleTabSelected = true; }); } }

        /// <summary>
        /// Same toggle rule as FilePressed, applied to the configure tab.
        /// </summary>
        public ICommand ConfigurePressed { get { return new DelegateCommand<object>(o => { if (IsBoardEnabled && IsConfigureTabSelected) IsBoardTabSelected = true; else IsConfigureTabSelected = true; }); } }

        /// <summary>
        /// Same toggle rule as FilePressed, applied to the tutorials tab.
        /// </summary>
        public ICommand TutorialsPressed { get { return new DelegateCommand<object>(o => { if (IsBoardEnabled && IsTutorialsTabSelected) IsBoardTabSelected = true; else IsTutorialsTabSelected = true; }); } }

        /// <summary>
        /// Same toggle rule as FilePressed, applied to the help tab.
        /// </summary>
        public ICommand HelpPressed { get { return new DelegateCommand<object>(o => { if (IsBoardEnabled && IsHelpTabSelected) IsBoardTabSelected = true; else IsHelpTabSelected = true; }); } }

        #endregion

        #region Propreties


        /// <summary>
        /// Starts false and is only stored here; ToggleFullscreenCommand is a separately assigned
        /// command, and this class does not link the two.
        /// </summary>
        private bool _IsFullscreen = false;
        public bool IsFullscreen
        {
            get
            {

                return _IsFullscreen;
            }
            set
            {
                // Equals on the boxed values keeps an unchanged value from raising
                // PropertyChanged, which would otherwise re-trigger bindings.
                if (!Equals(_IsFullscreen, value))
                {
                    _IsFullscreen = value;
                    OnPropertyChanged("IsFullscreen");
                }
            }
        }

        /// <summary>
        /// Starts true, unlike every other flag in this class, which starts false, so IsTopVisible
        /// reads true before anything writes it.
        /// </summary>
        private bool _IsTopVisible = true;
        public bool IsTopVisible
        {
            get
            {

                return _IsTopVisible;
            }
            set
            {
                if (!Equals(_IsTopVisible, value))
                {
                    _IsTopVisible = value;
                    OnPropertyChanged("IsTopVisible");
                }
            }
        }

        /// <summary>
        /// Starts false, so IsUpdateEnabled reads false until the owner sets it; ShowUpdate is a
        /// separate property and is not checked against this flag here.
        /// </summary>
        private bool _IsUpdateEnabled;
        public bool IsUpdateEnabled
        {
            get { return _IsUpdateEnabled; }
            set
            {
                if (!Equals(_IsUpdateEnabled, value))
                {
                    _IsUpdateEnabled = value;
                    OnPropertyChanged("IsUpdateEnabled");
                }
            }
        }

        /// <summary>
        /// Null until the owner assigns a command. The change test calls the command's Equals,
        /// which compares references unless the command type overrides it, so reassigning the same
        /// instance raises nothing while a new instance notifies.
        /// </summary>
        private ICommand _ShowFeedbackWindow;
        public ICommand ShowFeedbackWindow
        {
            get { return _ShowFeedbackWindow; }
            set
            {
                if (!Equals(_ShowFeedbackWindow, value))
                {
                    _ShowFeedbackWindow = value;
                    OnPropertyChanged("ShowFeedbackWindow");
                }
            }
        }

        /// <summary>
        /// Supplied from outside like ShowFeedbackWindow; this class never invokes it, it only
        /// hands it to bindings.
        /// </summary>
        private ICommand _ShowChangelogWindow;
        public ICommand ShowChangelogWindow
        {
            get { return _ShowChangelogWindow; }
            set
            {
                if (!Equals(_ShowChangelogWindow, value))
                {
                    _ShowChangelogWindow = value;
                    OnPropertyChanged("ShowChangelogWindow");
                }
            }
        }

        /// <summary>
        /// Null until assigned; writing null while it is already null raises no notification,
        /// because static Equals treats two nulls as equal.
        /// </summary>
        private ICommand _ShowUpdate;
        public ICommand ShowUpdate
        {
            get { return _ShowUpdate; }
            set
            {
                if (!Equals(_ShowUpdate, value))
                {
                    _ShowUpdate = value;
                    OnPropertyChanged("ShowUpdate");
                }
            }
        }

        /// <summary>
        /// Replacing it with a different instance notifies bindings, so a control bound to it
        /// switches to the new command.
        /// </summary>
        private ICommand _ToggleFullscreenCommand;
        public ICommand ToggleFullscreenCommand
        {
            get { return _ToggleFullscreenCommand; }
            set
            {
                if (!Equals(_ToggleFullscreenCommand, value))
                {
                    _ToggleFullscreenCommand = value;
                    OnPropertyChanged("ToggleFullscreenCommand");
                }
            }
        }

        /// <summary>
        /// Held independently of IsPrintTabSelected; this class does not run or replace it when
        /// that flag changes.
        /// </summary>
        private ICommand _PrintCommand;
        public ICommand PrintCommand
        {
            get { return _PrintCommand; }
            set
            {
                if (!Equals(_PrintCommand, value))
                {
                    _PrintCommand = value;
                    OnPropertyChanged("PrintCommand");
                }
            }
        }

        /// <summary>
        /// Starts null. Because the setter uses string inequality, null to an empty string counts
        /// as a change and notifies, while writing null again does not.
        /// </summary>
        private string _WindowTitle;
        public string WindowTitle
        {
            get
            {
                return _WindowTitle;
            }
            set
            {
                // String != compares by value with an ordinal comparison, so a title that differs
                // only in case still raises a notification.
                if (_WindowTitle != value)
                {
                    _WindowTitle = value;
                    OnPropertyChanged("WindowTitle");
                }
            }
        }

        /// <summary>
        /// Read by FilePressed together with IsBoardEnabled to decide whether a press selects the
        /// file tab or the board.
        /// </summary>
        private bool _IsFileTabSelected;
        public bool IsFileTabSelected
        {
            get { return _IsFileTabSelected; }
            // Writing true while already true is ignored, so FilePressed re-selecting an open tab
            // with the board disabled raises neither PropertyChanged nor FileClick.
            set
            {
                if (!Equals(_IsFileTabSelected, value))
                {
                    _IsFileTabSelected = value;
                    OnPropertyChanged("IsFileTabSelected");
                    // The event fires only after the notification, so handlers see the updated
                    // property value.
                    if (value && FileClick != null) FileClick(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// No Pressed command targets this flag, so it changes only through bindings or direct
        /// writes.
        /// </summary>
        private bool _IsTeamConfigTabSelected;
        public bool IsTeamConfigTabSelected
        {
            get { return _IsTeamConfigTabSelected; }
            set
            {
                if (!Equals(_IsTeamConfigTabSelected, value))
                {
                    _IsTeamConfigTabSelected = value;
                    OnPropertyChanged("IsTeamConfigTabSelected");
                    // Analytics is logged on every change, including deselection, so each switch
                    // away from this tab is counted too. Unlike the other configure tabs, this one
                    // does not raise ConfigureClick.
                    AnalyticsHelper.Current.LogEvent("Configure", "Configure/Team");
                }
            }
        }

        /// <summary>
        /// Like the team flag, only written by bindings or other code; the categories sub-tab is
        /// one of three flags that can raise ConfigureClick.
        /// </summary>
        private bool _IsCategoriesConfigTabSelected;
        public bool IsCategoriesConfigTabSelected
        {
            get { return _IsCategoriesConfigTabSelected; }
            set
            {
                if (!Equals(_IsCategoriesConfigTabSelected, value))
                {
                    _IsCategoriesConfigTabSelected = value;
                    OnPropertyChanged("IsCategoriesConfigTabSelected");
                    // Logged on both selection and deselection, before ConfigureClick, so the
                    // event is recorded even if a handler throws.
                    AnalyticsHelper.Current.LogEvent("Configure", "Configure/Categories");
                    if (value && ConfigureClick != null) ConfigureClick(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The "Configure/User" analytics label is what separates this sub-tab in the log, since
        /// ConfigureClick carries no tab information.
        /// </summary>
        private bool _IsUserConfigTabSelected;
        public bool IsUserConfigTabSelected
        {
            get { return _IsUserConfigTabSelected; }
            set
            {
                if (!Equals(_IsUserConfigTabSelected, value))
                {
                    _IsUserConfigTabSelected = value;
                    OnPropertyChanged("IsUserConfigTabSelected");
                    AnalyticsHelper.Current.LogEvent("Configure", "Configure/User");
                    // Shares ConfigureClick with the other configure tabs, so handlers cannot tell
                    // from the event which sub-tab was picked.
                    if (value && ConfigureClick != null) ConfigureClick(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Deselecting the videos tab raises nothing, since only the true branch fires
        /// TutorialsClick and no closing event exists for it.
        /// </summary>
        private bool _IsVideosTabSelected;
        public bool IsVideosTabSelected
        {
            get { return _IsVideosTabSelected; }
            set
            {
                if (!Equals(_IsVideosTabSelected, value))
                {
                    _IsVideosTabSelected = value;
                    OnPropertyChanged("IsVideosTabSelected");
                    // The videos tab raises TutorialsClick as well, so one handler serves both
                    // tabs.
                    if (value && TutorialsClick != null) TutorialsClick(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Write-only path that changes the statistics selection and notifies bindings without
        /// raising StatisticsClick or StatisticsClosing. Use it to sync the UI without re-entering
        /// the handlers.
        /// </summary>
        public bool IsStatisticsTabSelectedSetter
        {
            // There is no getter, so this name can only be written; reads go through
            // IsStatisticsTabSelected.
            set
            {
                // Compares against the field shared with IsStatisticsTabSelected. Example: writing
                // true here and then true to IsStatisticsTabSelected raises one PropertyChanged
                // and no StatisticsClick, because the second write finds the value unchanged.
                if (!Equals(_IsStatisticsTabSelected, value))
                {
                    _IsStatisticsTabSelected = value;
                    // Raises the notification under the real property's name so bindings to
                    // IsStatisticsTabSelected refresh.
                    OnPropertyChanged("IsStatisticsTabSelected");
                }
            }
        }

        /// <summary>
        /// Shared by IsStatisticsTabSelected and IsStatisticsTabSelectedSetter; either can change
        /// it, but only the first raises events.
        /// </summary>
        private bool _IsStatisticsTabSelected;
        public bool IsStatisticsTabSelected
        {
            get
            {
                return _IsStatisticsTabSelected;
            }
            set
            {
                if (!Equals(_IsStatisticsTabSelected, value))
                {
                    _IsStatisticsTabSelected = value;
                    OnPropertyChanged("IsStatisticsTabSelected");
                    // At most one of the two events fires per change, since value decides which
                    // one applies.
                    if (!value && StatisticsClosing != null) StatisticsClosing(this, EventArgs.Empty);
                    if (value && StatisticsClick != null) StatisticsClick(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Write-only counterpart to IsScheduleTabSelected: it notifies bindings but skips the
        /// analytics log and the schedule events.
        /// </summary>
        public bool IsScheduleTabSelectedSetter
        {
            // Write-only as well; the schedule state is read through IsScheduleTabSelected.
            set
            {
                // Shares the change test with IsScheduleTabSelected: after writing false here,
                // writing false to IsScheduleTabSelected logs nothing and raises no
                // ScheduleClosing.
                if (!Equals(_IsScheduleTabSelected, value))
                {
                    _IsScheduleTabSelected = value;
                    OnPropertyChanged("IsScheduleTabSelected");
                }
            }
        }

        /// <summary>
        /// Shared by IsScheduleTabSelected and IsScheduleTabSelectedSetter, and read by
        /// SchedulePressed.
        /// </summary>
        private bool _IsScheduleTabSelected;
        public bool IsScheduleTabSelected
        {
            get
            {

                return _IsScheduleTabSelected;
            }
            set
            {
                if (!Equals(_IsScheduleTabSelected, value))
                {
                    _IsScheduleTabSelected = value;
                    OnPropertyChanged("IsScheduleTabSelected");
                    // Logged for deselection too, so each schedule tab transition counts as one
                    // event.
                    AnalyticsHelper.Current.LogEvent("Schedule", "Schedule");
                    // Closing runs before Click, although only one of them fires for any single
                    // change.
                    if (!value && ScheduleClosing != null) ScheduleClosing(this, EventArgs.Empty);
                    if (value && ScheduleClick != null) ScheduleClick(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Read by ConfigurePressed; the team, categories and user flags are separate fields and
        /// are not changed when this one is.
        /// </summary>
        private bool _IsConfigureTabSelected;
        public bool IsConfigureTabSelected
        {
            get
            {

                return _IsConfigureTabSelected;
            }
            set
            {
                if (!Equals(_IsConfigureTabSelected, value))
                {
                    _IsConfigureTabSelected = value;
                    OnPropertyChanged("IsConfigureTabSelected");
                    // The category is logged on deselection as well as selection.
                    AnalyticsHelper.Current.LogEvent("Configure", "Configure/");
                    if (value && ConfigureClick != null) ConfigureClick(this, EventArgs.Empty);

                }
            }
        }

        /// <summary>
        /// Read by TutorialsPressed; unlike the schedule and configure tabs, changes here log no
        /// analytics.
        /// </summary>
        private bool _IsTutorialsTabSelected;
        public bool IsTutorialsTabSelected
        {
            get
            {

                return _IsTutorialsTabSelected;
            }
            set
            {
                if (!Equals(_IsTutorialsTabSelected, value))
                {
                    _IsTutorialsTabSelected = value;
                    OnPropertyChanged("IsTutorialsTabSelected");
                    if (value && TutorialsClick != null) TutorialsClick(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Carries no event or analytics; it is the fallback target of the tab-press commands.
        /// </summary>
        private bool _IsBoardTabSelected;
        public bool IsBoardTabSelected
        {
            get
            {

                return _IsBoardTabSelected;
            }
            set
            {
                // Every Pressed command writes true here when it falls back to the board; if the
                // board is already selected the write is ignored and nothing is raised.
                if (!Equals(_IsBoardTabSelected, value))
                {
                    _IsBoardTabSelected = value;
                    OnPropertyChanged("IsBoardTabSelected");
                }
            }
        }

        /// <summary>
        /// Read by HelpPressed; deselection raises nothing because there is no help closing event.
        /// </summary>
        private bool _IsHelpTabSelected;
        public bool IsHelpTabSelected
        {
            get { return _IsHelpTabSelected; }
            set
            {
                if (!Equals(_IsHelpTabSelected, value))
                {
                    _IsHelpTabSelected = value;
                    OnPropertyChanged("IsHelpTabSelected");
                    if (value && HelpClick != null) HelpClick(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Stored independently of the bool tab flags; setting it does not update any of them, and
        /// they do not update it.
        /// </summary>
        private object _SelectedTabItem;
        public object SelectedTabItem
        {
            get { return _SelectedTabItem; }
            set
            {
                // Static Equals calls the item's own Equals, so two distinct objects that compare
                // equal count as no change.
                if (!Equals(_SelectedTabItem, value))
                {
                    _SelectedTabItem = value;
                    OnPropertyChanged("SelectedTabItem");
                }
            }
        }

        /// <summary>
        /// Not consulted by FilePressed, which checks only IsBoardEnabled; the flag is stored for
        /// bindings.
        /// </summary>
        private bool _IsFileEnabled;
        public bool IsFileEnabled
        {
            get { return _IsFileEnabled; }
            set
            {
                if (!Equals(_IsFileEnabled, value))
                {
                    _IsFileEnabled = value;
                    OnPropertyChanged("IsFileEnabled");
                }
            }
        }

        /// <summary>
        /// Read by every Pressed command. Example: with it false and the file tab open, FilePressed
        /// writes true to IsFileTabSelected, which is unchanged, so nothing happens; with it true
        /// the same press selects the board.
        /// </summary>
        private bool _IsBoardEnabled;
        public bool IsBoardEnabled
        {
            get { return _IsBoardEnabled; }
            set
            {
                if (!Equals(_IsBoardEnabled, value))
                {
                    _IsBoardEnabled = value;
                    OnPropertyChanged("IsBoardEnabled");
                }
            }
        }

        /// <summary>
        /// A plain stored value, like the other enabled flags after it; no setter or command in
        /// this class checks it before selecting a tab.
        /// </summary>
        private bool _IsStatisticsEnabled;
        public bool IsStatisticsEnabled
        {
            get { return _IsStatisticsEnabled; }
            set
            {
                if (!Equals(_IsStatisticsEnabled, value))
                {
                    _IsStatisticsEnabled = value;
                    OnPropertyChanged("IsStatisticsEnabled");
                }
            }
        }

        private double _Progress;
        /// <summary>
        /// No range check is applied, so values such as negative numbers are stored and notified as
        /// given.
        /// </summary>
        public double Progress
        {
            get { return _Progress; }
            set
            {
                // Equals on boxed doubles treats NaN as equal to NaN, so repeated NaN values do
                // not notify.
                if (!Equals(_Progress, value))
                {
                    _Progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }

        /// <summary>
        /// Not read by SchedulePressed or by the schedule setters, so the schedule tab can still be
        /// selected here while this is false.
        /// </summary>
        private bool _IsScheduleEnabled;
        public bool IsScheduleEnabled
        {
            get { return _IsScheduleEnabled; }
            set
            {
                if (!Equals(_IsScheduleEnabled, value))
                {
                    _IsScheduleEnabled = value;
                    OnPropertyChanged("IsScheduleEnabled");
                }
            }
        }

        /// <summary>
        /// Not read by ConfigurePressed or by any of the configure tab setters.
        /// </summary>
        private bool _IsConfigureEnabled;
        public bool IsConfigureEnabled
        {
            get { return _IsConfigureEnabled; }
            set
            {
                if (!Equals(_IsConfigureEnabled, value))
                {
                    _IsConfigureEnabled = value;
                    OnPropertyChanged("IsConfigureEnabled");
                }
            }
        }

        /// <summary>
        /// Gates neither IsTutorialsTabSelected nor IsVideosTabSelected in this class, although
        /// both raise TutorialsClick.
        /// </summary>
        private bool _IsTutorialsEnabled;
        public bool IsTutorialsEnabled
        {
            get { return _IsTutorialsEnabled; }
            set
            {
                if (!Equals(_IsTutorialsEnabled, value))
                {
                    _IsTutorialsEnabled = value;
                    OnPropertyChanged("IsTutorialsEnabled");
                }
            }
        }

        /// <summary>
        /// The open, new and print tab flags raise no events and log no analytics, unlike the file
        /// tab, and no command here writes them.
        /// </summary>
        private bool _IsOpenTabSelected;
        public bool IsOpenTabSelected
        {
            get
            {
                return _IsOpenTabSelected;
            }
            set
            {
                if (!Equals(_IsOpenTabSelected, value))
                {
                    _IsOpenTabSelected = value;
                    OnPropertyChanged("IsOpenTabSelected");
                }
            }
        }

        private bool _IsNewTabSelected;
        public bool IsNewTabSelected
        {
            get
            {
                return _IsNewTabSelected;
            }
            set
            {
                if (!Equals(_IsNewTabSelected, value))
                {
                    _IsNewTabSelected = value;
                    OnPropertyChanged("IsNewTabSelected");
                }
            }
        }

        private bool _IsPrintTabSelected;
        public bool IsPrintTabSelected
        {
            get
            {
                return _IsPrintTabSelected;
            }
            set
            {
                if (!Equals(_IsPrintTabSelected, value))
                {
                    _IsPrintTabSelected = value;
                    OnPropertyChanged("IsPrintTabSelected");
                }
            }
        }

        /// <summary>
        /// A plain stored flag; this class neither changes it through ActivateCommand nor checks it
        /// before running anything.
        /// </summary>
        private bool _NotActivated;
        public bool NotActivated
        {
            get
            {
                return _NotActivated;
            }
            set
            {
                if (!Equals(_NotActivated, value))
                {
                    _NotActivated = value;
                    OnPropertyChanged("NotActivated");
                }
            }
        }

        /// <summary>
        /// Null until assigned, unlike SearchVM, which is created with the view model; bindings to
        /// HelpVM members have no source until then.
        /// </summary>
        private HelpViewModel _HelpVM;
        public HelpViewModel HelpVM
        {
            get
            {

                return _HelpVM;
            }
            set
            {
                if (!Equals(_HelpVM, value))
                {
                    _HelpVM = value;
                    OnPropertyChanged("HelpVM");
                }
            }
        }

        /// <summary>
        /// Replacing it notifies only when the new object is a different instance, unless the view
        /// model type overrides Equals.
        /// </summary>
        private RibbonViewModel _RibbonVM;
        public RibbonViewModel RibbonVM
        {
            get
            {

                return _RibbonVM;
            }
            set
            {
                if (!Equals(_RibbonVM, value))
                {
                    _RibbonVM = value;
                    OnPropertyChanged("RibbonVM");
                }
            }
        }

        /// <summary>
        /// Null until assigned; the same reference rule as RibbonVM decides whether a replacement
        /// notifies.
        /// </summary>
        private TrackerViewModel _TrackerVM;
        public TrackerViewModel TrackerVM
        {
            get
            {

                return _TrackerVM;
            }
            set
            {
                if (!Equals(_TrackerVM, value))
                {
                    _TrackerVM = value;
                    OnPropertyChanged("TrackerVM");
                }
            }
        }

        /// <summary>
        /// Created eagerly so bindings to SearchVM find an instance before anything assigns one.
        /// </summary>
        private SearchViewModel _SearchVM = new SearchViewModel();
        public SearchViewModel SearchVM
        {
            get
            {
                return _SearchVM;
            }
            set
            {
                if (!Equals(_SearchVM, value))
                {
                    _SearchVM = value;
                    OnPropertyChanged("SearchVM");
                }
            }
        }

        /// <summary>
        /// Supplied from outside and never run by this class; NotActivated is not consulted when it
        /// is set.
        /// </summary>
        private ICommand _ActivateCommand;
        public ICommand ActivateCommand
        {
            get { return _ActivateCommand; }
            set
            {
                if (!Equals(_ActivateCommand, value))
                {
                    _ActivateCommand = value;
                    OnPropertyChanged("ActivateCommand");
                }
            }
        }

        private ICommand _LaunchWorkingFolderCommand;
        public ICommand LaunchWorkingFolderCommand
        {
            get { return _LaunchWorkingFolderCommand; }
            set
            {
                if (!Equals(_LaunchWorkingFolderCommand, value))
                {
                    _LaunchWorkingFolderCommand = value;
                    OnPropertyChanged("LaunchWorkingFolderCommand");
                }
            }
        }

        private ICommand _ShowConsoleCommand;
        public ICommand ShowConsoleCommand
        {
            get { return _ShowConsoleCommand; }
            set
            {
                if (!Equals(_ShowConsoleCommand, value))
                {
                    _ShowConsoleCommand = value;
                    OnPropertyChanged("ShowConsoleCommand");
                }
            }
        }

        /// <summary>
        /// Close, log off and exit are three separate commands supplied by the owner; this class
        /// does not order or combine them.
        /// </summary>
        private ICommand _CloseCommand;
        public ICommand CloseCommand
        {
            get { return _CloseCommand; }
            set
            {
                if (!Equals(_CloseCommand, value))
                {
                    _CloseCommand = value;
                    OnPropertyChanged("CloseCommand");
                }
            }
        }

        private ICommand _LogoffCommand;
        public ICommand LogoffCommand
        {
            get { return _LogoffCommand; }
            set
            {
                if (!Equals(_LogoffCommand, value))
                {
                    _LogoffCommand = value;
                    OnPropertyChanged("LogoffCommand");
                }
            }
        }

        private ICommand _ExitCommand;
        public ICommand ExitCommand
        {
            get { return _ExitCommand; }
            set
            {
                if (!Equals(_ExitCommand, value))
                {
                    _ExitCommand = value;
                    OnPropertyChanged("ExitCommand");
                }
            }
        }

        /// <summary>
        /// Not read by the Pressed commands, so those commands still change the tab flags while
        /// this is false.
        /// </summary>
        private bool _AreTabsEnabled;
        public bool AreTabsEnabled
        {
            get { return _AreTabsEnabled; }
            set
            {
                if (!Equals(_AreTabsEnabled, value))
                {
                    _AreTabsEnabled = value;
                    OnPropertyChanged("AreTabsEnabled");
                }
            }
        }

        /// <summary>
        /// Stored only; no tab flag or command in this class refers to it.
        /// </summary>
        private bool _IsServerAdminTabVisible;
        public bool IsServerAdminTabVisible
        {
            get { return _IsServerAdminTabVisible; }
            set
            {
                if (!Equals(_IsServerAdminTabVisible, value))
                {
                    _IsServerAdminTabVisible = value;
                    OnPropertyChanged("IsServerAdminTabVisible");
                }
            }
        }

        /// <summary>
        /// A stored permission flag that nothing in this class reads; changing it affects only what
        /// bindings show.
        /// </summary>
        private bool _CanEditWorkspaceStructure;
        public bool CanEditWorkspaceStructure
        {
            get { return _CanEditWorkspaceStructure; }
            set
            {
                if (!Equals(_CanEditWorkspaceStructure, value))
                {
                    _CanEditWorkspaceStructure = value;
                    OnPropertyChanged("CanEditWorkspaceStructure");
                }
            }
        }

        /// <summary>
        /// Independent of IsConfigureEnabled and IsConfigureTabSelected; setting one leaves the
        /// others unchanged.
        /// </summary>
        private bool _IsConfigureServerTabEnabled;
        public bool IsConfigureServerTabEnabled
        {
            get { return _IsConfigureServerTabEnabled; }
            set
            {
                if (!Equals(_IsConfigureServerTabEnabled, value))
                {
                    _IsConfigureServerTabEnabled = value;
                    OnPropertyChanged("IsConfigureServerTabEnabled");
                }
            }
        }

        #endregion Properties
    }
}
