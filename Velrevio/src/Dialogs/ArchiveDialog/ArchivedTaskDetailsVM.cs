/*
 * Display model for one archived task's details window. The controller fills every property before
 * the window gets its DataContext, so the plain auto-properties need no change notification. Only
 * SelectedBoard notifies, because the user changes it while the window is open and
 * RestoreTaskCommand depends on it.
 */
using Velrevio.Common;
using Velrevio.Model;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Velrevio.Dialogs.ArchiveDialog
{
    public class ArchivedTaskDetailsVM : ViewModel
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public int ItemId { get; set; }
        public string Description { get; set; }
        public double? Estimation { get; set; }
        public double? StoryPoints { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string AssignedUser { get; set; }
        public string Alert { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// These four collections are null when their section has no entries.
        /// </summary>
        public IEnumerable<CommentVM> Comments { get; set; }
        public IEnumerable<AttachmentVM> Attachments { get; set; }
        public IEnumerable<LoggedActivityVM> LoggedActivities { get; set; }
        public IEnumerable<ChildTaskVM> ChildTasks { get; set; }
        public IEnumerable<Board> Boards { get; set; }
        public ICommand RestoreTaskCommand { get; set; }

        private Board _SelectedBoard;
        public Board SelectedBoard
        {
            get { return _SelectedBoard; }
            set
            {
                if (_SelectedBoard != value)
                {
                    _SelectedBoard = value;
                    OnPropertyChanged("SelectedBoard");
                }
            }
        }
    }
}
