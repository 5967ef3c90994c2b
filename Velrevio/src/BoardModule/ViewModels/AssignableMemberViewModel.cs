/*
 * Bindable data of one assignee choice. Each property raises PropertyChanged only when the new
 * value differs, so assigning the same value again leaves bindings untouched. The class holds no
 * behaviour of its own; AssignCommand and every value are set by whoever builds the list.
 */
using Velrevio.Common;
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// A workspace member the task can be assigned to from the task details popup.
    /// </summary>
    public class AssignableMemberViewModel : ViewModel
    {
        private Guid _UserId;
        public Guid UserId { get { return _UserId; } set { if (_UserId != value) { _UserId = value; OnPropertyChanged(nameof(UserId)); } } }
        private string _Firstname;
        public string Firstname { get { return _Firstname; } set { if (_Firstname != value) { _Firstname = value; OnPropertyChanged(nameof(Firstname)); } } }
        private string _Lastname;
        public string Lastname { get { return _Lastname; } set { if (_Lastname != value) { _Lastname = value; OnPropertyChanged(nameof(Lastname)); } } }
        private ImageSource _UserPhoto;
        public ImageSource UserPhoto { get { return _UserPhoto; } set { if (_UserPhoto != value) { _UserPhoto = value; OnPropertyChanged(nameof(UserPhoto)); } } }
        private bool _UserHasPhoto;
        public bool UserHasPhoto { get { return _UserHasPhoto; } set { if (_UserHasPhoto != value) { _UserHasPhoto = value; OnPropertyChanged(nameof(UserHasPhoto)); } } }
        /// <summary>
        /// Bound state only; nothing in this class reads it to filter the member out.
        /// </summary>
        private bool _IsVisibleInTeam;
        public bool IsVisibleInTeam { get { return _IsVisibleInTeam; } set { if (_IsVisibleInTeam != value) { _IsVisibleInTeam = value; OnPropertyChanged(nameof(IsVisibleInTeam)); } } }
        /// <summary>
        /// Null until assigned from outside; a bound button with a null command does nothing.
        /// </summary>
        public ICommand AssignCommand { get; set; }
    }
}
