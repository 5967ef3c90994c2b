/*
 * Holds the selection state of the statistics report menu and turns each newly selected report
 * into a call on a matching public EventHandler field that outside code assigns. Each report has
 * three members: a handler field, a write-only ...Setter property and an Is...Selected property,
 * with the two properties sharing one private bool. The Is...Selected setter acts only on a real
 * change, raises PropertyChanged under its own name, and calls its handler only when the new value
 * is true. The ...Setter variant stores and notifies but never calls the handler. A few filter
 * flags instead call a handler on every change, and FilterViewModel plus three commands are slots
 * filled from outside.
 */
using Velrevio.Common;
using System;
using System.Windows.Input;

namespace Velrevio.Reports
{
    /// <summary>
    /// Nothing here keeps the selections exclusive: setting one Is...Selected to true leaves every
    /// other flag as it was, so clearing the previous report is up to the caller or the bound
    /// controls.
    /// </summary>
    public class StatisticsViewModel : ViewModel
    {
        #region Dashboard
        /// <summary>
        /// This is a public field rather than an event, so any holder can assign, overwrite or null
        /// it. It is invoked with a null sender and EventArgs.Empty, so handlers cannot tell which
        /// instance raised it.
        /// </summary>
        public EventHandler ShowDashboardEvent;
        /// <summary>
        /// Write-only path that updates the dashboard flag with no equality check and without
        /// calling ShowDashboardEvent. It still raises PropertyChanged, so bindings on
        /// IsDashboardSelected refresh, even when the assigned value equals the current one.
        /// </summary>
        public bool IsDashboardSelectedSetter
        {
            set
            {
                _IsDashboardSelected = value;
                // The notification names the readable property rather than this one, because this
                // property has no getter for a binding to read.
                OnPropertyChanged("IsDashboardSelected");
            }
        }
        /// <summary>
        /// Single backing field shared by IsDashboardSelectedSetter and IsDashboardSelected;
        /// whichever writes last wins.
        /// </summary>
        private bool _IsDashboardSelected;
        public bool IsDashboardSelected
        {
            get { return _IsDashboardSelected; }
            set
            {
                // Worked case: going from false to true stores true, notifies and calls
                // ShowDashboardEvent. A second true does nothing. Going from true to false stores
                // and notifies but calls nothing, so deselecting never asks for a dashboard load.
                if (_IsDashboardSelected != value)
                {
                    // The field is stored and announced before the handler runs, so a handler that
                    // reads IsDashboardSelected already sees true, and bound controls show the new
                    // state even if the handler throws.
                    _IsDashboardSelected = value; OnPropertyChanged("IsDashboardSelected");
                    // The null check matters because invoking an unassigned delegate field would
                    // throw NullReferenceException. With no handler, the flag still changes and
                    // notifies.
                    if (value && ShowDashboardEvent != null)
                        ShowDashboardEvent(null, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region CFD
        /// <summary>
        /// Called only from IsCFDSelected on a false-to-true change; IsCFDSelectedSetter never
        /// calls it.
        /// </summary>
        public EventHandler ShowCFDEvent;
        /// <summary>
        /// Lets code mark the CFD entry checked or unchecked without a reload. For example,
        /// assigning true while the flag is already true still raises PropertyChanged but calls no
        /// handler.
        /// </summary>
        public bool IsCFDSelectedSetter
        {
            set
            {
                _IsCFDSelected = value;
                // PropertyChanged is raised with a string literal, so renaming IsCFDSelected
                // without changing this string, and the one in its setter, leaves bindings
                // unrefreshed.
                OnPropertyChanged("IsCFDSelected");
            }
        }
        private bool _IsCFDSelected;
        public bool IsCFDSelected
        {
            get { return _IsCFDSelected; }
            set
            {
                // The inequality guard keeps a binding that writes true repeatedly from calling
                // ShowCFDEvent more than once.
                if (_IsCFDSelected != value)
                {
                    _IsCFDSelected = value; OnPropertyChanged("IsCFDSelected");
                    if (value && ShowCFDEvent != null)
                        ShowCFDEvent(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// CFD by task has its own handler, so selecting it does not call ShowCFDEvent even though
        /// both sit in the CFD group.
        /// </summary>
        public EventHandler ShowCFDByTaskEvent;
        public bool IsCFDByTaskSelectedSetter
        {
            set
            {
                _IsCFDByTaskSelected = value;
                OnPropertyChanged("IsCFDByTaskSelected");
            }
        }
        private bool _IsCFDByTaskSelected;
        public bool IsCFDByTaskSelected
        {
            get { return _IsCFDByTaskSelected; }
            set
            {
                if (_IsCFDByTaskSelected != value)
                {
                    _IsCFDByTaskSelected = value; OnPropertyChanged("IsCFDByTaskSelected");
                    // If ShowCFDByTaskEvent is unassigned, the flag still changes and bindings
                    // still update; only the handler call is skipped.
                    if (value && ShowCFDByTaskEvent != null)
                        ShowCFDByTaskEvent(null, EventArgs.Empty);
                }
            }
        }

        public EventHandler ShowCFDByEstimationEvent;
        /// <summary>
        /// Same store-and-notify path as the other ...Setter members, here for the estimation-based
        /// CFD entry.
        /// </summary>
        public bool IsCFDByEstimationSelectedSetter
        {
            set
            {
                _IsCFDByEstimationSelected = value;
                OnPropertyChanged("IsCFDByEstimationSelected");
            }
        }
        private bool _IsCFDByEstimationSelected;
        public bool IsCFDByEstimationSelected
        {
            get { return _IsCFDByEstimationSelected; }
            set
            {
                // Example: with the flag already true, assigning true again through this setter is
                // ignored, while the same assignment through IsCFDByEstimationSelectedSetter still
                // raises PropertyChanged.
                if (_IsCFDByEstimationSelected != value)
                {
                    _IsCFDByEstimationSelected = value; OnPropertyChanged("IsCFDByEstimationSelected");
                    if (value && ShowCFDByEstimationEvent != null)
                        ShowCFDByEstimationEvent(null, EventArgs.Empty);
                }
            }
        }

        public EventHandler ShowCFDByStoryPointsEvent;
        /// <summary>
        /// Assigning false here and assigning false to IsCFDByStoryPointsSelected look the same to
        /// the view, since the main setter calls nothing on false. They differ only for true, and
        /// for a value equal to the current one, which this path still announces.
        /// </summary>
        public bool IsCFDByStoryPointsSelectedSetter
        {
            set
            {
                _IsCFDByStoryPointsSelected = value;
                OnPropertyChanged("IsCFDByStoryPointsSelected");
            }
        }
        private bool _IsCFDByStoryPointsSelected;
        public bool IsCFDByStoryPointsSelected
        {
            get { return _IsCFDByStoryPointsSelected; }
            set
            {
                if (_IsCFDByStoryPointsSelected != value)
                {
                    _IsCFDByStoryPointsSelected = value; OnPropertyChanged("IsCFDByStoryPointsSelected");
                    // This handler is called with the story-point flag already true, so it can
                    // read the flag back but cannot tell whether any other CFD flag is also set.
                    if (value && ShowCFDByStoryPointsEvent != null)
                        ShowCFDByStoryPointsEvent(null, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Burndown
    
        /// <summary>
        /// Handler for the estimation-based burndown entry, called only when
        /// IsBurndownByEstimationSelected turns true.
        /// </summary>
        public EventHandler ShowBurndownByEstimationEvent;

        /// <summary>
        /// Sets the estimation burndown flag for the view without calling
        /// ShowBurndownByEstimationEvent.
        /// </summary>
        public bool IsBurndownByEstimationSelectedSetter
        {
            set
            {
                _IsBurndownByEstimationSelected = value;
                OnPropertyChanged("IsBurndownByEstimationSelected");
            }
        }
        private bool _IsBurndownByEstimationSelected;
        public bool IsBurndownByEstimationSelected
        {
            get { return _IsBurndownByEstimationSelected; }
            set
            {
                if (_IsBurndownByEstimationSelected != value)
                {
                    _IsBurndownByEstimationSelected = value; OnPropertyChanged("IsBurndownByEstimationSelected");
                    if (value && ShowBurndownByEstimationEvent != null)
                        ShowBurndownByEstimationEvent(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// These names spell story points as "Storypoints", unlike the CFD members. The handler,
        /// both properties and the literal in the PropertyChanged calls must keep matching
        /// spellings.
        /// </summary>
        public EventHandler ShowBurndownByStorypointsEvent;
        public bool IsBurndownByStorypointsSelectedSetter
        {
            set
            {
                _IsBurndownByStorypointsSelected = value;
                OnPropertyChanged("IsBurndownByStorypointsSelected");
            }
        }
        private bool _IsBurndownByStorypointsSelected;
        public bool IsBurndownByStorypointsSelected
        {
            get { return _IsBurndownByStorypointsSelected; }
            set
            {
                if (_IsBurndownByStorypointsSelected != value)
                {
                    _IsBurndownByStorypointsSelected = value; OnPropertyChanged("IsBurndownByStorypointsSelected");
                    // A false-to-true change here calls only ShowBurndownByStorypointsEvent; the
                    // other burndown handlers are not touched.
                    if (value && ShowBurndownByStorypointsEvent != null)
                        ShowBurndownByStorypointsEvent(null, EventArgs.Empty);
                }
            }
        }
        
        /// <summary>
        /// Handler for the task-count burndown entry.
        /// </summary>
        public EventHandler ShowBurndownByTasksEvent;

        public bool IsBurndownByTasksSelectedSetter
        {
            set
            {
                _IsBurndownByTasksSelected = value;
                OnPropertyChanged("IsBurndownByTasksSelected");
            }
        }
        private bool _IsBurndownByTasksSelected;
        public bool IsBurndownByTasksSelected
        {
            get { return _IsBurndownByTasksSelected; }
            set
            {
                if (_IsBurndownByTasksSelected != value)
                {
                    _IsBurndownByTasksSelected = value; OnPropertyChanged("IsBurndownByTasksSelected");
                    if (value && ShowBurndownByTasksEvent != null)
                        ShowBurndownByTasksEvent(null, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Handler for the general burndown entry, kept separate from the three variant entries
        /// above, so selecting it calls only ShowBurndownEvent.
        /// </summary>
        public EventHandler ShowBurndownEvent;
        public bool IsBurndownSelectedSetter
        {
            set
            {
                _IsBurndownSelected = value;
                OnPropertyChanged("IsBurndownSelected");
            }
        }
        private bool _IsBurndownSelected;
        public bool IsBurndownSelected
        {
            get { return _IsBurndownSelected; }
            set
            {
                if (_IsBurndownSelected != value)
                {
                    _IsBurndownSelected = value; OnPropertyChanged("IsBurndownSelected");
                    if (value && ShowBurndownEvent != null)
                        ShowBurndownEvent(null, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Time charts
        /// <summary>
        /// Handler for the time report split by user; it is distinct from ShowTimeByUsersEvent
        /// below, which has its own flag.
        /// </summary>
        public EventHandler ShowTimeReportByUserEvent;
        public bool IsTimeReportByUserSelectedSetter
        {
            set
            {
                _IsTimeReportByUserSelected = value;
                OnPropertyChanged("IsTimeReportByUserSelected");
            }
        }
        private bool _IsTimeReportByUserSelected;
        public bool IsTimeReportByUserSelected
        {
            get { return _IsTimeReportByUserSelected; }
            set
            {
                if (_IsTimeReportByUserSelected != value)
                {
                    _IsTimeReportByUserSelected = value; OnPropertyChanged("IsTimeReportByUserSelected");
                    // The braces add nothing; the body is the same single handler call as in the
                    // other selection properties.
                    if (value && ShowTimeReportByUserEvent != null)
                    {
                        ShowTimeReportByUserEvent(null, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Handler for the time report split by task.
        /// </summary>
        public EventHandler ShowTimeReportByTaskEvent;
        public bool IsTimeReportByTaskSelectedSetter
        {
            set
            {
                _IsTimeReportByTaskSelected = value;
                OnPropertyChanged("IsTimeReportByTaskSelected");
            }
        }
        private bool _IsTimeReportByTaskSelected;
        public bool IsTimeReportByTaskSelected
        {
            get { return _IsTimeReportByTaskSelected; }
            set
            {
                if (_IsTimeReportByTaskSelected != value)
                {
                    _IsTimeReportByTaskSelected = value; OnPropertyChanged("IsTimeReportByTaskSelected");
                    if (value && ShowTimeReportByTaskEvent != null)
                        ShowTimeReportByTaskEvent(null, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Handler for the monthly report by task, called from IsMonthlyByTaskSelected only.
        /// </summary>
        public EventHandler ShowMonthlyByTaskEvent;
        public bool IsMonthlyByTaskSelectedSetter
        {
            set
            {
                _IsMonthlyByTaskSelected = value;
                OnPropertyChanged("IsMonthlyByTaskSelected");
            }
        }
        private bool _IsMonthlyByTaskSelected;
        public bool IsMonthlyByTaskSelected
        {
            get { return _IsMonthlyByTaskSelected; }
            set
            {
                if (_IsMonthlyByTaskSelected != value)
                {
                    _IsMonthlyByTaskSelected = value; OnPropertyChanged("IsMonthlyByTaskSelected");
                    if (value && ShowMonthlyByTaskEvent != null)
                        ShowMonthlyByTaskEvent(null, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Handler for the monthly report by category.
        /// </summary>
        public EventHandler ShowMonthlyByCategoryEvent;

        public bool IsMonthlyByCategorySelectedSetter
        {
            set
            {
                _IsMonthlyByCategorySelected = value;
                OnPropertyChanged("IsMonthlyByCategorySelected");
            }
        }
        private bool _IsMonthlyByCategorySelected;
        public bool IsMonthlyByCategorySelected
        {
            get { return _IsMonthlyByCategorySelected; }
            set
            {
                if (_IsMonthlyByCategorySelected != value)
                {
                    _IsMonthlyByCategorySelected = value; OnPropertyChanged("IsMonthlyByCategorySelected");
                    if (value && ShowMonthlyByCategoryEvent != null)
                        ShowMonthlyByCategoryEvent(null, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// The handler name is singular, ShowTimeByMonthEvent, while both properties use
        /// IsTimeByMonthsSelected. Only the IsTimeByMonthsSelected setter calls it.
        /// </summary>
        public EventHandler ShowTimeByMonthEvent;
        public bool IsTimeByMonthsSelectedSetter
        {
            set
            {
                _IsTimeByMonthsSelected = value;
                OnPropertyChanged("IsTimeByMonthsSelected");
            }
        }
        private bool _IsTimeByMonthsSelected;
        public bool IsTimeByMonthsSelected
        {
            get { return _IsTimeByMonthsSelected; }
            set
            {
                if (_IsTimeByMonthsSelected != value)
                {
                    _IsTimeByMonthsSelected = value; OnPropertyChanged("IsTimeByMonthsSelected");
                    if (value && ShowTimeByMonthEvent != null)
                        ShowTimeByMonthEvent(null, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Handler for the time-by-users entry; it is independent of ShowTimeReportByUserEvent.
        /// </summary>
        public EventHandler ShowTimeByUsersEvent;
        public bool IsTimeByUsersSelectedSetter
        {
            set
            {
                _IsTimeByUsersSelected = value;
                OnPropertyChanged("IsTimeByUsersSelected");
            }
        }
        private bool _IsTimeByUsersSelected;
        public bool IsTimeByUsersSelected
        {
            get { return _IsTimeByUsersSelected; }
            set
            {
                if (_IsTimeByUsersSelected != value)
                {
                    _IsTimeByUsersSelected = value; OnPropertyChanged("IsTimeByUsersSelected");
                    if (value && ShowTimeByUsersEvent != null)
                        ShowTimeByUsersEvent(null, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Handler for the general time reports entry.
        /// </summary>
        public EventHandler ShowTimeReportsEvent;
        public bool IsTimeReportsSelectedSetter
        {
            set
            {
                _IsTimeReportsSelected = value;
                OnPropertyChanged("IsTimeReportsSelected");
            }
        }
        private bool _IsTimeReportsSelected;
        public bool IsTimeReportsSelected
        {
            get { return _IsTimeReportsSelected; }
            set
            {
                if (_IsTimeReportsSelected != value)
                {
                    _IsTimeReportsSelected = value; OnPropertyChanged("IsTimeReportsSelected");
                    if (value && ShowTimeReportsEvent != null)
                        ShowTimeReportsEvent(null, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Task Report

        /// <summary>
        /// Called from three properties: IsTaskTotalsSelected when it turns true, and both
        /// task-totals filter flags on any change.
        /// </summary>
        public EventHandler ShowTaskTotalsEvent;

        /// <summary>
        /// Store-and-notify path for the task-totals selection; it does not call
        /// ShowTaskTotalsEvent.
        /// </summary>
        public bool IsTaskTotalsSelectedSetter
        {
            set
            {
                _IsTaskTotalsSelected = value;
                OnPropertyChanged("IsTaskTotalsSelected");
            }
        }

        private bool _IsTaskTotalsSelected;
        public bool IsTaskTotalsSelected
        {
            get
            {
                return _IsTaskTotalsSelected;
            }
            set
            {
                if (_IsTaskTotalsSelected != value)
                {
                    _IsTaskTotalsSelected = value;
                    OnPropertyChanged("IsTaskTotalsSelected");
                    if (value && ShowTaskTotalsEvent != null)
                        ShowTaskTotalsEvent(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Starts true, unlike the selection flags and _IsTaskTotalsUnderestimatedOnly, which start
        /// false.
        /// </summary>
        private bool _IsTaskTotalsWithEstimateOnly = true;


        private bool _IsTaskTotalsUnderestimatedOnly;

        public bool IsTaskTotalsUnderestimatedOnly
        {
            get { return _IsTaskTotalsUnderestimatedOnly; }
            set
            {
                if (_IsTaskTotalsUnderestimatedOnly != value)
                {
                    _IsTaskTotalsUnderestimatedOnly = value;
                    OnPropertyChanged("IsTaskTotalsUnderestimatedOnly");
                    // Unlike the selection properties, this calls ShowTaskTotalsEvent for both
                    // true and false, and even when task totals is not the selected report. For
                    // example, toggling the flag on and then off calls the handler twice.
                    if (ShowTaskTotalsEvent != null)
                        ShowTaskTotalsEvent(null, EventArgs.Empty);
                }
            }
        }


        public bool IsTaskTotalsWithEstimateOnly
        {
            get { return _IsTaskTotalsWithEstimateOnly; }
            set
            {
                if (_IsTaskTotalsWithEstimateOnly != value)
                {
                    _IsTaskTotalsWithEstimateOnly = value;
                    OnPropertyChanged("IsTaskTotalsWithEstimateOnly");
                    // Same unconditional call as IsTaskTotalsUnderestimatedOnly, so a handler
                    // cannot tell from the event which of the two flags changed and has to read
                    // both.
                    if (ShowTaskTotalsEvent != null)
                        ShowTaskTotalsEvent(null, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Lead/cycle
        /// <summary>
        /// Handler for the lead time entry.
        /// </summary>
        public EventHandler ShowLeadtimeEvent;
        public bool IsLeadtimeSelectedSetter
        {
            set
            {
                _IsLeadtimeSelected = value;
                OnPropertyChanged("IsLeadtimeSelected");
            }
        }
        private bool _IsLeadtimeSelected;
        public bool IsLeadtimeSelected
        {
            get { return _IsLeadtimeSelected; }
            set
            {
                if (_IsLeadtimeSelected != value)
                {
                    _IsLeadtimeSelected = value; OnPropertyChanged("IsLeadtimeSelected");
                    if (value && ShowLeadtimeEvent != null)
                        ShowLeadtimeEvent(null, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Handler for the cycle time entry.
        /// </summary>
        public EventHandler ShowCycletimeEvent;
        public bool IsCycletimeSelectedSetter
        {
            set
            {
                _IsCycletimeSelected = value;
                OnPropertyChanged("IsCycletimeSelected");
            }
        }
        private bool _IsCycletimeSelected;
        public bool IsCycletimeSelected
        {
            get { return _IsCycletimeSelected; }
            set
            {
                if (_IsCycletimeSelected != value)
                {
                    _IsCycletimeSelected = value; OnPropertyChanged("IsCycletimeSelected");
                    if (value && ShowCycletimeEvent != null)
                        ShowCycletimeEvent(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Handler for the lead time histogram, separate from ShowLeadtimeEvent.
        /// </summary>
        public EventHandler ShowLeadtimeHistogramEvent;
        public bool IsLeadtimeHistogramSelectedSetter
        {
            set
            {
                _IsLeadtimeHistogramSelected = value;
                OnPropertyChanged("IsLeadtimeHistogramSelected");
            }
        }
        private bool _IsLeadtimeHistogramSelected;
        public bool IsLeadtimeHistogramSelected
        {
            get { return _IsLeadtimeHistogramSelected; }
            set
            {
                if (_IsLeadtimeHistogramSelected != value)
                {
                    _IsLeadtimeHistogramSelected = value; OnPropertyChanged("IsLeadtimeHistogramSelected");
                    if (value && ShowLeadtimeHistogramEvent != null)
                        ShowLeadtimeHistogramEvent(null, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Handler for the cycle time histogram, separate from ShowCycletimeEvent.
        /// </summary>
        public EventHandler ShowCycletimeHistogramEvent;
        public bool IsCycletimeHistogramSelectedSetter
        {
            set
            {
                _IsCycletimeHistogramSelected = value;
                OnPropertyChanged("IsCycletimeHistogramSelected");
            }
        }
        private bool _IsCycletimeHistogramSelected;
        public bool IsCycletimeHistogramSelected
        {
            get { return _IsCycletimeHistogramSelected; }
            set
            {
                if (_IsCycletimeHistogramSelected != value)
                {
                    _IsCycletimeHistogramSelected = value; OnPropertyChanged("IsCycletimeHistogramSelected");
                    if (value && ShowCycletimeHistogramEvent != null)
                        ShowCycletimeHistogramEvent(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Handler for the combined lead and cycle grid.
        /// </summary>
        public EventHandler ShowLeadCycleGridEvent;
        public bool IsLeadCycleGridSelectedSetter
        {
            set
            {
                _IsLeadCycleGridSelected = value;
                OnPropertyChanged("IsLeadCycleGridSelected");
            }
        }
        private bool _IsLeadCycleGridSelected;
        public bool IsLeadCycleGridSelected
        {
            get { return _IsLeadCycleGridSelected; }
            set
            {
                if (_IsLeadCycleGridSelected != value)
                {
                    _IsLeadCycleGridSelected = value; OnPropertyChanged("IsLeadCycleGridSelected");
                    if (value && ShowLeadCycleGridEvent != null)
                        ShowLeadCycleGridEvent(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Shared by IsUnderestimatedOnly and IsOnlyWithEstimate. It works as a change notice,
        /// called on every real change of either flag whatever the new value.
        /// </summary>
        public EventHandler IsUnderestimatedChangedEvent;
        /// <summary>
        /// Starts false, while _IsOnlyWithEstimate starts true.
        /// </summary>
        private bool _IsUnderestimatedOnly;

        public bool IsUnderestimatedOnly
        {
            get { return _IsUnderestimatedOnly; }
            set
            {
                if (_IsUnderestimatedOnly != value)
                {
                    _IsUnderestimatedOnly = value;
                    OnPropertyChanged("IsUnderestimatedOnly");
                    // Calls for false as well as true, with no check of which lead or cycle report
                    // is selected.
                    if (IsUnderestimatedChangedEvent != null)
                        IsUnderestimatedChangedEvent(null, EventArgs.Empty);
                }
            }
        }

        private bool _IsOnlyWithEstimate = true;

        public bool IsOnlyWithEstimate
        {
            get { return _IsOnlyWithEstimate; }
            set
            {
                if (_IsOnlyWithEstimate != value)
                {
                    _IsOnlyWithEstimate = value;
                    OnPropertyChanged("IsOnlyWithEstimate");
                    // Raises IsUnderestimatedChangedEvent rather than a handler of its own, so a
                    // handler has to re-read both flags to learn which one changed.
                    if (IsUnderestimatedChangedEvent != null)
                        IsUnderestimatedChangedEvent(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Handler for the workflow report entry.
        /// </summary>
        public EventHandler ShowWorkflowEvent;
        public bool IsWorkflowSelectedSetter
        {
            set
            {
                _IsWorkflowSelected = value;
                OnPropertyChanged("IsWorkflowSelected");
            }
        }
        private bool _IsWorkflowSelected;
        public bool IsWorkflowSelected
        {
            get { return _IsWorkflowSelected; }
            set
            {
                if (_IsWorkflowSelected != value)
                {
                    _IsWorkflowSelected = value; OnPropertyChanged("IsWorkflowSelected");
                    // As with the other entries, deselecting the workflow report only updates the
                    // flag and its binding.
                    if (value && ShowWorkflowEvent != null)
                        ShowWorkflowEvent(null, EventArgs.Empty);
                }
            }
        }
        #endregion

        private ReportFilterViewModel _FilterViewModel;
        public ReportFilterViewModel FilterViewModel
        {
            get { return _FilterViewModel; }
            set
            {
                // ReferenceEquals compares identity. Assigning the same instance again is ignored,
                // while a different instance with identical filter values still replaces the
                // stored one and notifies.
                if (!ReferenceEquals(_FilterViewModel, value))
                {
                    _FilterViewModel = value;
                    OnPropertyChanged("FilterViewModel");
                }
            }
        }
        /// <summary>
        /// These auto-properties raise no PropertyChanged, so a binding that has already read one
        /// does not see a later assignment made through this class.
        /// </summary>
        public ICommand ShowPrintViewCommand { get; set; }
        public ICommand ChangeLayoutCommand { get; set; }
        public ICommand ExportToExcelCommand { get; set; }
    }
}
