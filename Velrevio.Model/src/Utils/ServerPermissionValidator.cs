/*
 * Maps a user to a permission level by fixed precedence. No user gives None, and a name equal to
 * the configured default admin name gives System. The administrator flag gives Admin, and anyone
 * else gets Full unless permissions are forced, which gives None.
 */
using System;

using Velrevio.Common;

namespace Velrevio.Model.Utils
{
    public class ServerPermissionValidator
    {
        private bool ForcePermissions = false;
        private string DefaultAdminUsername = string.Empty;
        private User CurrentUser = null;

        public ServerPermissionValidator(bool forcePermission, string defaultAdminUsername, User currentUser)
        {
            ForcePermissions = forcePermission;
            DefaultAdminUsername = defaultAdminUsername;
            CurrentUser = currentUser;
        }

        public PermissionLevel GetAuthorizationLevel()
        {
            if (CurrentUser == null)
                return PermissionLevel.None;
            else if (CurrentUser.Name.ToLower().Equals(DefaultAdminUsername.ToLower()))
                return PermissionLevel.System;
            else if (CurrentUser.IsAdministrator)
                return PermissionLevel.Admin;
            else if (!ForcePermissions)
                return PermissionLevel.Full;

            return PermissionLevel.None;
        }

        /// <summary>
        /// Applies the same precedence to a passed user instead of the one given to the
        /// constructor. Name matching ignores case, so Admin matches admin.
        /// </summary>
        public PermissionLevel GetAuthorizationLevel(User user)
        {
            if (user == null)
                return PermissionLevel.None;
            else if (user.Name.ToLower().Equals(DefaultAdminUsername.ToLower()))
                return PermissionLevel.System;
            else if (user.IsAdministrator)
                return PermissionLevel.Admin;
            else if (!ForcePermissions)
                return PermissionLevel.Full;

            return PermissionLevel.None;
        }
    }
}
