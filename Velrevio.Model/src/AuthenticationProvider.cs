/*
 * Opens connections to a server through a client context resolved from the Unity container on
 * every call, and works out which network credentials to send. The credentialed Connect overloads
 * start from the default network credentials or the credentials passed in. When the server rejects
 * the login they move on to cached credentials (two-argument overload only), then a remembered
 * login from user settings, then a login prompt raised through an event. The cachedCredentials
 * field is shared state across calls: the attempt paths write it, GetNetworkCredential reads it,
 * and ClearCredentialCache empties it. Inside the guarded paths, errors are logged, shown in a
 * message box and turned into a null return.
 */
using Velrevio.Common;

using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Login;
using Velrevio.Common.Utils;

using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Velrevio.Model
{
    public class AuthenticationProvider : IAuthenticationProvider
    {
        private readonly IUnityContainer _container;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Save credentials to prevent asking to log in more than one time.
        /// </summary>
        private NetworkCredential cachedCredentials;

        public AuthenticationProvider
        (
            IUnityContainer container,
            IEventAggregator eventAggregator
        )
        {
            _container = container;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Will connect to the server without prompting for login.
        /// </summary>
        public IVelrevioClientContext Connect(string serverUrl)
        {
            // A new context is resolved for every call, so the Unity registration decides whether
            // callers share an instance; this overload sends no credentials and reads no response.
            var clientContext = _container.Resolve<IVelrevioClientContext>();
            clientContext.Connect(serverUrl);
            return clientContext;
        }

        /// <summary>
        /// Returns a connected context, or null after a message when the user cannot be signed in
        /// or the server is not found, updating or unreachable. With requireValidUser false, no
        /// credentials are sent, no response is checked and the context is returned after
        /// connecting.
        /// </summary>
        public IVelrevioClientContext Connect(string serverUrl, bool requireValidUser)
        {
            var clientContext = _container.Resolve<IVelrevioClientContext>();
            // The default network credentials of the current security context are always the first
            // attempt.
            var credentials = CredentialCache.DefaultNetworkCredentials;
            if (requireValidUser)
            {
                try
                {
                    _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Trying with: {0} ...", credentials.GetAccountName()));

                    var response = Connect(clientContext, serverUrl, requireValidUser, credentials);
                    // A rejected login falls back to credentials cached by an earlier call; with
                    // nothing cached, the response stays a login failure and the remembered login
                    // is tried next.
                    if (response == ServerResponse.LoginFailed || response == ServerResponse.LoginRequired)
                    {
                        if (cachedCredentials != null)
                        {
                            _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Trying with cached user: {0} ...", cachedCredentials.GetAccountName()));
                            response = Connect(clientContext, serverUrl, requireValidUser, cachedCredentials);
                        }
                    }
                    else
                    {
                        // Any response other than the two login failures caches the default
                        // credentials, including server errors that are reported further down.
                        cachedCredentials = credentials;
                    }

                    // requireValidUser is already true inside this branch, so only the response
                    // decides; TryRememberedLogin hands the response back unchanged when the user
                    // is not remembered for this server.
                    if ((response == ServerResponse.LoginFailed || response == ServerResponse.LoginRequired) && requireValidUser)
                    {
                        response = TryRememberedLogin(response, clientContext, serverUrl, requireValidUser, credentials);
                    }

                    if (response == ServerResponse.LoginFailed || response == ServerResponse.LoginRequired)
                    {
                        // Last resort is the login prompt. Its result is cached before the null
                        // check, so a prompt that yields no credentials also empties the cache.
                        credentials = GetNetworkCredentialViaLogin(serverUrl);
                        cachedCredentials = credentials;
                        if (credentials == null)
                        {
                            MessageBoxService.DisplayMessageOKWarningSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.LoginUnsuccessfulMsgHeader"),
                                    ResourceManager.Current.GetString("AuthenticationProvider.LoginUnsuccessfulMsg"));
                            return null;
                        }
                        // The checks below test the response of this attempt.
                        response = Connect(clientContext, serverUrl, requireValidUser, credentials);
                        // This throw is caught by the general catch below, which logs it and shows
                        // it as a server problem with the exception text.
                        if (response == ServerResponse.ConnectFailed)
                            throw new Exception("Something went wrong with connection after login was successful.");
                        if (response == ServerResponse.LoginFailed || response == ServerResponse.LoginRequired)
                        {
                            // Rejected prompted credentials are dropped from the cache so the next
                            // call does not try them again at the cached-credentials step.
                            cachedCredentials = null;
                            MessageBoxService.DisplayMessageOKWarningSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.LoginUnsuccessfulMsgHeader"),
                                    ResourceManager.Current.GetString("AuthenticationProvider.LoginUnsuccessfulMsg"));
                            return null;
                        }
                    }

                    // Server status is checked only after all login attempts, so these messages
                    // reflect whichever attempt ran last.
                    if (response == ServerResponse.ServerNotFound)
                    {
                        MessageBoxService.DisplayMessageOKErrorSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsgHeader"),
                                    String.Format(ResourceManager.Current.GetString("AuthenticationProvider.ServerNotFounMsg"), serverUrl));
                        return null;
                    }

                    if (response == ServerResponse.ServerIsUpdating)
                    {
                        MessageBoxService.DisplayMessageOKWarningSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsgHeader"),
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerUpdatingMsg"));
                        return null;
                    }

                    if (response == ServerResponse.ConnectFailed)
                    {
                        MessageBoxService.DisplayMessageOKErrorSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsgHeader"),
                                    String.Format(ResourceManager.Current.GetString("AuthenticationProvider.ServerCannotConnectMsg"), serverUrl));
                        return null;
                   }
                }
                catch (CommunicationException ex)
                {
                    // WCF communication errors are reported as a failure to reach serverUrl; every
                    // other exception shows its own message text.
                    ClientExceptionLogger.LogError(ex);
                    MessageBoxService.DisplayMessageOKErrorSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsgHeader"),
                                    String.Format(ResourceManager.Current.GetString("AuthenticationProvider.ServerCannotConnectMsg"), serverUrl));
                    return null;
                }
                catch (Exception ex)
                {
                    ClientExceptionLogger.LogError(ex);
                    MessageBoxService.DisplayMessageOKWarningSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsgHeader"),
                                    String.Format(ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsg"), ex.Message));
                    return null;
                }
            }
            else
            {
                // No credentials are passed and nothing this call reports is checked here.
                clientContext.Connect(serverUrl, requireValidUser);
            }

            return clientContext;
        }
       
        /// <summary>
        /// Connects with caller-supplied credentials, caching them before any attempt. A
        /// LoginFailed answer leads to the remembered login; a login failure that remains leads to
        /// the login prompt. Returns null after a message when sign-in fails or the server is
        /// updating, unreachable or not found, and logs exceptions before also returning null.
        /// </summary>
        public IVelrevioClientContext Connect(string serverUrl, bool requireValidUser, NetworkCredential credentials)
        {
            var clientContext = _container.Resolve<IVelrevioClientContext>();
            var response = ServerResponse.ConnectFailed;
            var localCredentials = credentials;
            try
            {
                cachedCredentials = credentials;
                response = Connect(clientContext, serverUrl, requireValidUser, localCredentials);
                // Only LoginFailed leads to the remembered login here; LoginRequired goes straight
                // to the prompt below.
                if (response == ServerResponse.LoginFailed && requireValidUser)
                {
                    response = TryRememberedLogin(response, clientContext, serverUrl, requireValidUser, localCredentials);
                    // TryRememberedLogin leaves the remembered credentials in cachedCredentials,
                    // so on success they are taken from there; its own parameter assignment does
                    // not reach localCredentials.
                    if (response != ServerResponse.LoginFailed && response != ServerResponse.LoginRequired)
                        localCredentials = cachedCredentials;
                }

                if (requireValidUser && (response == ServerResponse.LoginFailed || response == ServerResponse.LoginRequired))
                {
                    // This attempt repeats the last credentials, and its response, not the prompt,
                    // drives the server-status checks that follow.
                    response = Connect(clientContext, serverUrl, requireValidUser, localCredentials);

                    localCredentials = GetNetworkCredentialViaLogin(serverUrl);
                    // Cached before the null check and cleared again on the no-credentials exit.
                    cachedCredentials = localCredentials;
                    if (localCredentials == null)
                    {
                        MessageBoxService.DisplayMessageOKWarningSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.LoginUnsuccessfulMsgHeader"),
                                    ResourceManager.Current.GetString("AuthenticationProvider.LoginUnsuccessfulMsg"));
                        cachedCredentials = null;
                        return null;
                    }

                    if (response == ServerResponse.ServerIsUpdating)
                    {
                        MessageBoxService.DisplayMessageOKWarningSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsgHeader"),
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerUpdatingMsg"));
                        cachedCredentials = null;
                        return null;
                    }

                    // These two cases show a message and return no context.
                    if (response == ServerResponse.ConnectFailed)
                    {
                        MessageBoxService.DisplayMessageOKErrorSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsgHeader"),
                                    String.Format(ResourceManager.Current.GetString("AuthenticationProvider.ServerCannotConnectMsg"), serverUrl));
                        // This exit and the ServerNotFound one leave the prompted credentials in
                        // cachedCredentials, unlike the other exits in this block.
                        return null;
                    }
                    else if (response == ServerResponse.ServerNotFound)
                    {
                        MessageBoxService.DisplayMessageOKErrorSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsgHeader"),
                                    String.Format(ResourceManager.Current.GetString("AuthenticationProvider.ServerNotFounMsg"), serverUrl));
                        return null;
                    }
                    else
                    {
                        // Reached for any other response, such as a repeated login failure: the
                        // credentials the user just entered are tried.
                        response = Connect(clientContext, serverUrl, requireValidUser, localCredentials);
                        // As in the other overload, this throw lands in the general catch and is
                        // shown as a server problem with its message.
                        if (response == ServerResponse.ConnectFailed)
                            throw new Exception("Something went wrong with connection after login was successful.");
                        if (response == ServerResponse.LoginFailed || response == ServerResponse.LoginRequired)
                        {
                            MessageBoxService.DisplayMessageOKWarningSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.LoginUnsuccessfulMsgHeader"),
                                    ResourceManager.Current.GetString("AuthenticationProvider.LoginUnsuccessfulMsg"));
                            cachedCredentials = null;
                            return null;
                        }
                    }
                }
            }
            catch (CommunicationException ex)
            {
                ClientExceptionLogger.LogError(ex);
                MessageBoxService.DisplayMessageOKErrorSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsgHeader"),
                                    String.Format(ResourceManager.Current.GetString("AuthenticationProvider.ServerCannotConnectMsg"), serverUrl));
                return null;
            }
            catch (Exception ex)
            {
                ClientExceptionLogger.LogError(ex);
                MessageBoxService.DisplayMessageOKWarningSafe(
                                    ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsgHeader"),
                                    String.Format(ResourceManager.Current.GetString("AuthenticationProvider.ServerProblemMsg"), ex.Message));
                return null;
            }

            // Reached only when no exit above returned. ConnectFailed, ServerNotFound and
            // LoginFailed leave the cache as it stands; any other response caches
            // localCredentials. Example: requireValidUser false with a ServerNotFound answer skips
            // the checks above, keeps the passed-in credentials cached from the start, and still
            // returns the context.
            if (response != ServerResponse.ConnectFailed && response != ServerResponse.ServerNotFound &&
                response != ServerResponse.LoginFailed)
            {                
                cachedCredentials = localCredentials;
            }
        
            return clientContext;
        }

        /// <summary>
        /// Cached credentials win when present; otherwise the current default network credentials
        /// are handed out.
        /// </summary>
        public NetworkCredential GetNetworkCredential()
        {
            if (cachedCredentials != null)
                return cachedCredentials;
            return CredentialCache.DefaultNetworkCredentials;
        }

        /// <summary>
        /// After this, the two-argument Connect skips its cached-credentials step and
        /// GetNetworkCredential falls back to the defaults.
        /// </summary>
        public void ClearCredentialCache()
        {
            cachedCredentials = null;
        }

        /// <summary>
        /// Every credentialed attempt goes through here, so each is traced before being sent; the
        /// server's answer comes back as a ServerResponse.
        /// </summary>
        private ServerResponse Connect( IVelrevioClientContext clientContext, string serverUrl, bool requireValidUser, NetworkCredential credentials)
        {
            _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Connecting with user: {0} ...", credentials.GetAccountName()));
            return clientContext.Connect(serverUrl, requireValidUser, credentials);
        }

        // If login fails, use remembered login.
        private ServerResponse TryRememberedLogin(ServerResponse response, IVelrevioClientContext clientContext, string serverUrl, bool requireValidUser, NetworkCredential localCredentials)
        {
            // Acts only when the user chose to be remembered for this server URL and the last
            // response was a login failure; otherwise the incoming response passes through
            // unchanged.
            if (UserSettings.GetRememberedMe(serverUrl) && requireValidUser &&
              (response == ServerResponse.LoginFailed || response == ServerResponse.LoginRequired))
            {
                string fullUserName = UserSettings.GetRememberedUserName(serverUrl);

                string username = AuthenticationProvider.GetUsername(fullUserName);
                string password = UserSettings.GetRememberedPassword(serverUrl);
                string domain = AuthenticationProvider.GetDomain(fullUserName);
                localCredentials = new NetworkCredential(username, password, domain);
                // Cached before connecting and left there whatever the outcome; callers read the
                // new credentials from cachedCredentials because assigning this parameter does not
                // change their variable.
                cachedCredentials = localCredentials;

                _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Trying with remembered user: {0} ...", fullUserName));

                response = Connect(clientContext, serverUrl, requireValidUser, localCredentials);
            }
            return response;
        }

        private NetworkCredential GetNetworkCredentialViaLogin(string serverUrl)
        {
            // Every prompt raised from here allows creating a new user.
            LoginEventArgs args = new LoginEventArgs
            {
                ServerUrl = serverUrl,
                AllowCreateNewUser = true
            };

            // The prompt event goes through a concrete EventAggregator resolved from the
            // container, not through the injected _eventAggregator that carries the trace
            // messages.
            var eventAggregator = _container.Resolve<EventAggregator>();

            eventAggregator.GetEvent<LoginFailedEvent>().Publish(args);
            // Read right after Publish returns, so the result is non-null only if a handler filled
            // in NetworkCredential during publishing; callers treat null as a failed login.
            return args.NetworkCredential;
        }
  
        public static string GetDomain(string s)
        {
            int index = s.IndexOf(@"\");
            return index > -1 ? s.Substring(0, index) : string.Empty;
        }

        public static string GetUsername(string s)
        {
            int index = s.IndexOf(@"\");
            return index > -1 ? s.Substring(index + 1, s.Length - index - 1) : s;
        }
    }
}
