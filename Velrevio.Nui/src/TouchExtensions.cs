/*
 * Gets an input device's position relative to an element. A touch device reports its touch point,
 * and any other device falls back to the current mouse position.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;

namespace Velrevio.Nui
{
    public static class TouchExtensions
    {
        public static Point GetPosition(this InputDevice inputDevice, IInputElement relativeTo)
        {
            var touchDevice = inputDevice as TouchDevice;
            if (touchDevice != null)
            {
                return touchDevice.GetTouchPoint(relativeTo).Position;
            }
            else
                return Mouse.GetPosition(relativeTo);
        }
    }
}
