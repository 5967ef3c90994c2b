/*
 * Holds a client's connection to Velrevio data, which is a local database when the server URL is
 * null or empty and a remote data service otherwise. Each Connect overload picks the matching
 * command dispatcher. The three-argument overload also loads the current user, picks the
 * attachments dispatcher and checks version compatibility with the server. The guarded properties
 * throw InvalidOperationException until a Connect marks the context connected. Every query opens
 * its own object context from GetObjectContext and disposes it afterwards, and the default admin,
 * the permission flag and the permission validator are loaded lazily and kept.
 */
using System;
using System.Net;
using Velrevio.Model.Data;
using Velrevio.Model.Queries;
using Velrevio.Model.Commands;
using Velrevio.Common;
using System.Windows;
using System.Reflection;
using Microsoft.Practices.Unity;
using Velrevio.Model.Attachments;
using Velrevio.Model.Utils;
using Velrevio.Common.Events;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common.Utils;

namespace Velrevio.Model
{
    /// <summary>
    /// Context of an VelrevioClient application.
    /// Important: If the VelrevioClientContext is not initialized (Connect) it will not work properly.
    /// 
    /// If connected to a remote server, the network credentials are stored in this object.
    /// </summary>
    public class VelrevioClientContext : IVelrevioClientContext
    {
        /// <summary>
        /// Resolves the update controller, queries, object contexts and the local attachments
        /// configuration.
        /// </summary>
        private readonly IUnityContainer container;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Resolved once at construction and used by the three-argument Connect for the version
        /// check.
        /// </summary>
        private UpdateController updateController;
        #region Server Properties
        /// <summary>
        /// Null or empty means not loaded yet, so an empty name returned by the server is queried
        /// again on every access.
        /// </summary>
        private string _defaultAdmin = null;
        /// <summary>
        /// Nullable so that "not loaded" differs from a loaded false.
        /// </summary>
        private bool? _ForcePermissions = null;
        private string serverVersion;
        /// <summary>
        /// Built on first access to PermissionValidator; nothing in this class clears it, so a
        /// later Connect keeps the old instance.
        /// </summary>
        private ServerPermissionValidator _PermissionValidator;
        /// <summary>
        /// Both flags start false and are set only after a successful compatibility check in the
        /// three-argument Connect.
        /// </summary>
        private bool _supportsGzippedApi = false;
        private bool _supportsNewTasksQuery = false;
        #endregion Server Properties

        /// <summary>
        /// Each Connect overload replaces this; TryConnect reuses it as it stands for the user
        /// lookup.
        /// </summary>
        public NetworkCredential NetworkCredential { get; set; }
        /// <summary>
        /// Assigned only by the three-argument Connect; the one-argument Connect leaves it
        /// unchanged.
        /// </summary>
        public IAttachmentsDispatcher AttachmentsDispatcher { get; private set; }

        #region Public
        public VelrevioClientContext(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.container = container;
            this.eventAggregator = eventAggregator;
            this.updateController = container.Resolve<UpdateController>();
        }

        /// <summary>
        /// Set true by Connect and set back to false only when the server version check fails.
        /// </summary>
        private bool connected = false;
        private User currentUser = null;
        private ICommandDispatcher commandDispatcher = null;
        /// <summary>
        /// Written by Connect and TryConnect before any query, because GetObjectContext reads it to
        /// choose the local or remote target.
        /// </summary>
        private string serverUrl;

        public bool IsConnected { get { return connected; } }

        public string DefaultAdmin
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException(@"DefaultAdmin called before VelrevioClientContext.Connect.");

                if (String.IsNullOrEmpty(_defaultAdmin)) //load on demand, but loaded only once in a session
                    _defaultAdmin = GetDefaultAdmin();

