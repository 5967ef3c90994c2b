/*
 * Holds the archive dialog's filter state, results and commands for binding. Each filter property
 * raises PropertyChanged only when its value actually changes. The controller reads these
 * properties on a worker thread when a search starts, and it writes the results and NoTasks on the
 * dispatcher.
 */
using Velrevio.Common;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.Dialogs.ArchiveDialog
{
    public class ArchiveDialogVM : ViewModel
    {
        private string _SearchName;
        public string SearchName
        {
            get { return _SearchName; }
            set
            {
                if (_SearchName != value)
                {
                    _SearchName = value;
                    OnPropertyChanged("SearchName");
                }
            }
        }

        private DateTime? _StartDate;
        public DateTime? StartDate
        {
            get { return _StartDate; }
            set
            {
                if (_StartDate != value)
                {
                    _StartDate = value;
                    OnPropertyChanged("StartDate");
                }
            }
        }


        private DateTime? _EndDate;
        public DateTime? EndDate
        {
            get { return _EndDate; }
            set
            {
                if (_EndDate != value)
                {
                    _EndDate = value;
                    OnPropertyChanged("EndDate");
                }
            }
        }

        private int? _ItemId;
        public int? ItemId
        {
            get { return _ItemId; }
            set
            {
                if (_ItemId != value)
                {
                    _ItemId = value;
                    OnPropertyChanged("ItemId");
                }
            }
        }

        /// <summary>
        /// Starts as true, so the empty state shows before the first search. After each successful
        /// search it is true only when no rows came back.
        /// </summary>
        private bool _NoTasks = true;
        public bool NoTasks
        {
            get { return _NoTasks; }
            set
            {
                if (_NoTasks != value)
                {
                    _NoTasks = value;
                    OnPropertyChanged("NoTasks");
                }
            }
        }


        public ICommand CloseCommand { get; set; }
        public ICommand SearchCommand { get; set; }
        public ICommand ClearFilterCommand { get; set; }
        /// <summary>
        /// Assigned once by the controller and then only changed in place, so the property itself
        /// does not notify.
        /// </summary>
        public ObservableCollection<ArchivedTaskVM> Tasks { get; set; }
    }
}
