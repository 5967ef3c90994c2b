/*
 * Holds the bindable state of a multi-step first-run setup: navigation commands, the current step
 * number, profile fields, storage and workspace choices, server connection status, login details
 * and the interface language. Most properties store a value and report it through
 * OnPropertyChanged only when it differs. The class runs no validation, parsing or connecting
 * itself, so callers must fill and read these values. The step-two view writes LoginPassword from
 * its password box. The language is the one exception: SelectedLanguage only accepts a change
 * after ResourceManager.Current.SetLanguageAndRestart succeeds, and SelectedLanguageModel can set
 * it without that call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Velrevio.Common.Localization;
using Velrevio.Nui.Behaviors;
using Velrevio.Ribbon;
using Velrevio.Ribbon.TemplateSelector;

namespace Velrevio.WellcomeScreen
{
    /// <summary>
    /// NextCommand, BackCommand, FinishCommand and ConnectToServer are assigned from outside; this
    /// class only stores and reports them.
    /// </summary>
    public class FirstTimeWellcomeScreenViewModel : TemplateSelectorViewModelBase
    {
        private ICommand _NextCommand;
        public ICommand NextCommand
        {
            get { return _NextCommand; }
            set
            {
                // Commands compare by reference, so assigning the same instance again raises
                // nothing, while any new instance always notifies.
                if (_NextCommand != value)
                {
                    _NextCommand = value;
                    OnPropertyChanged("NextCommand");
                }
            }
        }

        private ICommand _BackCommand;
        public ICommand BackCommand
        {
            get { return _BackCommand; }
            set
            {
                if (_BackCommand != value)
                {
                    _BackCommand = value;
                    OnPropertyChanged("BackCommand");
                }
            }
        }

        private ICommand _FinishCommand;
        public ICommand FinishCommand
        {
            get { return _FinishCommand; }
            set
            {
                if (_FinishCommand != value)
                {
                    _FinishCommand = value;
                    OnPropertyChanged("FinishCommand");
                }
            }
        }

        private int _Step;
        /// <summary>
        /// Step is a plain int with no bounds check here; any value, including negatives, is stored
        /// and reported.
        /// </summary>
        public int Step
        {
            get { return _Step; }
            set
            {
                if (_Step != value)
                {
                    _Step = value;
                    OnPropertyChanged("Step");
                }
            }
        }

        private string _Username;
        public string Username
        {
            get { return _Username; }
            set
            {
                // Strings compare by value, so an equal string raises nothing. Null and empty are
                // distinct, so switching between them still notifies.
                if (_Username != value)
                {
                    _Username = value;
                    OnPropertyChanged("Username");
                }
            }
        }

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
        /// Starts false. Nothing in this class checks Email, so the flag changes only when other
        /// code sets it.
        /// </summary>
        private bool _IsNotValidEmail = false;
        public bool IsNotValidEmail
        {
            get { return _IsNotValidEmail; }
            set
            {
                if (_IsNotValidEmail != value)
                {
                    _IsNotValidEmail = value;
                    OnPropertyChanged("IsNotValidEmail");
                }
            }
        }

        /// <summary>
        /// Starts true, unlike the other flags here.
        /// </summary>
        private bool _AutoStartEnabled = true;
        public bool AutoStartEnabled
        {
            get { return _AutoStartEnabled; }
            set
            {
                if (_AutoStartEnabled != value)
                {
                    _AutoStartEnabled = value;
                    OnPropertyChanged("AutoStartEnabled");
                }
            }
        }

        /// <summary>
        /// StoreToServer and StoreToLocalhost are independent flags. Nothing here clears one when
        /// the other is set, so both or neither can be true.
        /// </summary>
        private bool _StoreToServer;
        public bool StoreToServer
        {
            get { return _StoreToServer; }
            set
            {
                if (_StoreToServer != value)
                {
                    _StoreToServer = value;
                    OnPropertyChanged("StoreToServer");
                }
            }
        }

        private bool _StoreToLocalhost;
        public bool StoreToLocalhost
        {
            get { return _StoreToLocalhost; }
            set
            {
                if (_StoreToLocalhost != value)
                {
                    _StoreToLocalhost = value;
                    OnPropertyChanged("StoreToLocalhost");
                }
            }
        }

        /// <summary>
        /// EnteredUrl and ParsedUrl are stored separately. This class never derives ParsedUrl from
        /// EnteredUrl, so the caller must set both.
        /// </summary>
        private string _EnteredUrl;
        public string EnteredUrl
        {
            get { return _EnteredUrl; }
            set
            {
                if (_EnteredUrl != value)
                {
                    _EnteredUrl = value;
                    OnPropertyChanged("EnteredUrl");
                }
            }
        }

        private string _ParsedUrl;
        public string ParsedUrl
        {
            get { return _ParsedUrl; }
            set
            {
                if (_ParsedUrl != value)
                {
                    _ParsedUrl = value;
                    OnPropertyChanged("ParsedUrl");
                }
            }
        }

        private string _InfoText;
        public string InfoText
        {
            get { return _InfoText; }
            set
            {
                if (_InfoText != value)
                {
                    _InfoText = value;
                    OnPropertyChanged("InfoText");
                }
            }
        }

        /// <summary>
        /// Compared by reference. Adding or removing items in the current collection raises only
        /// the collection's own change events, not a Workspaces notification. Assigning a different
        /// collection raises one.
        /// </summary>
        private ObservableCollection<WorkspaceViewModel> _Workspaces;
        public ObservableCollection<WorkspaceViewModel> Workspaces
        {
            get { return _Workspaces; }
            set
            {
                if (_Workspaces != value)
                {
                    _Workspaces = value;
                    OnPropertyChanged("Workspaces");
                }
            }
        }

        private bool _OpenExistingWorkspace;
        /// <summary>
        /// OpenExistingWorkspace and CreateNewWorkspace are also independent, and nothing here
        /// keeps them exclusive.
        /// </summary>
        public bool OpenExistingWorkspace
        {
            get { return _OpenExistingWorkspace; }
            set
            {
                if (_OpenExistingWorkspace != value)
                {
                    _OpenExistingWorkspace = value;
                    OnPropertyChanged("OpenExistingWorkspace");
                }
            }
        }

        private bool _CreateNewWorkspace;
        public bool CreateNewWorkspace
        {
            get { return _CreateNewWorkspace; }
            set
            {
                if (_CreateNewWorkspace != value)
                {
                    _CreateNewWorkspace = value;
                    OnPropertyChanged("CreateNewWorkspace");
                }
            }
        }

        private string _ExistingWorkspaceURL;
        public string ExistingWorkspaceURL
        {
            get { return _ExistingWorkspaceURL; }
            set
            {
                if (_ExistingWorkspaceURL != value)
                {
                    _ExistingWorkspaceURL = value;
                    OnPropertyChanged("ExistingWorkspaceURL");
                }
            }
        }

        private string _WorkspaceName;
        public string WorkspaceName
        {
            get { return _WorkspaceName; }
            set
            {
                if (_WorkspaceName != value)
                {
                    _WorkspaceName = value;
                    OnPropertyChanged("WorkspaceName");
                }
            }
        }

        private ICommand _ConnectToServer;
        public ICommand ConnectToServer
        {
            get { return _ConnectToServer; }
            set
            {
                if (_ConnectToServer != value)
                {
                    _ConnectToServer = value;
                    OnPropertyChanged("ConnectToServer");
                }
            }
        }

        private bool _IsConnectedToServer;
        /// <summary>
        /// The connection outcome lives in this flag and in ConnectionMessage. Each is set on its
        /// own, and nothing here keeps them in step.
        /// </summary>
        public bool IsConnectedToServer
        {
            get { return _IsConnectedToServer; }
            set
            {
                if (_IsConnectedToServer != value)
                {
                    _IsConnectedToServer = value;
                    OnPropertyChanged("IsConnectedToServer");
                }
            }
        }


        private string _ConnectionMessage;
        public string ConnectionMessage
        {
            get { return _ConnectionMessage; }
            set
            {
                if (_ConnectionMessage != value)
                {
                    _ConnectionMessage = value;
                    OnPropertyChanged("ConnectionMessage");
                }
            }
        }

        /// <summary>
        /// Created with the object, so CloseRequest is non-null unless null is assigned later. The
        /// setter replaces the whole request object.
        /// </summary>
        private InteractionRequest<object> _CloseRequest = new InteractionRequest<object>();
        public InteractionRequest<object> CloseRequest
        {
            get { return _CloseRequest; }
            set
            {
                if (_CloseRequest != value)
                {
                    _CloseRequest = value;
                    OnPropertyChanged("CloseRequest");
                }
            }
        }

        private string _LoginUserName;
        public string LoginUserName
        {
            get { return _LoginUserName; }
            set
            {
                if (_LoginUserName != value)
                {
                    _LoginUserName = value;
                    OnPropertyChanged("LoginUserName");
                }
            }
        }

        private string _LoginPassword;
        /// <summary>
        /// Filled by the step-two view's PasswordChanged handler on each change and kept here as a
        /// plain string.
        /// </summary>
        public string LoginPassword
        {
            get { return _LoginPassword; }
            set
            {
                if (_LoginPassword != value)
                {
                    _LoginPassword = value;
                    OnPropertyChanged("LoginPassword");
                }
            }
        }

        /// <summary>
        /// Starts true. LoginUserName and LoginPassword are stored whatever this flag holds.
        /// </summary>
        private bool _UseWindowsAuthentication=true;
        public bool UseWindowsAuthentication
        {
            get { return _UseWindowsAuthentication; }
            set
            {
                if (_UseWindowsAuthentication != value)
                {
                    _UseWindowsAuthentication = value;
                    OnPropertyChanged("UseWindowsAuthentication");
                }
            }
        }

        private List<string> _Languages;

        /// <summary>
        /// A plain List, so changing its contents raises no notification; only assigning a
        /// different list does.
        /// </summary>
        public List<string> Languages
        {
            get { return _Languages; }
            set
            {
                if (_Languages != value)
                {
                    _Languages = value;
                    OnPropertyChanged("Languages");
                }
            }
        }

        /// <summary>
        /// The one backing field shared by SelectedLanguageModel and SelectedLanguage.
        /// </summary>
        private string _SelectedLanguage;

        /// <summary>
        /// Write-only path that stores a language without an equality check and without calling
        /// SetLanguageAndRestart. It then reports the change under the name SelectedLanguage, so
        /// bindings to that property refresh.
        /// </summary>
        public string SelectedLanguageModel
        {
            set { _SelectedLanguage = value; OnPropertyChanged("SelectedLanguage"); }
        }

        public string SelectedLanguage
        {
            get { return _SelectedLanguage; }
            set
            {
                if (_SelectedLanguage != value)
                {
                    // Only a different value reaches SetLanguageAndRestart, and the field and
                    // notification change only if it returns true. For example, with "a" stored,
                    // setting "b" calls SetLanguageAndRestart("b"). On true the field becomes "b";
                    // on false it stays "a" and nothing is raised.
                    if(ResourceManager.Current.SetLanguageAndRestart(value))
                    {
                        _SelectedLanguage = value;
                     OnPropertyChanged("SelectedLanguage");
                    }
                }
            }
        }
    }
}
