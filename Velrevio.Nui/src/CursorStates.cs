/*
 * Cursor states, declared without a modifier and so internal to this assembly; Default is zero.
 */
namespace Velrevio.Nui
{
    enum CursorStates
    {
        Default,
        NoTarget,
        ValidTarget,
        InvalidTarget,
        Accepted,
        Canceled
    }
}
