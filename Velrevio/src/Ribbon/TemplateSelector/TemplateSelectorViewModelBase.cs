/*
 * Bindable state shared by template pickers: the template groups, the selected group and template,
 * and the integration URL. It also holds the integration commands and the flags that tell which
 * kind of integration the selected template uses. Every setter compares with the current value and
 * raises PropertyChanged with the property's name only on a change, so setting the same value
 * again notifies nobody.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.Ribbon.TemplateSelector
{
    public class TemplateSelectorViewModelBase : ViewModel
    {
        /// <summary>
        /// Starts as an empty collection. UpdateTemplates replaces it with a new one rather than
        /// editing it, and the setter compares by reference.
        /// </summary>
        private ObservableCollection<TemplateGroupViewModel> _GroupedTemplates = new ObservableCollection<TemplateGroupViewModel>();

        private TemplateViewModel _SelectedTemplate;

        private TemplateGroupViewModel _SelectedGroup;

        private string _IntegrationUrl;

        public ObservableCollection<TemplateGroupViewModel> GroupedTemplates
        {
            get { return _GroupedTemplates; }
            set
            {
                if (_GroupedTemplates != value)
                {
                    _GroupedTemplates = value;
                    OnPropertyChanged("GroupedTemplates");
                }
            }
        }


        /// <summary>
        /// A null selection makes the controller clear every integration flag.
        /// </summary>
        public TemplateViewModel SelectedTemplate
        {
            get { return _SelectedTemplate; }
            set
            {
                if (_SelectedTemplate != value)
                {
                    _SelectedTemplate = value;
                    OnPropertyChanged("SelectedTemplate");
                }
            }
        }

        /// <summary>
        /// SelectedGroupChanged in the controller base, registered through
        /// ExpressionHelper.Monitor, picks this group's first template.
        /// </summary>
        public TemplateGroupViewModel SelectedGroup
        {
            get { return _SelectedGroup; }
            set
            {
                if (_SelectedGroup != value)
                {
                    _SelectedGroup = value;
                    OnPropertyChanged("SelectedGroup");
                }
            }
        }

        /// <summary>
        /// Filled by the TFS or TeamPulse picker commands. While IsIntegration is true, the confirm
        /// command stays disabled until this is non-empty.
        /// </summary>
        public string IntegrationUrl
        {
            get { return _IntegrationUrl; }
            set
            {
                if (_IntegrationUrl !=value)
                {
                    _IntegrationUrl = value;
                    OnPropertyChanged("IntegrationUrl");
                }
            }
        }

        private ICommand _TfsIntegrationCommand;
        public ICommand TfsIntegrationCommand
        {
            get { return _TfsIntegrationCommand; }
            set
            {
                if (_TfsIntegrationCommand != value)
                {
                    _TfsIntegrationCommand = value;
                    OnPropertyChanged("TfsIntegrationCommand");
                }
            }
        }

        private ICommand _TeamPulseIntegrationCommand;
        public ICommand TeamPulseIntegrationCommand
        {
            get { return _TeamPulseIntegrationCommand; }
            set
            {
                if (_TeamPulseIntegrationCommand != value)
                {
                    _TeamPulseIntegrationCommand = value;
                    OnPropertyChanged("TeamPulseIntegrationCommand");
                }
            }
        }

        private ICommand _JiraIntegrationCommand;
        public ICommand JiraIntegrationCommand
        {
            get { return _JiraIntegrationCommand; }
            set
            {
                if (_JiraIntegrationCommand != value)
                {
                    _JiraIntegrationCommand = value;
                    OnPropertyChanged("JiraIntegrationCommand");
                }
            }
        }

        private bool _IsIntegration;
        /// <summary>
        /// Set from the template serializer when a template is selected; true makes the integration
        /// URL required.
        /// </summary>
        public bool IsIntegration
        {
            get { return _IsIntegration; }
            set
            {
                if (_IsIntegration != value)
                {
                    _IsIntegration = value;
                    OnPropertyChanged("IsIntegration");
                }
            }
        }

        /// <summary>
        /// True only when the serializer reports the type "tfs" for an integration template.
        /// </summary>
        private bool _IsTfsIntegration;
        public bool IsTfsIntegration
        {
            get { return _IsTfsIntegration; }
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
        /// True only when the serializer reports the type "teampulse" for an integration template.
        /// </summary>
        private bool _IsTeamPulseIntegration;
        public bool IsTeamPulseIntegration
        {
            get { return _IsTeamPulseIntegration; }
            set
            {
                if (_IsTeamPulseIntegration != value)
                {
                    _IsTeamPulseIntegration = value;
                    OnPropertyChanged("IsTeamPulseIntegration");
                }
            }
        }

        private bool _IsJiraIntegration;
        public bool IsJiraIntegration
        {
            get { return _IsJiraIntegration; }
            set
            {
                if (_IsJiraIntegration != value)
                {
                    _IsJiraIntegration = value;
                    OnPropertyChanged("IsJiraIntegration");
                }
            }
        }
    }
}
