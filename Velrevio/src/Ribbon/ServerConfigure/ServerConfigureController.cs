/*
 * Keeps the server admin tab's view model in step with the open workspace. Opening a workspace
 * fills in its client's server address and the version taken from UpdateController.SERVER_VERSION,
 * and closing the workspace clears both. Initialize subscribes before the view is shown, so any
 * workspace opened afterwards is picked up.
 */
using Microsoft.Practices.Prism.Events;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Events;
using Velrevio.Model;

namespace Velrevio.Ribbon.ServerConfigure
{
    /// <summary>
    /// The server admin tab (shown to administrators): the server of the open workspace and its
    /// version, in ServerConfigureRegion.
    /// </summary>
    public class ServerConfigureController
    {
        private const string SERVER_CONFIGURE_REGION = "ServerConfigureRegion";
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionService regionService;
        private readonly ServerConfigureViewModel viewModel = new ServerConfigureViewModel();

        public ServerConfigureController(IEventAggregator eventAggregator, IRegionService regionService)
        {
            this.eventAggregator = eventAggregator;
            this.regionService = regionService;
        }

        public void Initialize()
        {
            eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe(OnWorkspaceOpened, ThreadOption.UIThread, true);
            // The chained assignment sets ServerVersion to null first and then sets ServerUrl to
            // that same null.
            eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(o => viewModel.ServerUrl = viewModel.ServerVersion = null, ThreadOption.UIThread, true);
            regionService.ActivateView(new ServerConfigureTab(), SERVER_CONFIGURE_REGION, viewModel);
        }

        private void OnWorkspaceOpened(IVelrevioWorkspaceContext context)
        {
            viewModel.ServerUrl = context.ClientContext.ServerUrl;
            // The version comes from a static value, not from the connected client context.
            viewModel.ServerVersion = UpdateController.SERVER_VERSION;
        }
    }
}
