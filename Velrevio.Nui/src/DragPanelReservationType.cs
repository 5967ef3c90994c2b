/*
 * Kinds of reservation used by a drag panel, numbered from zero in declaration order.
 */
namespace Velrevio.Nui
{
    public enum DragPanelReservationType
    {
        Item,
        AppearingItem,
        DisappearingItem,
        DroppedItem,
        WaitingDroppedItem,
        DraggedItem,
        ReturnedItem,
        InPlaceDraggedItem,
        InPlaceDraggedItemWaitingCursor,
        InPlaceDroppedItem,
        WaitingInPlaceDroppedItem,

        /// <summary>
        /// Terminator comes last, so its value, 11, equals the number of members before it.
        /// </summary>
        Terminator
    }
}
