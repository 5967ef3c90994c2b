/*
 * Adds, lists and removes recently used workspaces, each named by a string.
 */
using System.Collections.Generic;

namespace Velrevio.Ribbon.Services
{
    public interface IRecentWorkspacesService
    {
        void AddWorkspace(string workspace);
        IList<string> ListWorkspaces();
        void RemoveWorkspace(string workspace);
    }
}
