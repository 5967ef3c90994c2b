/*
 * Persists the list of server addresses and the currently selected server under the "Servers"
 * registry key through RegistryHelper. The list is read and written as list items, while the
 * selection is a separate named value, "SelectedServer", under the same key.
 */
using IList = System.Collections.Generic.IList<string>;
using System.Collections.Generic;
using Velrevio.Common;

namespace Velrevio.Ribbon.Services
{
    public class ServersService : IServersService
    {
        private const string serverRegistryKey = "Servers";
        private const string selectedServerRegistryValue = "SelectedServer";
        private const int serverRegistryLimit = -1;

        public IList ListServers()
        {
            return RegistryHelper.LoadList(serverRegistryKey, "");
        }

        public void AddServer(string server)
        {
            RegistryHelper.AppendItem(serverRegistryKey, "", serverRegistryLimit, server);
        }

        public void RemoveServer(string server)
        {
            RegistryHelper.RemoveItem(serverRegistryKey, "", serverRegistryLimit, server);
         
        }

        /// <summary>
        /// Returns whatever SetSelectedServer last saved. Neither that method nor RemoveServer
        /// checks the list, so the selection can name a server that is no longer listed.
        /// </summary>
        public string GetSelectedServer()
        {
            return RegistryHelper.LoadValue(serverRegistryKey, selectedServerRegistryValue);
        }

        public void SetSelectedServer(string server)
        {
            RegistryHelper.SaveValue(serverRegistryKey, selectedServerRegistryValue, server);
        }
    }
}
