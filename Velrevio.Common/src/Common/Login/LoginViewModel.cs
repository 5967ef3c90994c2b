/*
 * Holds the login dialog's state as change-notifying properties: the user's entries, a validation
 * message for each, the server details, the accept and cancel commands, and flags. Each setter
 * stores the value and calls OnPropertyChanged with the property's name only when the new value
 * differs. Assigning an equal value therefore raises no notification. Strings compare by value,
 * while commands compare by reference.
 */
using System.Windows.Input;

namespace Velrevio.Common.Login
{
    /// <summary>
    /// OnPropertyChanged comes from the ViewModel base class; the names passed to it are string
    /// literals that must match the property names, or bindings will not refresh.
    /// </summary>
    public class LoginViewModel : ViewModel
    {
        /// <summary>
        /// Filled from the failure details when the dialog opens; EntryChanged clears it to an
        /// empty string on any edit.
        /// </summary>
        private string _ErrorMessage;
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set 
            {
                // This inequality guard appears in every setter: it stops a notification when the
                // value is unchanged.
                if (_ErrorMessage != value)
                {
                    _ErrorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }

        /// <summary>
        /// Kept apart from ServerUrl; setting one does not change the other.
        /// </summary>
        private string _ServerName;
        public string ServerName
        {
            get { return _ServerName; }
            set 
            {
                if (_ServerName != value)
                {
                    _ServerName = value;
                    OnPropertyChanged("ServerName");
                }
            }
        }

        /// <summary>
        /// Set by the login controller after the remembered values for this same URL have been
        /// read.
        /// </summary>
        private string _ServerUrl;
        public string ServerUrl
        {
            get { return _ServerUrl; }
            set 
            {
                if (_ServerUrl != value)
                {
                    _ServerUrl = value;
                    OnPropertyChanged("ServerUrl");
                }
            }
        }
    
        /// <summary>
        /// Starts false and is separate from AllowCreateNewUser, which the controller copies from
        /// the failure details.
        /// </summary>
        private bool _CreateNewUser = false;
        public bool CreateNewUser
        {
            get { return _CreateNewUser; }
            set 
            {
                if (_CreateNewUser != value)
                {
                    _CreateNewUser = value;
                    OnPropertyChanged("CreateNewUser");
                }
            }
        }

        /// <summary>
        /// The account name as entered, which may include a domain prefix; the controller splits it
        /// into Domain and Username.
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
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Set to a localized text by EntryChanged when Name is empty, and to an empty string
        /// otherwise.
        /// </summary>
        private string _NameMessage;
        public string NameMessage
        {
            get { return _NameMessage; }
            set
            {
                if (_NameMessage != value)
                {
                    _NameMessage = value;
                    OnPropertyChanged("NameMessage");
                }
            }
        }

        /// <summary>
        /// The dialog's PasswordBox cannot bind, so the dialog code copies each change into this
        /// property. It also shows this value when the view model becomes its DataContext.
        /// </summary>
        private string _Password;
        public string Password
        {
            get { return _Password; }
            set 
            {
                if (_Password != value)
                {
                    _Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// EntryChanged resets it to an empty string whenever an observed entry changes.
        /// </summary>
        private string _PasswordMessage;
        public string PasswordMessage
        {
            get { return _PasswordMessage; }
            set
            {
                if (_PasswordMessage != value)
                {
                    _PasswordMessage = value;
                    OnPropertyChanged("PasswordMessage");
                }
            }
        }

        /// <summary>
        /// Filled from the second PasswordBox; its changes are among those the controller's
        /// observer watches.
        /// </summary>
        private string _RepeatPassword;
        public string RepeatPassword
        {
            get { return _RepeatPassword; }
            set 
            {
                if (_RepeatPassword != value)
                {
                    _RepeatPassword = value;
                    OnPropertyChanged("RepeatPassword");
                }
            }
        }

        /// <summary>
        /// Prefilled with the first word of the full name looked up for Name.
        /// </summary>
        private string _FirstName;
        public string FirstName
        {
            get { return _FirstName; }
            set 
            {
                if (_FirstName != value)
                {
                    _FirstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }

        /// <summary>
        /// Set by EntryChanged when FirstName is empty.
        /// </summary>
        private string _FirstnameMessage;
        public string FirstnameMessage
        {
            get { return _FirstnameMessage; }
            set
            {
                if (_FirstnameMessage != value)
                {
                    _FirstnameMessage = value;
                    OnPropertyChanged("FirstnameMessage");
                }
            }
        }

        /// <summary>
        /// Prefilled with the second word of the looked-up full name, if there is one.
        /// </summary>
        private string _LastName;
        public string LastName
        {
            get { return _LastName; }
            set 
            {
                if (_LastName != value)
                {
                    _LastName = value;
                    OnPropertyChanged("LastName");
                }
            }
        }

        /// <summary>
        /// Optional: the controller checks its format only when it is non-empty.
        /// </summary>
        private string _Email;
        public string Email
        {
            get { return _Email; }
            set
            {
                if (_Email != value)
                {
                    _Email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        /// <summary>
        /// Holds the invalid-format text or an empty string; EntryChanged sets it on every call.
        /// </summary>
        private string _EmailMessage;
        public string EmailMessage
        {
            get { return _EmailMessage; }
            set
            {
                if (_EmailMessage != value)
                {
                    _EmailMessage = value;
                    OnPropertyChanged("EmailMessage");
                }
            }
        }

        /// <summary>
        /// Set by EntryChanged when LastName is empty.
        /// </summary>
        private string _LastnameMessage;
        public string LastnameMessage
        {
            get { return _LastnameMessage; }
            set
            {
                if (_LastnameMessage != value)
                {
                    _LastnameMessage = value;
                    OnPropertyChanged("LastnameMessage");
                }
            }
        }

        /// <summary>
        /// Replaced with a new command each time the dialog opens; the reference comparison means
        /// each replacement raises a notification.
        /// </summary>
        private ICommand _AcceptCommand;
        public ICommand AcceptCommand
        {
            get { return _AcceptCommand; }
            set
            {
                if (_AcceptCommand != value)
                {
                    _AcceptCommand = value;
                    OnPropertyChanged("AcceptCommand");
                }
            }
        }

        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get { return _CancelCommand; }
            set
            {
                if (_CancelCommand != value)
                {
                    _CancelCommand = value;
                    OnPropertyChanged("CancelCommand");
                }
            }
        }

        /// <summary>
        /// Empty when Name does not contain exactly one backslash.
        /// </summary>
        private string _Domain;
        public string Domain
        {
            get { return _Domain; }
            set
            {
                if (_Domain != value)
                {
                    _Domain = value;
                    OnPropertyChanged("Domain");
                }
            }
        }

        /// <summary>
        /// The part of Name after its single backslash, or the whole of Name otherwise.
        /// </summary>
        private string _Username;
        public string Username
        {
            get { return _Username; }
            set
            {
                if (_Username != value)
                {
                    _Username = value;
                    OnPropertyChanged("Username");
                }
            }
        }

        /// <summary>
        /// Copied from the failure details each time the dialog opens.
        /// </summary>
        private bool _AllowCreateNewUser;
        public bool AllowCreateNewUser
        {
            get { return _AllowCreateNewUser; }
            set 
            {
                if (_AllowCreateNewUser != value)
                {
                    _AllowCreateNewUser = value;
                    OnPropertyChanged("AllowCreateNewUser");
                }
            }
        }

        /// <summary>
        /// Starts false; nothing in the login controller's base sets it.
        /// </summary>
        private bool _IsLoading = false;
        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                if (_IsLoading != value)
                {
                    _IsLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        /// <summary>
        /// Read per server URL when the dialog opens; when true, the remembered name and password
        /// replace the Windows account name.
        /// </summary>
        private bool _RememberMe = false;
        public bool RememberMe
        {
            get { return _RememberMe; }
            set
            {
                if (_RememberMe != value)
                {
                    _RememberMe = value;
                    OnPropertyChanged("RememberMe");
                }
            }
        }
    }
}
