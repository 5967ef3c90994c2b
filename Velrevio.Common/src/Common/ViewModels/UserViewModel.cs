using System;

namespace Velrevio.Common.ViewModels
{
    /// <summary>
    /// A user as shown in member lists: names, selection and team visibility.
    /// </summary>
    public class UserViewModel : ViewModel
    {
        private Guid _UserId;
        public Guid UserId
        {
            get { return _UserId; }
            // Each setter notifies only when the value actually changes, so assigning the same
            // value raises nothing. The name passed must stay equal to the property name when
            // renaming, since listeners match on it.
            set { if (_UserId != value) { _UserId = value; OnPropertyChanged("UserId"); } }
        }

        private string _Username;
        public string Username
        {
            get { return _Username; }
            set { if (_Username != value) { _Username = value; OnPropertyChanged("Username"); } }
        }

        private string _Firstname;
        public string Firstname
        {
            get { return _Firstname; }
            set { if (_Firstname != value) { _Firstname = value; OnPropertyChanged("Firstname"); } }
        }

        private string _Lastname;
        public string Lastname
        {
            get { return _Lastname; }
            set { if (_Lastname != value) { _Lastname = value; OnPropertyChanged("Lastname"); } }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { if (_IsSelected != value) { _IsSelected = value; OnPropertyChanged("IsSelected"); } }
        }

        private bool _IsVisibleInTeam;
        public bool IsVisibleInTeam
        {
            get { return _IsVisibleInTeam; }
            set { if (_IsVisibleInTeam != value) { _IsVisibleInTeam = value; OnPropertyChanged("IsVisibleInTeam"); } }
        }
    }
}
