/*
 * Ways an item can be hidden; the values start at 0x01, so zero matches no named member.
 */
using System.Collections.Generic;

namespace Velrevio.Nui.Behaviors
{
    public enum ItemHideModes
    {
        None = 0x01,
        Collapsed = 0x02,
        Transparent = 0x03,
        List = 0x04
    }
}
