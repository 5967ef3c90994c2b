/*
 * Chooses between Immediate and Lazy zoom cache rebuilding; Immediate is zero, so it is the
 * default value.
 */
using System;

namespace Velrevio.Nui.Behaviors
{
    public enum ZoomCacheRebuildMode
    {
        Immediate,
        Lazy,
    }
}
