/*
 * Adds, lists and removes pinned workspaces, each named by a string.
 */
using System.Collections.Generic;

namespace Velrevio.Ribbon.Services
{
    public interface IPinnedWorkspacesService
    {
        void AddWorkspace(string workspace);
        IList<string> ListWorkspaces();
        void RemoveWorkspace(string workspace);
    }
}
