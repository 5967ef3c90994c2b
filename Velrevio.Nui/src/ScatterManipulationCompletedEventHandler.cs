/*
 * Delegate signature for handlers that take a sender and ScatterManipulationCompletedEventArgs.
 */
namespace Velrevio.Nui
{
    public delegate void ScatterManipulationCompletedEventHandler(object sender, ScatterManipulationCompletedEventArgs e);
}
