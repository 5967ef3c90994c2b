/*
 * Delegate signature for handlers that take a sender and ListItemDragStartingEventArgs when a list
 * item drag starts.
 */
namespace Velrevio.Nui.Behaviors
{
    public delegate void ListItemDragStartingEventHandler(object sender, ListItemDragStartingEventArgs e);
}