                return _defaultAdmin;
            }
        }

        public bool IsDefaultAdmin
        {
            get
            {
                // Returns false when no user is loaded, without reading DefaultAdmin; otherwise it
                // compares lower-cased names, so "Admin" and "admin" match.
                return currentUser != null && DefaultAdmin.ToLower().Equals(currentUser.Name.ToLower());
            }
        }

        public bool ForcePermissions
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException(@"ForcePermissions called before VelrevioClientContext.Connect.");

                if (!_ForcePermissions.HasValue) //load on demand, but loaded only once in a session
                    _ForcePermissions = ArePermissionsOn();

                return _ForcePermissions.Value;
            }
        }
        public string ServerVersion
        {
            get
            {
                return serverVersion;
            }
            private set
            {
                serverVersion = value;
            }
        }

        /// <summary>
        /// Opens a short-lived object context just for this lookup; DefaultAdmin caches the result.
        /// </summary>
        private string GetDefaultAdmin()
        {
            string defaultAdmin = "";
            using (IObjectContext objectContext = GetObjectContext())
            {
                var queryAdmin = container.Resolve<GetCurrentUserQuery>();
                defaultAdmin = queryAdmin.GetDefaultAdmin(objectContext);
            }
            return defaultAdmin;
        }

        public ServerPermissionValidator PermissionValidator
        {
            get
            {
                // Reads ForcePermissions, DefaultAdmin and CurrentUser once, so the first access
                // before Connect throws, and the validator keeps the values it was built with.
                if (this._PermissionValidator == null)
                    _PermissionValidator = new ServerPermissionValidator(ForcePermissions, DefaultAdmin, CurrentUser);
                return _PermissionValidator;
            }
        }

        public bool SupportsGzippedApi
        {
            get
            {
                return _supportsGzippedApi;
            }
        }

        public bool SupportsNewTasksQuery
        {
            get
            {
                return _supportsNewTasksQuery;
            }
        }

        /// <summary>
        /// Called only by ForcePermissions, which caches the answer.
        /// </summary>
        private bool ArePermissionsOn()
        {
            bool permissionsEnabled = false;
            using (IObjectContext objectContext = GetObjectContext())
            {
                var query = container.Resolve<GetPermissionStatusQuery>();
                permissionsEnabled = query.GetPermissionStatus(objectContext);
            }
            return permissionsEnabled;
        }

        /// <summary>
        /// Loads the context (from the server).
        /// </summary>
        /// <param name="serverUrl"></param>
        public void Connect(string serverUrl)
        {
            // This overload uses the default credentials, loads no user, sets no attachments
            // dispatcher and runs no version check, and the remote dispatcher gets null
            // credentials.
            this.NetworkCredential = CredentialCache.DefaultNetworkCredentials;
            this.serverUrl = serverUrl;
            if (String.IsNullOrEmpty(serverUrl))
                commandDispatcher = new LocalCommandDispatcher(container, GetObjectContext);
            else
                commandDispatcher = new RemoteCommandDispatcher(container, this, null);
            connected = true;
        }

        /// <summary>
        /// Loads the context for data access by the workspace.
        /// </summary>
        /// <param name="serverUrl">The base URL for accessing data on the server.</param>
        public ServerResponse Connect(string serverUrl, bool requireValidUser)
        {
            return Connect(serverUrl, requireValidUser, CredentialCache.DefaultNetworkCredentials);
        }


        /// <summary>
        /// Loads the context for data access by the workspace.
        /// </summary>
        /// <param name="serverUrl">The base URL for accessing data on the server.</param>
        public ServerResponse Connect(string serverUrl, bool requireValidUser, NetworkCredential credentials)
        {
            // Stored before the query because GetObjectContext reads both the URL and the
            // credentials.
            this.NetworkCredential = credentials;
            this.serverUrl = serverUrl;
            try
            {
                using (IObjectContext objectContext = GetObjectContext())
                {
                    GetCurrentUserQuery query = container.Resolve<GetCurrentUserQuery>();
                    currentUser = query.GetCurrentUser(objectContext, this.NetworkCredential);
                }
            }
            catch (LoginFailedException loginEx)
            {
                // A login failure returns without replacing the dispatchers or changing connected.
                ClientExceptionLogger.LogError(loginEx, null);
                return ServerResponse.LoginFailed;
            }
            catch (Exception ex)
            {   // store this in case we remove the specific errors below
                ClientExceptionLogger.LogError(ex, null);

                // Handle specific errors
                // Spin past the exception chaining to get to real cause.
                Exception startEx = ex.InnerException;
                // The search starts at the inner exception, so an outer exception that is itself a
                // DataServiceClientException is not inspected and is rethrown.
                while (!(startEx is System.Data.Services.Client.DataServiceClientException) && startEx != null)
                {
                    startEx = startEx.InnerException;
                }

                if (startEx != null)
                {
                    // Status 401 maps to LoginFailed and 404 to InvalidURL; any other status, or
                    // no such exception in the chain, is rethrown after logging.
                    if ((startEx as System.Data.Services.Client.DataServiceClientException).StatusCode == 401)
                        return ServerResponse.LoginFailed;
                    // Server URL not found.
                    if ((startEx as System.Data.Services.Client.DataServiceClientException).StatusCode == 404)
                        return ServerResponse.InvalidURL;
                }
                throw ex;
            }
            // Equivalent to !requireValidUser || currentUser != null. With requireValidUser false
            // and no user found, the dispatchers are still set and connected, but the call returns
            // LoadUserFailed; with requireValidUser true and no user, nothing changes and it
            // returns LoadUserFailed.
            if (!requireValidUser || (requireValidUser && currentUser != null))
            {
                if (String.IsNullOrEmpty(serverUrl))
                {
                    commandDispatcher = new LocalCommandDispatcher(container, GetObjectContext);
                    // Local attachments use the connection string from the resolved object context
                    // configuration.
                    AttachmentsDispatcher = new AttachmentsDispatcherLocal(
                            container.Resolve<Velrevio.Model.Data.IObjectContextConfiguration>().ConnectionString);
                }
                else
                {
                    commandDispatcher = new RemoteCommandDispatcher(container, this, this.NetworkCredential);
                    AttachmentsDispatcher = new AttachmentsDispatcherRemote(container, this.NetworkCredential, serverUrl);
                }

                // Marked connected before the version check and reverted below if the check fails.
                connected = true;

                // Do comptability test with the server.
                if (!updateController.CheckVersionCompatibilityWithServer(serverUrl, NetworkCredential, false))
                {
                    // On a mismatch the newly created dispatchers stay assigned, but the context
                    // is marked disconnected and CloseWorkspaceEvent is published with a null
                    // payload.
                    connected = false;
                    this.eventAggregator.GetEvent<CloseWorkspaceEvent>().Publish(null);
                    return ServerResponse.VersionMismatch;
                }

                //Check if new tasks query required trace event
                _supportsNewTasksQuery = CompatibilityHelper.SupportsNewTasksQuery(UpdateController.SERVER_VERSION);
                // Both flags come from the static UpdateController.SERVER_VERSION, not from this
                // class's ServerVersion property.
                _supportsGzippedApi = CompatibilityHelper.SupportsGzippedApis(UpdateController.SERVER_VERSION);

                eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Supports gzipped version: {0}, version: {1}", _supportsGzippedApi, UpdateController.SERVER_VERSION));
                eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Supports new tasks query, version: {0}, version: {1}", _supportsNewTasksQuery, UpdateController.SERVER_VERSION));
            }
            // Success needs a loaded user; a version mismatch has already returned above.
            return currentUser != null ? ServerResponse.Success : ServerResponse.LoadUserFailed;


        }

        /// <summary>
        /// Tests the connection, but doesn't reset the CommandDispatcher, so that you don't need to re-enter network credentials, for one.
        /// </summary>
        /// <param name="serverUrl"></param>
        public ServerResponse TryConnect(string serverUrl)
        {
            // Only the URL changes here: dispatchers, credentials and connected stay as they were,
            // so after this call GetObjectContext and ServerUrl use the new URL while
            // CommandDispatcher still points at the old target.
            this.serverUrl = serverUrl;
            try
            {
                using (IObjectContext objectContext = GetObjectContext())
                {
                    var query = container.Resolve<GetCurrentUserQuery>();
                    // The user is looked up again with the stored NetworkCredential.
                    currentUser = query.GetCurrentUser(objectContext, this.NetworkCredential);
                }
            }
            catch (Exception ex)
            {
                // Every exception, login failures included, becomes ConnectionFailed, while a
                // lookup that returns no user still counts as Success.
                ClientExceptionLogger.LogError(ex, null);
                // Log connection failure reason
                return ServerResponse.ConnectionFailed;
            }
            return ServerResponse.Success;
        }

        public User CurrentUser
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException(@"CurrentUser called before VelrevioClientContext.Connect.");

                // Loads the user lazily, for example after the one-argument Connect; a null result
                // is queried again on each access.
                if (currentUser == null)
                {
                    using (IObjectContext objectContext = GetObjectContext())
                    {
                        var query = container.Resolve<GetCurrentUserQuery>();
                        currentUser = query.GetCurrentUser(objectContext, this.NetworkCredential);
                    }
                }
                return currentUser;
            }
        }

        public string ServerUrl
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException(@"ServerUrl called before VelrevioClientContext.Connect().");

                return serverUrl;
            }
        }

        /// <summary>
        /// An auto-property that nothing in this class reads or sets.
        /// </summary>
        public Guid SessionId
        {
            get;
            set;
        }

        public ICommandDispatcher CommandDispatcher
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException(@"CommandDispatcher called before VelrevioClientContext.Connect().");

                return commandDispatcher;
            }
        }

        #endregion

        #region Internal

        /// <summary>
        /// For a local context the database is created on first use if it does not exist, so any
        /// caller may trigger that creation.
        /// </summary>
        public IObjectContext GetObjectContext()
        {
            if (String.IsNullOrEmpty(serverUrl))
            {
                EfContext efContext = container.Resolve<EfContext>();

                if (!efContext.DatabaseExists())
                    efContext.CreateDatabase();
                return efContext;
            }
            else
                return container.Resolve<ServiceContext>(
                    new ParameterOverride("serverUri", new Uri(serverUrl + "DataService.svc")),
                    new ParameterOverride("networkCredential", this.NetworkCredential));
        }
        #endregion
    }
}
