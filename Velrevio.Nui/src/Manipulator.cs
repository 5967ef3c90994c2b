/*
 * Wraps one mouse, stylus or touch device behind a shared capture and position API. The
 * constructor keeps whichever of the three casts succeeds. ManipulateElement captures an element
 * for that device. For touch, it also registers the element as a manipulation target and
 * subscribes to LostTouchCapture, whose handler undoes both, so capture and manipulation
 * registration end together. Passing null releases capture instead.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Velrevio.Nui
{
    internal class Manipulator
    {
        private readonly TouchDevice touch;
        private readonly MouseDevice mouse;
        private readonly StylusDevice stylus;

        /// <summary>
        /// A device that is none of the three kinds is rejected with ArgumentOutOfRangeException.
        /// </summary>
        public Manipulator(InputDevice device)
        {
            mouse = device as MouseDevice;
            stylus = device as StylusDevice;
            touch = device as TouchDevice;

            if (mouse == null && touch == null && stylus == null)
            {
                throw new ArgumentOutOfRangeException("device");
            }
        }

        public bool ManipulateElement(IInputElement element)
        {
            return ManipulateElement(element, CaptureMode.Element);
        }

        private bool ManipulateElement(IInputElement element, CaptureMode mode)
        {
            if (IsTouch)
            {
                if (element != null)
                {
                    // The manipulator is attached only after capture succeeds; a failed capture
                    // returns false with nothing registered.
                    if (touch.Capture(element, mode))
                    {
                        Manipulation.AddManipulator(element as UIElement, touch);
                        (element as FrameworkElement).LostTouchCapture += OnLostTouchCapture;
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    // A null element means release: the manipulator is removed from the element
                    // currently holding the touch before capture is cleared, and true is returned
                    // even when nothing was captured.
                    if (touch.Captured != null)
                    {
                        Manipulation.RemoveManipulator(touch.Captured as UIElement, touch);
                        touch.Capture(element, mode);
                    }

                    return true;
                }
            }
            else if (IsMouse)
                return mouse.Capture(element, mode);
            else
                return stylus.Capture(element, mode);
        }

        /// <summary>
        /// Detaches itself before removing the manipulator, so it runs once per successful touch
        /// capture.
        /// </summary>
        void OnLostTouchCapture(object sender, TouchEventArgs e)
        {
            (sender as FrameworkElement).LostTouchCapture -= OnLostTouchCapture;
            Manipulation.RemoveManipulator(sender as FrameworkElement, touch);
        }

        public Point GetPosition(UIElement relativeTo)
        {
            if (IsTouch)
            {
                return touch.GetTouchPoint(relativeTo).Position;
            }
            else
            {
                return mouse.GetPosition(relativeTo);
            }
        }

        /// <summary>
        /// True when any touch is captured within the element's subtree, or when the mouse is
        /// captured by the element itself or by a visual descendant of it.
        /// </summary>
        public static bool HasManipulatorCapturedWithin(IInputElement element)
        {
            var uiElement = element as UIElement;
            if (uiElement.AreAnyTouchesCapturedWithin)
                return true;
            if (Mouse.Captured == element)
                return true;
            var elementVisual = element as Visual;
            var mouseVisual = Mouse.Captured as Visual;
            if (elementVisual != null && mouseVisual != null)
                if (elementVisual.IsAncestorOf(mouseVisual))
                    return true;
            return false;
        }

        public PresentationSource ActiveSource { get { return Device.ActiveSource; } }
        /// <summary>
        /// Returns the single device the constructor kept, checked mouse first.
        /// </summary>
        internal InputDevice Device
        {
            get
            {
                if (IsMouse) return mouse;
                if (IsTouch) return touch;
                if (IsStylus) return stylus;
                return null;
            }
        }

        private bool IsTouch { get { return touch != null; } }
        private bool IsStylus { get { return stylus != null; } }
        private bool IsMouse { get { return mouse != null; } }
    }
}
