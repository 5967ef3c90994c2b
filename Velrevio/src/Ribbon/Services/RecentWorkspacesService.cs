/*
 * Keeps recently used workspace paths under the "RecentWorkspaces" key through RegistryHelper,
 * passing a limit of 20. After every add or remove it publishes RecentWorkspacesUpdatedEvent
 * through Prism's event aggregator so that subscribers can reload the list.
 */
using IList = System.Collections.Generic.IList<string>;
using Microsoft.Practices.Prism.Events;
using Velrevio.Ribbon.Events;
using Velrevio.Common;
using System.Collections.Generic;

namespace Velrevio.Ribbon.Services
{

    public class RecentWorkspacesService : IRecentWorkspacesService
    {
        private const string recentRegistryKey = "RecentWorkspaces";
        private const int recentRegistryLimit = 20;

        private IEventAggregator eventAggregator;

        /// <summary>
        /// The aggregator is not checked; if it is null, the first add or remove throws after the
        /// registry write has already happened.
        /// </summary>
        public RecentWorkspacesService(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public IList ListWorkspaces()
        {
            return RegistryHelper.LoadList(recentRegistryKey, "");
        }

        public void AddWorkspace(string workspace)
        {
            // New entries go through AppendItemInBeginning rather than AppendItem, which the
            // pinned and server lists use.
            RegistryHelper.AppendItemInBeginning(recentRegistryKey, "", recentRegistryLimit, workspace);

            // Published after the registry write, so a subscriber calling ListWorkspaces already
            // sees the change; the payload is the added path.
            eventAggregator.GetEvent<RecentWorkspacesUpdatedEvent>().Publish(workspace);
        }

        public void RemoveWorkspace(string workspace)
        {
            RegistryHelper.RemoveItem(recentRegistryKey, "", recentRegistryLimit, workspace);

            // Here the payload is the removed path, so subscribers cannot tell an add from a
            // remove by the event alone.
            eventAggregator.GetEvent<RecentWorkspacesUpdatedEvent>().Publish(workspace);
        }
    }
}
