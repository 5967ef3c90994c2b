/*
 * Holds the current user's permission level for the whole process and announces changes through
 * the Prism event aggregator. Init stores the level and marks the user connected, while Disconnect
 * resets it to NoPermissions; both publish PermissionChangedEvent with the new level.
 */
using Velrevio.Common.Events;
using Velrevio.Nui;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Common.Utils
{
    public static class PermissionsSingleton
    {
        public static PermissionLevel UserPermission
        {
            get
            {
                // Reading before Init or after Disconnect throws instead of returning
                // NoPermissions.
                if (!_isConnected)
                    throw new InvalidOperationException("User not connected or no permissions are available");
                return _userPermission;
            }
        }

        public static void Init(PermissionLevel permissionLevel, IEventAggregator eventAggregator)
        {
            _userPermission = permissionLevel;
            _isConnected = true;
            eventAggregator.GetEvent<TraceEvent>().Publish("Applying user permissions: " + _userPermission);
            eventAggregator.GetEvent<PermissionChangedEvent>().Publish(_userPermission);
        }

        public static void Disconnect(IEventAggregator eventAggregator)
        {
            _userPermission = PermissionLevel.NoPermissions;
            _isConnected = false;
            eventAggregator.GetEvent<PermissionChangedEvent>().Publish(_userPermission);
        }

        private static bool _isConnected;
        private static PermissionLevel _userPermission;
    }
}
