/*
 * Holds the logic shared by template pickers. It fills a selector view model with template groups
 * from disk and keeps the selected group and template in step. It works out whether the selected
 * template needs an integration and offers TFS and TeamPulse project pickers to supply its URL.
 * Initialize must run first with the view model, since the other steps read selectorVM and
 * UpdateTemplates does nothing while it is null. Custom templates also get a delete command that
 * removes the file and publishes TemplatesUpdateEvent so the list reloads.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.FileSystem;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Events;
using Velrevio.Model;
using Velrevio.TFS.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Microsoft.TeamFoundation.Client;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace Velrevio.Ribbon.TemplateSelector
{
    public abstract class TemplateSelectorControllerBase
    {
        protected readonly IUnityContainer container;
        protected readonly IEventAggregator eventAggregator;
        protected readonly IRegionService regionService;
        protected readonly IRegionManager regionManager;

        protected readonly IBoardTemplateSerializer templateSerializer;

        /// <summary>
        /// View model of the open picker; null before Initialize and after a derived controller
        /// clears it.
        /// </summary>
        protected TemplateSelectorViewModelBase selectorVM;

        public TemplateSelectorControllerBase(IUnityContainer container, IEventAggregator eventAggregator, IRegionService regionService, IRegionManager regionManager, IBoardTemplateSerializer templateSerializer)
        {
            this.container = container;
            this.eventAggregator = eventAggregator;
            this.regionService = regionService;
            this.regionManager = regionManager;
            this.templateSerializer = templateSerializer;
        }

        public virtual void Initialize(TemplateSelectorViewModelBase viewModel)
        {
            // Must be assigned before UpdateTemplates runs, which otherwise skips loading.
            selectorVM = viewModel;
            selectorVM.TfsIntegrationCommand = new Command<object>(ExecuteTfsIntegrationCommand, CanExecuteTfsIntegrationCommand);
            selectorVM.TeamPulseIntegrationCommand = new Command<object>(ExecuteTeamPulseIntegrationCommand, CanExecuteTeamPulseIntegrationCommand);

            eventAggregator.GetEvent<TemplatesUpdateEvent>().Subscribe((o) => UpdateTemplates());
            UpdateTemplates();
        }

        /// <summary>
        /// Asks for confirmation, then finds the group whose name equals the localized text for
        /// templateGroupName and, within it, the template with the given title. After the file is
        /// deleted, the entry leaves the group and TemplatesUpdateEvent triggers a full reload. A
        /// failed delete shows an access-denied message instead.
        /// </summary>
        private void ExecuteDeleteCustomTemplate(string templateGroupName, string title)
        {
            if (MessageBox.Show(Application.Current.MainWindow, string.Format(ResourceManager.Current.GetString("message_remove_template"), title), ResourceManager.Current.GetString("attention"), MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
            
            selectorVM.GroupedTemplates.Do(tg =>
            {
                if (tg.GroupName.Equals(ResourceManager.Current.GetString(templateGroupName)))
                {
                    var template = tg.Templates.SingleOrDefault(t => t.Title.Equals(title));
                    if (template != null)
                    {
                        if (TemplateHelper.DeleteTemplate(templateGroupName, title))
                        {
                            tg.Templates.Remove(template);
                            eventAggregator.GetEvent<TemplatesUpdateEvent>().Publish(null);
                        }
                        else
                            MessageBox.Show(ResourceManager.Current.GetString("message_template_access_denied"));
                    }
                }
            });
        }

        public void UpdateTemplates()
        {
            if (selectorVM != null)
            {
                try
                {
                    // LoadGroupedTemplates returns null when the templates folder is missing, and
                    // the ObservableCollection constructor throws on null. That case and any I/O
                    // error land in the catch below.
                    selectorVM.GroupedTemplates = new ObservableCollection<TemplateGroupViewModel>(TemplateHelper.LoadGroupedTemplates());

                    foreach (var templateGroup in selectorVM.GroupedTemplates)
                    {
                        // Custom templates are recognized by comparing the folder-derived group
                        // name with the localized "Custom" string. Only their templates get a
                        // delete command and the DeleteTemplate flag.
                        if (templateGroup.GroupName.Equals(ResourceManager.Current.GetString("Custom")))
                        {
                            templateGroup.Templates.Do(t =>
                            {
                                t.DeleteCustomTemplate = new Microsoft.Practices.Prism.Commands.DelegateCommand(() => ExecuteDeleteCustomTemplate("Custom", t.Title));
                                t.DeleteTemplate = true;
                            });
                        }
                    }


                    ExpressionHelper.Monitor(() => selectorVM.SelectedTemplate, SelectedTemplateChanged);
                    ExpressionHelper.Monitor(() => selectorVM.SelectedGroup, SelectedGroupChanged);

                    // Selects the first group, or null when no group was loaded.
                    selectorVM.SelectedGroup = selectorVM.GroupedTemplates.FirstOrDefault();
                }
                catch
                {
                    MessageBox.Show(ResourceManager.Current.GetString("message_template_missing"), ResourceManager.Current.GetString("attention"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Selecting a group selects its first template, or null when the group is empty. A null
        /// group leaves the template selection as it was.
        /// </summary>
        private void SelectedGroupChanged(TemplateGroupViewModel gVM)
        {
            if (gVM != null)
            {
                selectorVM.SelectedTemplate = gVM.Templates.FirstOrDefault();
            }
        }

        /// <summary>
        /// The template file is read only once, and its text is kept in BoardTemplate for later
        /// selections. The serializer then decides whether it is an integration template and, if
        /// so, whether its type string is "tfs" or "teampulse". Any other type leaves both flags
        /// false.
        /// </summary>
        private void SelectedTemplateChanged(TemplateViewModel tVM)
        {
            if (tVM == null)
            {
                selectorVM.IsIntegration = false;
                selectorVM.IsTfsIntegration = false;
                selectorVM.IsTeamPulseIntegration = false;
                selectorVM.IsJiraIntegration = false;
            }
            else
            {
                if (string.IsNullOrEmpty(tVM.BoardTemplate))
                    tVM.BoardTemplate = File.ReadAllText(tVM.TemplateFileUrl);

                selectorVM.IsIntegration = templateSerializer.IsIntegration(tVM.BoardTemplate);
                if (selectorVM.IsIntegration)
                {
                    selectorVM.IsTfsIntegration = templateSerializer.IntegrationType(tVM.BoardTemplate) == "tfs";
                    selectorVM.IsTeamPulseIntegration = templateSerializer.IntegrationType(tVM.BoardTemplate) == "teampulse";
                }
                else
                {
                    selectorVM.IsTfsIntegration = false;
                    selectorVM.IsTeamPulseIntegration = false;
                }
            }
        }

        public void ExecuteTfsIntegrationCommand(object o)
        {
            TeamProjectPicker tpp = new TeamProjectPicker(TeamProjectPickerMode.SingleProject, false, new UICredentialsProvider());
            System.Windows.Forms.DialogResult result = tpp.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK && tpp.SelectedProjects.FirstOrDefault() != null)
            {
                var project = tpp.SelectedProjects.FirstOrDefault();
                // The URL is the collection URI, a slash and the project name, e.g. a project
                // named Alpha gives "<collection uri>/Alpha". Cancelling or picking no project
                // leaves the URL unchanged.
                selectorVM.IntegrationUrl = string.Format("{0}/{1}", tpp.SelectedTeamProjectCollection.Uri, project.Name);
            }
        }

        public bool CanExecuteTfsIntegrationCommand(object o)
        {
            return true;
        }

        /// <summary>
        /// Relies on a subscriber filling the arguments during Publish. When it reports a cancel,
        /// the current URL is kept.
        /// </summary>
        public void ExecuteTeamPulseIntegrationCommand(object o)
        {
            SelectProjectEventArgs args = new SelectProjectEventArgs();
            eventAggregator.GetEvent<SelectTeamPulseProjectEvent>().Publish(args);
            if (args.IsCanceled) return;

            selectorVM.IntegrationUrl = args.IntegrationUrl;
        }

        public bool CanExecuteTeamPulseIntegrationCommand(object o)
        {
            return true;
        }
    }
}
