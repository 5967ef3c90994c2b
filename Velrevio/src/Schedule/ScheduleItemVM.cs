/*
 * View model for one task bar in the schedule, holding its id, dates, layout values and commands,
 * all set from outside. Only TfsId and IsCompleted raise change notifications through the base
 * ViewModel's OnPropertyChanged. Every other property is a plain auto-property, so changing it
 * raises no notification.
 */
using Velrevio.Common;
using System;
using System.Collections.Generic;
using Velrevio.Model;
using System.Windows.Input;

namespace Velrevio.Schedule
{
    public class ScheduleItemVM : ViewModel
    {
        private string _TfsId;
        public Guid TaskId { get; set; }
        public string Title { get; set; }

        public string TfsId
        {
            // Returns the stored id with a "#" prefix, so "42" reads back as "#42". A null or
            // empty id reads back as null.
            get
            {
                if (!String.IsNullOrEmpty(_TfsId))
                    return "#" + _TfsId;
                else return null;
            }
            set
            {
                // Compares against the raw stored value, not the prefixed getter result, so
                // assigning the same id again raises no notification.
                if (value == _TfsId)
                    return;

                _TfsId = value;
                OnPropertyChanged("TfsId");
            }
        }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsIdVisible { get; set; }
        public int? Color { get; set; }
        public bool IsSelected { get; set; }
        public bool StartVisible { get; set; }
        public bool EndVisible { get; set; }
        public bool _IsCompleted;
        public bool IsCompleted
        {
            get { return _IsCompleted; }
            // Raises IsCompleted only on an actual change, so setting the same value twice
            // notifies once.
            set { if (_IsCompleted != value)
                {
                    _IsCompleted = value;
                    OnPropertyChanged("IsCompleted");
                } }
        }
        public int Level { get; set; }
        public int VisibleLengthInDays { get; set; }
        public bool AreDatesVisible { get; set; }
        public int VisibleStartIndex { get; set; }
        public double ItemWidth { get; set; }

        public List<ScheduleContextRow> RowsForContext { get; set; }

        public ICommand ShowDetailsCommand { get; set; }
        public ICommand DeepLinkCommand { get; set; }
        public ICommand CompleteTaskCommand { get; set; }
        public ICommand UncompleteTaskCommand { get; set; }
        public ICommand MoveTaskToRowCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand ArchiveCommand { get; set; }
        
    }
}
