/*
 * Names the three states a drop target can be in: no cursors over it, or a drop that is valid or
 * invalid.
 */
namespace Velrevio.Nui.Behaviors
{
    public enum DropTargetState
    {
        NoCursors,
        DropValid,
        DropInvalid
    }
}
