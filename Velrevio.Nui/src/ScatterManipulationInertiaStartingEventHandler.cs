/*
 * Delegate signature for handlers that take a sender and
 * ScatterManipulationInertiaStartingEventArgs.
 */
namespace Velrevio.Nui
{
    public delegate void ScatterManipulationInertiaStartingEventHandler(object sender, ScatterManipulationInertiaStartingEventArgs e);
}
