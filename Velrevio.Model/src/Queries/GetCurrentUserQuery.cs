/*
 * Resolves the User record of the caller, either by asking the remote service or by looking up an
 * identity name in the local repository. The overload that takes a NetworkCredential uses the
 * credential's domain and user name. When no plain NetworkCredential is given, it defers to the
 * credential-free overload. That overload uses the WCF service security context when one exists
 * and the process Windows identity otherwise. Remote failures are logged and mapped to login,
 * authorization or communication exceptions. GetOrCreateUser does the name lookup shared by both
 * overloads.
 */
using System;
using System.Data.Services.Client;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.ServiceModel;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;

namespace Velrevio.Model.Queries
{
    public class GetCurrentUserQuery
    {
        /// <summary>
        ///     Gets the current user.
        /// </summary>
        /// <returns></returns>
        public User GetCurrentUser(IObjectContext context, NetworkCredential credential)
        {
            // The exact-type test sends a null credential, and any subclass of NetworkCredential,
            // to the identity-based overload.
            if (credential == null || credential.GetType() != typeof(NetworkCredential))
                return GetCurrentUser(context);
            else
            {
                if (context is DataServiceContext)
                {
                    try
                    {
                        // GetMyUser is a service operation that takes no name, so the result
                        // depends only on what the server does with the context's request.
                        return (context as DataServiceContext)
                            .CreateQuery<User>("GetMyUser")
                            .Execute()
                            .FirstOrDefault();
                    }
                    catch (DataServiceQueryException ex)
                    {
                        ClientExceptionLogger.LogError(ex);
                        // A 401 status from the server becomes a LoginFailedException. Other query
                        // failures are logged and rethrown unchanged.
                        var dc = ex.InnerException as DataServiceClientException;
                        if (dc != null && dc.StatusCode == 401)
                            throw new LoginFailedException("Invalid login", ex);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        ClientExceptionLogger.LogError(ex);
                        throw ex;
                    }
                }
                else
                {
                    if (ServiceSecurityContext.Current != null)
                        return
                            GetOrCreateUser(context, credential.Domain + "\\" + credential.UserName);

                    return
                        GetOrCreateUser(context,
                            credential.Domain + "\\" + credential.UserName);
                }
            }
        }

        public User GetCurrentUser(IObjectContext context)
        {
            User currentUser = null;

            if (context is DataServiceContext)
            {
                try
                {
                    currentUser = (context as DataServiceContext).CreateQuery<User>("GetMyUser").Execute().FirstOrDefault()
                        ;
                }
                catch (DataServiceQueryException ex)
                {
                    // Here a 401 becomes UnauthorizedAccessException, and query exceptions are not
                    // logged, unlike in the credential overload. Any other failure is logged and
                    // wrapped as a CommunicationException.
                    if (ex.Response.StatusCode == 401)
                        throw new UnauthorizedAccessException("Unauthorized...", ex);
                    throw;
                }
                catch (Exception ex)
                {
                    ClientExceptionLogger.LogError(ex);
                    throw new CommunicationException("Cannot reach server", ex);
                }
            }
            else
            {
                // Inside a WCF call the caller's primary identity is used. Otherwise the identity
                // the process runs as is used.
                if (ServiceSecurityContext.Current != null)
                {
                    currentUser = GetOrCreateUser(context,
                        ServiceSecurityContext.Current.PrimaryIdentity.Name);
                    // A missing user is only logged, and null is returned to the caller.
                    if (currentUser == null)
                        LogUserNotFound("Service context name " + ServiceSecurityContext.Current.PrimaryIdentity.Name);
                }
                else
                {
                    currentUser = GetOrCreateUser(context,
                        WindowsIdentity.GetCurrent().Name);
                    if (currentUser == null)
                        LogUserNotFound("Windows identity name " + WindowsIdentity.GetCurrent().Name);
                }
            }

            return currentUser;
        }

        private void LogUserNotFound(string identityName)
        {
            // The exception is built only to carry the message to the logger and is never thrown.
            var ex = new InvalidOperationException(string.Format("User not found for identity: {0}", identityName));
            ExceptionLoggerServer.LogError(ex);
        }

        public string GetDefaultAdmin(IObjectContext context)
        {
            // Only the remote service supplies a default administrator. A local context always
            // gets an empty string.
            if (context is DataServiceContext)
            {
                var defAdmin = string.Empty;
                try
                {
                    defAdmin = (context as DataServiceContext).CreateQuery<string>("GetDefaultAdmin").Execute().FirstOrDefault()
                        ;
                }
                catch (Exception ex)
                {
                    ClientExceptionLogger.LogError(ex);
                    throw new CommunicationException("Cannot reach server", ex);
                }
                return defAdmin;
            }
            return string.Empty;
        }

        private User GetOrCreateUser(IObjectContext context, string username)
        {
            var currentUser = context.GetRepository<User>().Find(u => u.Name.ToLower().Equals(username.ToLower()))
                .FirstOrDefault();

            if (currentUser == null)
            {
                var usernameSplit = username.Split('\\');
                if (usernameSplit.Length == 2)
                {
                    var userNameIfLocalUsed = usernameSplit[1];
                    currentUser =
                        context.GetRepository<User>()
                            .Find(u => u.Name.ToLower().Equals(userNameIfLocalUsed.ToLower()))
                            .FirstOrDefault();
                }
            }

            return currentUser;
        }
    }
}
