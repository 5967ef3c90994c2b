/*
 * Keeps a list of server names, with add and remove operations, plus one server marked as
 * selected.
 */
using System.Collections.Generic;

namespace Velrevio.Ribbon.Services
{
    public interface IServersService
    {
        void AddServer(string server);
        string GetSelectedServer();
        IList<string> ListServers();
        void RemoveServer(string server);
        void SetSelectedServer(string server);
    }
}
