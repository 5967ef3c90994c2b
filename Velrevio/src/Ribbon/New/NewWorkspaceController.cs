/*
 * Creates a new workspace from the File tab's New page. Initialize builds the create command,
 * which can run only while the typed name holds a non-blank character, and shows the page in
 * NewWorkspaceRegion. CreateWorkspace asks for a board template through an event, connects, and
 * rejects a name already in use. It then runs NewWorkspaceCommand asynchronously and, on success,
 * clears the name and publishes OpenWorkspaceEvent with the new workspace's address.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Commands.WorkspaceCommands;
using Velrevio.Ribbon.Events;
using Velrevio.Ribbon.Services;
using Velrevio.Utils;

namespace Velrevio.Ribbon.New
{
    /// <summary>
    /// The File tab's New page: picks a board template (SelectTemplateEvent) and creates the named
    /// workspace on the selected server, or locally when none is selected, then opens it.
    /// </summary>
    public class NewWorkspaceController
    {
        private const string NEW_WORKSPACE_REGION = "NewWorkspaceRegion";
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionService regionService;
        private readonly IAuthenticationProvider authProvider;
        private readonly IServersService serversService;
        private readonly NewWorkspaceViewModel viewModel = new NewWorkspaceViewModel();

        public NewWorkspaceController(IEventAggregator eventAggregator, IRegionService regionService, IAuthenticationProvider authProvider, IServersService serversService)
        {
            this.eventAggregator = eventAggregator;
            this.regionService = regionService;
            this.authProvider = authProvider;
            this.serversService = serversService;
        }

        public void Initialize()
        {
            // The can-execute test reads viewModel.Name each time it is asked; for example, a name
            // of only spaces keeps the command disabled.
            viewModel.CreateCommand = new Command<object>(o => CreateWorkspace(), o => !string.IsNullOrWhiteSpace(viewModel.Name));
            regionService.ActivateView(new NewWorkspaceTab(), NEW_WORKSPACE_REGION, viewModel);
        }

        private void CreateWorkspace()
        {
            var template = new SelectTemplateEventArgs();
            // The args are read right after Publish, so a subscriber must fill BoardTemplate or
            // IsCanceled during that call. If the args come back unfilled, BoardTemplate stays
            // null and the method returns.
            eventAggregator.GetEvent<SelectTemplateEvent>().Publish(template);
            if (template.IsCanceled || template.BoardTemplate == null)
                return;

            string serverUrl = serversService.GetSelectedServer();
            // The trimmed name is used for the duplicate check, the new workspace and its address,
            // so "Team " and "Team" count as the same name.
            string name = viewModel.Name.Trim();
            IVelrevioClientContext context = authProvider.Connect(serverUrl, true);
            if (context == null || !context.IsConnected)
            {
                MessageBox.Show(ResourceManager.Current.GetString("login_failed"), ResourceManager.Current.GetString("attention"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Stops before any command is sent when a workspace with the trimmed name already
            // exists.
            if (context.GetObjectContext().GetRepository<Workspace>().Find(w => w.Name.Equals(name)).Any())
            {
                MessageBox.Show(ResourceManager.Current.GetString("title_taken"), ResourceManager.Current.GetString("attention"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/New");
            var command = context.CommandDispatcher.ResolveCommand<NewWorkspaceCommand>();
            // A fresh Guid is generated for the new workspace on each attempt, and the template's
            // integration address is passed along as given.
            var args = command.BuildCommandArgs(context.CurrentUser.Id, Guid.NewGuid(), name, template.BoardTemplate, template.IntegrationUrl);
            // The result callback decides what the user sees. The name is cleared only on success,
            // so after a failure the typed name stays for another attempt.
            context.CommandDispatcher.ExecuteCommandAsync<NewWorkspaceCommand, NewWorkspaceCommandArgs>(args, result =>
            {
                if (result.IsSuccessful)
                {
                    viewModel.Name = null;
                    // The address is built from the same server address and trimmed name used to
                    // create the workspace. NewWorkspaceCreated marks this opening as following a
                    // creation.
                    eventAggregator.GetEvent<OpenWorkspaceEvent>().Publish(new OpenWorkspaceEventArgs { NewWorkspaceCreated = true, WorkspaceUrl = WorkspaceUrlHelper.BuildWorkspaceUrl(serverUrl, name) });
                }
                else
                    MessageBox.Show(ResourceManager.Current.GetString("cannot_create_wp"), ResourceManager.Current.GetString("attention"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            });
        }
    }
}
