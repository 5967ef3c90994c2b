/*
 * Bit flags, so values combine with bitwise OR; zero turns all notifications off.
 */
using System;

namespace Velrevio.Model {
    [Flags]
    public enum Notifications {
        NotificationsOff = 0x0,
        TaskAssignment = 0x1,
        AssignedUpdated = 0x2,
        AssignedMoved = 0x4,
        Unassigned = 0x8,
    }
}
