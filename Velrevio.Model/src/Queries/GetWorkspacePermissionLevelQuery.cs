/*
 * Computes an integer permission level for a user in a named workspace. A DataServiceContext asks
 * the GetWorkspacePermissionLevel service operation, passing only the escaped name, and on failure
 * logs and returns 0. Other contexts decide locally, in order: administrators and the defaultAdmin
 * name get 6, an unknown workspace gets -1, a workspace without ForcePermissions gives everyone 1,
 * a member gets their stored level, and anyone else gets 0.
 */
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using System;
using System.Data.Services.Client;
using System.Linq;

namespace Velrevio.Model.Queries
{
    public class GetWorkspacePermissionLevelQuery
    {
        public int GetWorkspacePermissionLevel(IObjectContext context, string workspaceName, Guid userId, string defaultAdmin)
        {
            if (context is DataServiceContext)
            {
                string url = string.Empty;
                int level = 0;

                try
                {
                    // Quotes are doubled first for the OData literal and the percent-encoding
                    // follows; for example, "R&D 2" becomes R%26D%202.
                    workspaceName = EscapeURLString(workspaceName.Replace("'", "''"));
                    url = string.Format("GetWorkspacePermissionLevel?workspaceName='{0}'",workspaceName);
                    // FirstOrDefault gives 0 if the response holds no value.
                    level = (context as DataServiceContext).Execute<int>(new Uri(url, UriKind.Relative)).FirstOrDefault();
                    return level;
                }
                catch (Exception ex)
                {
                    ClientExceptionLogger.LogError(ex,"Failed to retrive user permissions with query: "+url);
                    // level can only be non-zero after a successful Execute, which already
                    // returned, so failures always yield 0.
                    return level;
                }
            }
            else
            {
                var userQuery = from u in context.GetRepository<User>().AsQueryable() as System.Data.Objects.ObjectSet<User> where u.Id.Equals(userId) select u;
                string userQueryString = ((System.Data.Objects.ObjectQuery)userQuery).ToTraceString();
                User user = userQuery.FirstOrDefault();

                // The name comparison ignores case through ToLower, so "Admin" matches "admin". It
                // runs before the workspace lookup, so 6 is returned even for a workspace name
                // that does not exist.
                if (user.IsAdministrator || user.Name.ToLower().Equals(defaultAdmin.ToLower()))
                    return 6;

                var workspaceQuery = from w in context.GetRepository<Workspace>().AsQueryable() as System.Data.Objects.ObjectSet<Workspace> where w.Name.Equals(workspaceName) select w;
                string workspaceQueryString = ((System.Data.Objects.ObjectQuery)workspaceQuery).ToTraceString();
                Workspace workspace = workspaceQuery.FirstOrDefault();

                // -1 keeps a missing workspace distinct from 0, which means an existing workspace
                // with no membership.
                if (workspace == null)
                    return -1;

                // Membership is looked up by both user and workspace id; it only affects the
                // result when ForcePermissions is set.
                var memberQuery = from wm in context.GetRepository<WorkspaceMember>().AsQueryable() as System.Data.Objects.ObjectSet<WorkspaceMember> where wm.UserId.Equals(userId) && wm.WorkspaceId.Equals(workspace.Id) select wm;
                string memberQueryString = ((System.Data.Objects.ObjectQuery)memberQuery).ToTraceString();
                WorkspaceMember member = memberQuery.FirstOrDefault();

                // Without forced permissions, every user, member or not, gets level 1 and stored
                // member levels are ignored.
                if (!workspace.ForcePermissions)
                    return 1;

                if (member != null)
                    return member.PermissionLevel;

                return 0;
            }
        }


        /// <summary>
        /// Percent-encodes a fixed list of characters one Replace at a time; characters not listed,
        /// including the single quote and non-ASCII letters, pass through unchanged.
        /// </summary>
        private string EscapeURLString(string url)
        {
            // '%' must be encoded first; done later, it would re-encode the '%' of every code
            // already inserted, turning %20 into %2520.
            url = url.Replace("%", "%25");
            url = url.Replace(" ", "%20");
            url = url.Replace("<", "%3C");
            url = url.Replace(">", "%3E");
            url = url.Replace("#", "%23");
            url = url.Replace("{", "%7B");
            url = url.Replace("}", "%7D");
            url = url.Replace("|", "%7C");
            url = url.Replace("\\", "%5C");
            url = url.Replace("^", "%5E");
            url = url.Replace("~", "%7E");
            url = url.Replace("[", "%5B");
            url = url.Replace("]", "%5D");
            url = url.Replace("`", "%60");
            url = url.Replace(";", "%3B");
            url = url.Replace("/", "%2F");
            url = url.Replace("?", "%3F");
            url = url.Replace(":", "%3A");
            url = url.Replace("@", "%40");
            url = url.Replace("=", "%3D");
            url = url.Replace("&", "%26");
            url = url.Replace("$", "%24");
            url = url.Replace("+", "%2B");

            return url;
        }
    }
}
