/*
 * Bindable state for the changelog manager: a root view model holding the close and delete-all
 * commands and two observable row lists, plus row models for work changes and move logs. Each
 * setter stores the new value and calls OnPropertyChanged with the property's name only when it
 * differs from the current one, so assigning an equal value raises nothing. The controller fills
 * these objects once per load, and afterwards it changes only the contents of the lists.
 */
using Velrevio.Common;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.Ribbon.Configure.ChangelogManager.ViewModels
{
    public class ChangelogManagerViewModel : ViewModel
    {
        public ICommand CloseManagerCommand
        {
            get { return _CloseManagerCommand; }
            set { if (_CloseManagerCommand != value) 
                { 
                    _CloseManagerCommand = value; 
                    OnPropertyChanged("CloseManagerCommand"); 
                } 
            }
        }

        private ICommand _CloseManagerCommand;

        /// <summary>
        /// The controller fills this newest first. Single deletes call Remove and bulk deletes call
        /// Clear, which the ObservableCollection reports itself; only assigning a new collection
        /// raises WorkChanges.
        /// </summary>
        public ObservableCollection<WorkChangesViewModel> WorkChanges
        {
            get { return _WorkChanges; }
            set { if (_WorkChanges != value) { _WorkChanges = value; OnPropertyChanged("WorkChanges"); } }
        }

        private ObservableCollection<WorkChangesViewModel> _WorkChanges;

        public ICommand DeleteAllMovelogs
        {
            get { return _DeleteAllMovelogs; }
            set { if (_DeleteAllMovelogs != value) { _DeleteAllMovelogs = value; OnPropertyChanged("DeleteAllMovelogs"); } }
        }

        private ICommand _DeleteAllMovelogs;

        public ICommand DeleteAllChangelogs
        {
            get { return _DeleteAllChangelogs; }
            set { if (_DeleteAllChangelogs != value) { _DeleteAllChangelogs = value; OnPropertyChanged("DeleteAllChangelogs"); } }
        }

        private ICommand _DeleteAllChangelogs;

        public ICommand DeleteAllWorkChangelogs
        {
            get { return _DeleteAllWorkChangelogs; }
            set { if (_DeleteAllWorkChangelogs != value) { _DeleteAllWorkChangelogs = value; OnPropertyChanged("DeleteAllWorkChangelogs"); } }
        }

        private ICommand _DeleteAllWorkChangelogs;

        /// <summary>
        /// Holds only move logs rated "+1" or "-1". As with WorkChanges, later removals go through
        /// the collection rather than a new assignment.
        /// </summary>
        public ObservableCollection<MoveLogsViewModel> MoveLogs
        {
            get { return _MoveLogs; }
            set { if (_MoveLogs != value) { _MoveLogs = value; OnPropertyChanged("MoveLogs"); } }
        }

        private ObservableCollection<MoveLogsViewModel> _MoveLogs;             
    }

    /// <summary>
    /// One move-log row; its DeleteMovelog command passes its Id with code 0 to ExecuteDeleteLog.
    /// </summary>
    public class MoveLogsViewModel : ViewModel
    {
        public ICommand DeleteMovelog
        {
            get { return _DeleteMovelog; }
            set { if (_DeleteMovelog != value) { _DeleteMovelog = value; OnPropertyChanged("DeleteMovelog"); } }
        }

        private ICommand _DeleteMovelog;

        public Guid Id
        {
            get { return _Id; }
            set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } }
        }

        private Guid _Id;

        /// <summary>
        /// "+1" when the task ends in a non-target lane after starting in a target lane or being
        /// added. "-1" when it ends in a target lane, or is removed, after starting in a non-target
        /// lane.
        /// </summary>
        public string AfterMoveState
        {
            get { return _AfterMoveState; }
            set { if (_AfterMoveState != value) { _AfterMoveState = value; OnPropertyChanged("AfterMoveState"); } }
        }

        private string _AfterMoveState;

        public string TaskName
        {
            get { return _TaskName; }
            set { if (_TaskName != value) { _TaskName = value; OnPropertyChanged("TaskName"); } }
        }

        private string _TaskName;

        public DateTime Date
        {
            get { return _Date; }
            set { if (_Date != value) { _Date = value; OnPropertyChanged("Date"); } }
        }

        private DateTime _Date;

        public string UserName
        {
            get { return _UserName; }
            set { if (_UserName != value) { _UserName = value; OnPropertyChanged("UserName"); } }
        }

        private string _UserName;

        /// <summary>
        /// Localized text for a move, a removal or an addition, chosen by which lane ids the log
        /// has.
        /// </summary>
        public string Action
        {
            get { return _Action; }
            set { if (_Action != value) { _Action = value; OnPropertyChanged("Action"); } }
        }

        private string _Action;
    }

      /// <summary>
      /// One remaining-work change row; DeleteWorkChangelog passes this row's Id with code 1 to
      /// ExecuteDeleteLog.
      /// </summary>
      public class WorkChangesViewModel : ViewModel
    {
        public ICommand DeleteWorkChangelog
        {
            get { return _DeleteWorkChangelog; }
            set { if (_DeleteWorkChangelog != value) { _DeleteWorkChangelog = value; OnPropertyChanged("DeleteWorkChangelog"); } }
        }

        private ICommand _DeleteWorkChangelog;

        /// <summary>
        /// Compared by value, which lets the controller find the row again by the change's id.
        /// </summary>
        public Guid Id
        {
            get { return _Id; }
            set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } }
        }

        private Guid _Id;

        public string TaskName
        {
            get { return _TaskName; }
            set { if (_TaskName != value) { _TaskName = value; OnPropertyChanged("TaskName"); } }
        }

        private string _TaskName;

        public DateTime Date
        {
            get { return _Date; }
            set { if (_Date != value) { _Date = value; OnPropertyChanged("Date"); } }
        }

        private DateTime _Date;

        public string UserName
        {
            get { return _UserName; }
            set { if (_UserName != value) { _UserName = value; OnPropertyChanged("UserName"); } }
        }

        private string _UserName;

        /// <summary>
        /// Localized increased or decreased text, or an empty string when the estimation change is
        /// null or 0; StoryPointsAction follows the same rule for story points.
        /// </summary>
        public string EstimationAction
        {
            get { return _EstimationAction; }
            set { if (_EstimationAction != value) { _EstimationAction = value; OnPropertyChanged("EstimationAction"); } }
        }

        private string _EstimationAction;

        public string StoryPointsAction
        {
            get { return _StoryPointsAction; }
            set { if (_StoryPointsAction != value) { _StoryPointsAction = value; OnPropertyChanged("StoryPointsAction"); } }
        }

        private string _StoryPointsAction;

        /// <summary>
        /// Signed text such as "+3" or " -2", with a leading space on negatives, or null when the
        /// change is null or 0; EstimationChange uses the same format.
        /// </summary>
        public string StoryPointsChange
        {
            get { return _StoryPointsChange; }
            set { if (_StoryPointsChange != value) { _StoryPointsChange = value; OnPropertyChanged("StoryPointsChange"); } }
        }

        private string _StoryPointsChange;

        public string EstimationChange
        {
            get { return _EstimationChange; }
            set { if (_EstimationChange != value) { _EstimationChange = value; OnPropertyChanged("EstimationChange"); } }
        }

        private string _EstimationChange;

        /// <summary>
        /// Layout selector: 2 when both changes are non-zero, 1 for story points only, 0 for
        /// estimation only, and -1 when neither is; for example story points +1 and estimation 0
        /// give 1.
        /// </summary>
        public int ActionTemplate
        {
            get { return _ActionTemplate; }
            set { if (_ActionTemplate != value) { _ActionTemplate = value; OnPropertyChanged("ActionTemplate"); } }
        }

        private int _ActionTemplate;
        
    }

    /// <summary>
    /// A row shaped like MoveLogsViewModel, but with a string Id and no AfterMoveState.
    /// </summary>
    public class ChangelogsViewModel : ViewModel
    {
        public ICommand DeleteChangelog
        {
            get { return _DeleteChangelog; }
            set { if (_DeleteChangelog != value) { _DeleteChangelog = value; OnPropertyChanged("DeleteChangelog"); } }
        }

        private ICommand _DeleteChangelog;

        public string Id
        {
            get { return _Id; }
            set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } }
        }

        private string _Id;

        public string TaskName
        {
            get { return _TaskName; }
            set { if (_TaskName != value) { _TaskName = value; OnPropertyChanged("TaskName"); } }
        }

        private string _TaskName;

        public DateTime Date
        {
            get { return _Date; }
            set { if (_Date != value) { _Date = value; OnPropertyChanged("Date"); } }
        }

        private DateTime _Date;

        public string UserName
        {
            get { return _UserName; }
            set { if (_UserName != value) { _UserName = value; OnPropertyChanged("UserName"); } }
        }

        private string _UserName;

        public string Action
        {
            get { return _Action; }
            set { if (_Action != value) { _Action = value; OnPropertyChanged("Action"); } }
        }

        private string _Action;
    }


}
