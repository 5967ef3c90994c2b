/*
 * Bit flags for drag directions: each single direction owns one bit, and Horizontal, Vertical and
 * All are unions of them.
 */
using System;

namespace Velrevio.Nui.Behaviors
{
    [Flags]
    public enum DragDirections
    {
        None = 0,
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8,

        Horizontal = Left | Right,
        Vertical = Up | Down,

        All = Horizontal | Vertical
    }
}
