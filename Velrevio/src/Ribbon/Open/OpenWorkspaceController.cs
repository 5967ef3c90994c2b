/*
 * Runs the File tab's Open page: it fills the view model's pinned, recent, server and
 * server-workspace lists and turns its commands into events. The open and server commands only
 * publish events. The pin commands update the pinned service first and then publish. The
 * controller subscribes to its own server events, so adding, removing and selecting a server all
 * pass through the event aggregator into OnAddServer, OnRemoveServer and OnSelectServer on the UI
 * thread. Initialize must come first, since it creates the view model every handler uses, then
 * subscribes, fills the lists and finally shows the page.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Ribbon.Events;
using Velrevio.Ribbon.Services;

namespace Velrevio.Ribbon.Open
{
    /// <summary>
    /// The File tab's Open page: opens pinned, recent, local and server workspaces, pins them, and
    /// keeps the server list (Add/Remove/SelectServerEvent).
    /// </summary>
    public class OpenWorkspaceController
    {
        private const string OPEN_WORKSPACE_REGION = "OpenWorkspaceRegion";
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionService regionService;
        private readonly IAuthenticationProvider authProvider;
        private readonly IPinnedWorkspacesService pinnedService;
        private readonly IRecentWorkspacesService recentService;
        private readonly IServersService serversService;
        private OpenWorkspaceViewModel viewModel;

        public OpenWorkspaceController(IEventAggregator eventAggregator, IRegionService regionService, IAuthenticationProvider authProvider,
            IPinnedWorkspacesService pinnedService, IRecentWorkspacesService recentService, IServersService serversService)
        {
            this.eventAggregator = eventAggregator;
            this.regionService = regionService;
            this.authProvider = authProvider;
            this.pinnedService = pinnedService;
            this.recentService = recentService;
            this.serversService = serversService;
        }

        public void Initialize()
        {
            // Pin and unpin change the stored list before publishing PinnedWorspacesUpdatedEvent,
            // whose handler rebuilds both lists. ConnectCommand sends whatever is typed in
            // ServerUrl, and OnAddServer drops an empty value.
            viewModel = new OpenWorkspaceViewModel
            {
                OpenCommand = new DelegateCommand<string>(url => eventAggregator.GetEvent<OpenWorkspaceEvent>().Publish(new OpenWorkspaceEventArgs { WorkspaceUrl = url })),
                PinCommand = new DelegateCommand<string>(url => { pinnedService.AddWorkspace(url); eventAggregator.GetEvent<PinnedWorspacesUpdatedEvent>().Publish(url); }),
                UnpinCommand = new DelegateCommand<string>(url => { pinnedService.RemoveWorkspace(url); eventAggregator.GetEvent<PinnedWorspacesUpdatedEvent>().Publish(url); }),
                ConnectCommand = new DelegateCommand(() => eventAggregator.GetEvent<AddServerEvent>().Publish(viewModel.ServerUrl), () => true),
                SelectServerCommand = new DelegateCommand<string>(s => eventAggregator.GetEvent<SelectServerEvent>().Publish(s)),
                RemoveServerCommand = new DelegateCommand<string>(s => eventAggregator.GetEvent<RemoveServerEvent>().Publish(s)),
            };
            // Handlers run on the UI thread because they change bound collections, and the final
            // true keeps each subscription strongly referenced. When recent workspaces change and
            // no server is selected, the local workspace list is reloaded as well.
            eventAggregator.GetEvent<RecentWorkspacesUpdatedEvent>().Subscribe(o => { RefreshWorkspaces(); if (string.IsNullOrEmpty(viewModel.SelectedServer)) OnSelectServer(null); }, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<PinnedWorspacesUpdatedEvent>().Subscribe(o => RefreshWorkspaces(), ThreadOption.UIThread, true);
            eventAggregator.GetEvent<OpenConnectToServerTabEvent>().Subscribe(o => viewModel.IsConnectToServerSelected = true, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<AddServerEvent>().Subscribe(OnAddServer, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<RemoveServerEvent>().Subscribe(OnRemoveServer, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<SelectServerEvent>().Subscribe(OnSelectServer, ThreadOption.UIThread, true);

            // The lists are filled before the view is activated. The stored selected server is
            // passed through OnSelectServer so its workspaces are listed at start.
            RefreshWorkspaces();
            RefreshServers();
            OnSelectServer(serversService.GetSelectedServer());
            regionService.ActivateView(new OpenWorkspaceTab(), OPEN_WORKSPACE_REGION, viewModel);
        }

        /// <summary>
        /// Pinned entries are loaded first and recent entries that are already pinned are left out,
        /// so a workspace shows in only one of the two lists. For example, pinned {A} and recent
        /// {A, B} give Recent = {B}.
        /// </summary>
        private void RefreshWorkspaces()
        {
            viewModel.PinnedWorkspaces.Clear();
            pinnedService.ListWorkspaces().Do(viewModel.PinnedWorkspaces.Add);
            viewModel.RecentWorkspaces.Clear();
            recentService.ListWorkspaces().Where(w => !viewModel.PinnedWorkspaces.Contains(w)).Do(viewModel.RecentWorkspaces.Add);
        }

        private void RefreshServers()
        {
            viewModel.Servers.Clear();
            serversService.ListServers().Do(viewModel.Servers.Add);
        }

        private void OnAddServer(string server)
        {
            // A null or empty address is ignored without a message.
            if (string.IsNullOrEmpty(server))
                return;
            // A trailing slash is required because service and workspace URLs are built by
            // appending to the address directly.
            if (!server.EndsWith("/"))
                server += "/";
            serversService.AddServer(server);
            RefreshServers();
            // Publishing SelectServerEvent reaches this controller's own OnSelectServer
            // subscription, so the added server becomes the selected one and its workspaces are
            // listed.
            eventAggregator.GetEvent<SelectServerEvent>().Publish(server);
        }

        private void OnRemoveServer(string server)
        {
            serversService.RemoveServer(server);
            RefreshServers();
            // If the removed server was the selected one, the selection falls back to no server.
            if (viewModel.SelectedServer == server)
                OnSelectServer(null);
        }

        /// <summary>Lists the workspaces of the server; no server (null) lists the local ones.</summary>
        private void OnSelectServer(string server)
        {
            if (!string.IsNullOrEmpty(server) && !server.EndsWith("/"))
                server += "/";
            // The selection is stored and the list cleared before connecting, so a refused or
            // failed connection leaves this server selected with an empty workspace list.
            serversService.SetSelectedServer(server);
            viewModel.SelectedServer = server;
            viewModel.ServerWorkspaces.Clear();
            try
            {
                IVelrevioClientContext context = authProvider.Connect(server, true);
                if (context == null || !context.IsConnected)
                    return;
                // The object context is disposed after listing. Workspaces are added in name
                // order, each as an address built from the server address and the workspace name.
                using (var objectContext = context.GetObjectContext())
                    objectContext.GetRepository<Workspace>().GetAll().OrderBy(w => w.Name)
                        .Do(w => viewModel.ServerWorkspaces.Add(WorkspaceUrlHelper.BuildWorkspaceUrl(server, w.Name)));
            }
            catch (Exception e)
            {
                // Any exception while connecting or listing is logged and shown with the server
                // address and message. Workspaces added before the failure stay in the list.
                ClientExceptionLogger.LogError(e, "While listing workspaces");
                MessageBox.Show(string.Format(ResourceManager.Current.GetString("cannot_connect_reason"), server, e.Message), ResourceManager.Current.GetString("attention"));
            }
        }
    }
}
