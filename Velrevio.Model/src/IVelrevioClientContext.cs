using System;
using System.Net;
using Velrevio.Common;
using Velrevio.Model.Attachments;
using Velrevio.Model.Commands;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;

namespace Velrevio.Model
{
    /// <summary>
    /// Performs functions for a user connection
    /// </summary>
    public interface IVelrevioClientContext
    {
        /// <summary>
        /// Establish a client-server connection
        /// </summary>
        /// <param name="serverUrl">Server URL</param>
        void Connect(string serverUrl);

        /// <summary>
        /// Overload that reports the outcome as a ServerResponse instead of returning nothing.
        /// </summary>
        ServerResponse Connect(string serverUrl, bool requireValidUser);

        ServerResponse Connect(string serverUrl, bool requireValidUser, NetworkCredential credentials);

		/// <summary>
		/// CeUpdater calls this with a null URL and treats any result other than Connected as
		/// offline.
		/// </summary>
		ServerResponse TryConnect(string serverUrl);

        /// <summary>
        /// Attachments dispatcher for the given workspace
        /// </summary>
        IAttachmentsDispatcher AttachmentsDispatcher { get; }

        /// <summary>
        /// Credentials for server calls. Unlike the other members here, this one can be set.
        /// </summary>
        NetworkCredential NetworkCredential { get; set; }

        /// <summary>
        /// Currently selected user
        /// </summary>
        User CurrentUser { get; }

		/// <summary>
		/// Return the URL for the workspace
		/// </summary>
		string ServerUrl { get; }

        /// <summary>
        /// Return the current server version
        /// </summary>
        string ServerVersion { get; }

        /// <summary>
        /// Dispatches commands to the server
        /// </summary>
        ICommandDispatcher CommandDispatcher { get; }

        /// <summary>
        /// Get a new context pointing to the remote server
        /// </summary>
        /// <returns>An object context for accessing the remote server data</returns>
        IObjectContext GetObjectContext();

        /// <summary>
        /// Return the sessionId attribute
        /// </summary>
        Guid SessionId { get; set; }

        /// <summary>
        /// Return the current connection state for the workspace
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Return the workspace's "default admin" username string
        /// </summary>
        string DefaultAdmin { get; }

        /// <summary>
        /// Return whether the current user has "default admin" permissions 
        /// which include adding and removing members and sections
        /// </summary>
        bool IsDefaultAdmin { get; }

        /// <summary>
        /// Used to answer queries about the current user's permissions 
        /// </summary>
        ServerPermissionValidator PermissionValidator { get; }

        /// <summary>
        /// Reports whether the connected server accepts the gzipped API.
        /// </summary>
        bool SupportsGzippedApi { get; }

        /// <summary>
        /// Reports whether the connected server supports the newer tasks query.
        /// </summary>
        bool SupportsNewTasksQuery { get; }
    }
}
