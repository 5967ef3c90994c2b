/*
 * Delegate signature for handlers that take a sender and ScatterManipulationDeltaEventArgs.
 */
namespace Velrevio.Nui
{
    public delegate void ScatterManipulationDeltaEventHandler(object sender, ScatterManipulationDeltaEventArgs e);
}
