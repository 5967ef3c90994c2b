/*
 * Stores pinned workspace paths as a list under the "PinnedWorkspaces" key through RegistryHelper.
 * Unlike the recent-workspaces service, adding or removing publishes no event, so views must call
 * ListWorkspaces again to see changes.
 */
using IList = System.Collections.Generic.IList<string>;
using Microsoft.Practices.Prism.Events;
using Velrevio.Ribbon.Events;
using Velrevio.Common;
using System.Collections.Generic;

namespace Velrevio.Ribbon.Services
{
    public class PinnedWorkspacesService : IPinnedWorkspacesService
    {
        private const string pinnedRegistryKey = "PinnedWorkspaces";
        private const int pinnedRegistryLimit = -1;

        public IList ListWorkspaces()
        {
            return RegistryHelper.LoadList(pinnedRegistryKey, "");
        }
        
        public void AddWorkspace(string workspace)
        {
            RegistryHelper.AppendItem(pinnedRegistryKey, "", pinnedRegistryLimit, workspace);
        }

        public void RemoveWorkspace(string workspace)
        {
            RegistryHelper.RemoveItem(pinnedRegistryKey, "", pinnedRegistryLimit, workspace);
        }
    }
}
