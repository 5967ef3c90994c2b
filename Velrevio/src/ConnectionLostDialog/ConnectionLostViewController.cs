/*
 * Shows a dialog when a workspace connection is lost and turns the user's choice into workspace
 * events. Initialize subscribes to the lost-connection event on the UI thread and builds the
 * dialog view model, whose commands either close the workspace or reopen it. The handler opens at
 * most one dialog at a time and remembers the workspace URL. Both commands hide the dialog before
 * they publish.
 */
using System;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace Velrevio.ConnectionLostDialog
{
    public class ConnectionLostViewController
    {

        private readonly IEventAggregator eventAggregator;
        private readonly IRegionService regionService;
        private readonly IUnityContainer unity;

        private ConnectionLostDialogViewModel viewModel;
        private ConnectionLostDialogView view;
        string currentWorkspaceUrl;
        bool isWindowOpen = false;

        private const string AWAY_REGION = "TopLayerRegion";

        public ConnectionLostViewController(IEventAggregator eventAggregator, IRegionService regionService, IUnityContainer unity)
        {
            this.eventAggregator = eventAggregator;
            this.regionService = regionService;
            this.unity = unity;
        }

        /// <summary>
        /// Must run before any lost-connection event arrives, since the handler passes viewModel to
        /// the region service.
        /// </summary>
        public void Initialize()
        {
            eventAggregator.GetEvent<WorkspaceConnectionLostEvent>()
                .Subscribe(ConnectionLostEventHandler, ThreadOption.UIThread);

            viewModel = new ConnectionLostDialogViewModel
            {
                CloseCommand = new DelegateCommand(CloseWorkspace),
                ReconnectCommand = new DelegateCommand(Reconnect)
            };
        }

        void CloseWorkspace()
        {
            CloseDialogView();
            eventAggregator.GetEvent<CloseWorkspaceEvent>().Publish(null);
        }

        /// <summary>
        /// Reopens the workspace recorded by the last handled event, with the forced-reconnect flag
        /// set.
        /// </summary>
        void Reconnect()
        {
            CloseDialogView();
            var eventArgs = new OpenWorkspaceEventArgs
            {
                WorkspaceUrl = currentWorkspaceUrl,
                ForceReconnect = true
            };
            eventAggregator.GetEvent<OpenWorkspaceEvent>().Publish(eventArgs);
        }


        /// <summary>
        /// While a dialog is open, further events are ignored, so the URL kept is the one from the
        /// first event.
        /// </summary>
        void ConnectionLostEventHandler(WorkspaceConnectionLostEventData data)
        {
            if (!isWindowOpen)
            {
                isWindowOpen = true;
                currentWorkspaceUrl = data.WorkspaceUrl;

                view = new ConnectionLostDialogView();
                regionService.ActivateView(view, AWAY_REGION, viewModel);
            }
        }

        /// <summary>
        /// Clearing the flag lets the next lost-connection event open a new dialog.
        /// </summary>
        void CloseDialogView()
        {
            isWindowOpen = false;
            regionService.DeactivateView(view, AWAY_REGION);
        }

    }
}
