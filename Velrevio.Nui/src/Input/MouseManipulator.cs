/*
 * Adapts a MouseDevice to IManipulator. Attached elements forward every PreviewMouseMove as
 * Updated, positions come from the device, and Id is always -1.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace Velrevio.Nui.Input
{
    public class MouseManipulator : IManipulator
    {
        MouseDevice device;

        public MouseManipulator(MouseDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Each call adds a handler, so attaching one element twice raises Updated twice per move.
        /// </summary>
        public void Attach(UIElement element)
        {
            element.PreviewMouseMove += element_MouseMove;
        }

        public void Detach(UIElement element) {
            element.PreviewMouseMove -= element_MouseMove;
        }

        void element_MouseMove(object sender, MouseEventArgs e)
        {
            if (Updated != null)
                Updated(sender, e);
        }

        public Point GetPosition(IInputElement relativeTo)
        {
            return device.GetPosition(relativeTo);
        }

        public int Id
        {
            get { return -1; }
        }

        public event EventHandler Updated;

        public void ManipulationEnded(bool cancel)
        {
        }
    }
}
