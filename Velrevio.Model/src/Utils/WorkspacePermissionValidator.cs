/*
 * Decides a user's permission level in a workspace by checks in a fixed order. A local workspace
 * or the default administrator gives Administrator, and the user's administrator flag gives
 * SystemAdministrator. A workspace without ForcePermissions gives WorkspaceAdministrator to
 * anyone. Otherwise the member's stored level applies, or ReadOnly for a user who is not a member.
 */
using System.Linq;
using Velrevio.Common;
using Velrevio.Model.Data;

namespace Velrevio.Model.Utils
{
    public static class WorkspacePermissionValidator
    {
        /// <summary>
        /// Gets the user authorization level.
        /// </summary>
        /// <param name="workspaceContext">The workspace context.</param>
        /// <returns></returns>
        public static PermissionLevel GetUserAuthorizationLevel(IVelrevioWorkspaceContext workspaceContext)
        {
            if (workspaceContext.IsLocalWorkspace)
                return PermissionLevel.Administrator;

            var user = workspaceContext.ClientContext.CurrentUser;

            if (workspaceContext.ClientContext.IsDefaultAdmin)
                return PermissionLevel.Administrator;

            if (user.IsAdministrator)
                return PermissionLevel.SystemAdministrator;

            var workspace = workspaceContext.Workspace;

            // SingleOrDefault throws when the user has more than one member row. This lookup runs
            // before the ForcePermissions test, so that happens even in an unforced workspace.
            var workspaceMember =
                workspaceContext.MemoryContext.GetRepository<WorkspaceMember>()
                    .Find(wm => wm.UserId.Equals(user.Id))
                    .SingleOrDefault();

            if (!workspace.ForcePermissions)
                return PermissionLevel.WorkspaceAdministrator;

            // The stored number is cast straight to PermissionLevel.
            if (workspaceMember != null)
                return (PermissionLevel) workspaceMember.PermissionLevel;

            return PermissionLevel.ReadOnly;
        }
    }
}
