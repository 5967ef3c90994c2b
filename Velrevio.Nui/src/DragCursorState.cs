/*
 * Public states of a drag cursor, from no target through valid or invalid to dropped or canceled;
 * NoTarget is zero.
 */
namespace Velrevio.Nui
{
    public enum DragCursorState
    {
        NoTarget,
        Valid,
        Invalid,
        Dropped,
        Canceled
    }
}
