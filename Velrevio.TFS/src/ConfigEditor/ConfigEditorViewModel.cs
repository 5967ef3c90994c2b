using Velrevio.Common;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.TFS.ConfigEditor
{
    /// <summary>
    /// Config editor Viewmodel
    /// </summary>
    public class ConfigEditorViewModel : ViewModel
    {

        #region Fields
        /// <summary>
        /// Created here and never replaced by the controller, which clears and refills it. The view
        /// tracks those edits through collection notifications, not through the Errors setter.
        /// </summary>
        private ObservableCollection<string> _Errors = new ObservableCollection<string>();
        private bool _HasErrors;
        private string _IntegrationUrl;
        private string _IntegrationConfig;
        private bool _IsTfsIntegration;
        private bool _IsTeamPulseIntegration;
        private bool _IsJiraIntegration;
        private ICommand _CancelCommand;
        private ICommand _SaveConfigCommand;
        private ICommand _TfsIntegrationCommand;
        private ICommand _TeamPulseIntegrationCommand;
        private ICommand _JiraIntegrationCommand;
        private ICommand _ValidateConfigCommand;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        /// <value>
        /// The errors.
        /// </value>
        public ObservableCollection<string> Errors
        {
            get
            {
                return _Errors;
            }
            set
            {
                // Reference comparison, so only assigning a different collection instance raises
                // Errors.
                if (_Errors != value)
                {
                    _Errors = value;
                    OnPropertyChanged("Errors");
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance has errors.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </value>
        public bool HasErrors
        {
            get
            {
                return _HasErrors;
            }
            set
            {
                if (_HasErrors != value)
                {
                    _HasErrors = value;
                    OnPropertyChanged("HasErrors");
                }
            }
        }
        /// <summary>
        /// Gets or sets the integration URL.
        /// </summary>
        /// <value>
        /// The integration URL.
        /// </value>
        public string IntegrationUrl
        {
            get
            {
                return _IntegrationUrl;
            }
            set
            {
                // Strings compare by value, so re-entering the same URL raises nothing and does
                // not reset the controller's validation state.
                if (_IntegrationUrl != value)
                {
                    _IntegrationUrl = value;
                    // The name passed to OnPropertyChanged must match the property name exactly,
                    // or bindings listening by name miss the change.
                    OnPropertyChanged("IntegrationUrl");
                }
            }
        }
        /// <summary>
        /// Gets or sets the integration configuration.
        /// </summary>
        /// <value>
        /// The integration configuration.
        /// </value>
        public string IntegrationConfig
        {
            get
            {
                return _IntegrationConfig;
            }
            set
            {
                // The editor behavior writes the text on each edit. Only a real change raises
                // IntegrationConfig and clears the last validation.
                if (_IntegrationConfig != value)
                {
                    _IntegrationConfig = value;
                    OnPropertyChanged("IntegrationConfig");
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is TFS integration.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is TFS integration; otherwise, <c>false</c>.
        /// </value>
        public bool IsTfsIntegration
        {
            get
            {
                return _IsTfsIntegration;
            }
            set
            {
                if (_IsTfsIntegration != value)
                {
                    _IsTfsIntegration = value;
                    OnPropertyChanged("IsTfsIntegration");
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is team pulse integration.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is team pulse integration; otherwise, <c>false</c>.
        /// </value>
        public bool IsTeamPulseIntegration
        {
            get
            {
                return _IsTeamPulseIntegration;
            }
            set
            {
                if (_IsTeamPulseIntegration != value)
                {
                    _IsTeamPulseIntegration = value;
                    OnPropertyChanged("IsTeamPulseIntegration");
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is jira integration.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is jira integration; otherwise, <c>false</c>.
        /// </value>
        public bool IsJiraIntegration
        {
            get
            {
                return _IsJiraIntegration;
            }
            set
            {
                if (_IsJiraIntegration != value)
                {
                    _IsJiraIntegration = value;
                    OnPropertyChanged("IsJiraIntegration");
                }
            }
        }
        /// <summary>
        /// Command when cancel is clicked
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return _CancelCommand;
            }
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
        /// Gets or sets the save configuration command.
        /// </summary>
        /// <value>
        /// The save configuration command.
        /// </value>
        public ICommand SaveConfigCommand
        {
            get
            {
                return _SaveConfigCommand;
            }
            set
            {
                // Raised on replacement, so a binding made before the command is assigned still
                // picks up the new instance.
                if (_SaveConfigCommand != value)
                {
                    _SaveConfigCommand = value;
                    OnPropertyChanged("SaveConfigCommand");
                }
            }
        }
        /// <summary>
        /// Gets or sets the TFS integration command.
        /// </summary>
        /// <value>
        /// The TFS integration command.
        /// </value>
        public ICommand TfsIntegrationCommand
        {
            get
            {
                return _TfsIntegrationCommand;
            }
            set
            {
                if (_TfsIntegrationCommand != value)
                {
                    _TfsIntegrationCommand = value;
                    OnPropertyChanged("TfsIntegrationCommand");
                }
            }
        }
        /// <summary>
        /// Gets or sets the team pulse integration command.
        /// </summary>
        /// <value>
        /// The team pulse integration command.
        /// </value>
        public ICommand TeamPulseIntegrationCommand
        {
            get
            {
                return _TeamPulseIntegrationCommand;
            }
            set
            {
                if (_TeamPulseIntegrationCommand != value)
                {
                    _TeamPulseIntegrationCommand = value;
                    OnPropertyChanged("TeamPulseIntegrationCommand");
                }
            }
        }
        /// <summary>
        /// Gets or sets the jira integration command.
        /// </summary>
        /// <value>
        /// The jira integration command.
        /// </value>
        public ICommand JiraIntegrationCommand
        {
            get
            {
                return _JiraIntegrationCommand;
            }
            set
            {
                if (_JiraIntegrationCommand != value)
                {
                    _JiraIntegrationCommand = value;

                    OnPropertyChanged("JiraIntegrationCommand");
                }
            }
        }
        /// <summary>
        /// Gets or sets the validate configuration command.
        /// </summary>
        /// <value>
        /// The validate configuration command.
        /// </value>
        public ICommand ValidateConfigCommand
        {
            get
            {
                return _ValidateConfigCommand;
            }
            set
            {
                if (_ValidateConfigCommand != value)
                {
                    _ValidateConfigCommand = value;
                    OnPropertyChanged("ValidateConfigCommand");
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Error arrray
    /// </summary>
    /// <seealso cref="Velrevio.Common.ViewModel" />
    public class ErrorVM :ViewModel
    {
        /// <summary>
        /// The error
        /// </summary>
        private string _Error;


        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        public string Error
        {
            get
            {
                return _Error;
            }
            set
            {
                if (_Error != value)
                {
                    _Error = value;
                    OnPropertyChanged("Error");
                }
            }
        }
    }
}
