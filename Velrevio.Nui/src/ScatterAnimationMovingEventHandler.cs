/*
 * Delegate signature for handlers that take a sender and ScatterAnimationMovingEventArgs.
 */
namespace Velrevio.Nui
{
    public delegate void ScatterAnimationMovingEventHandler(object sender, ScatterAnimationMovingEventArgs e);
}
