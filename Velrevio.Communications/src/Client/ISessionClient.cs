using System;
using System.Collections.Generic;

namespace Velrevio.Communications.Client
{
    /// <summary>
    /// A client connected to the session service.
    /// </summary>
    public interface ISessionClient
    {
        /// <summary>
        /// Guid.Empty while not connected.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Does not throw when the connection fails; check IsConnected afterwards.
        /// </summary>
        void Connect(string mode, Dictionary<string, object> parameters);

        void Disconnect();

        bool IsConnected { get; }

        /// <summary>
        /// Raised from the polling thread after Id has already been reset.
        /// </summary>
        event EventHandler ConnectionLost;
    }
}
