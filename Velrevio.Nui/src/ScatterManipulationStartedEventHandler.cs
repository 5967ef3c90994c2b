/*
 * Delegate signature for handlers that take a sender and ScatterManipulationStartedEventArgs.
 */
namespace Velrevio.Nui
{
    public delegate void ScatterManipulationStartedEventHandler(object sender, ScatterManipulationStartedEventArgs e);
}
