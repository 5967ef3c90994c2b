/*
 * View model for a notification, carrying a title, details, an icon, an AutoHide flag, a hide
 * interaction request and a remove command. Instances are the payload of both notification events.
 */
using Velrevio.Nui.Behaviors;
using System;
using System.Windows.Input;

namespace Velrevio.Common.Notifications
{
    public class Notification : ViewModel
    {
        /// <summary>
        /// Defaults to true, and change notification is raised only when the value actually
        /// changes.
        /// </summary>
        private bool _AutoHide = true;
        public bool AutoHide
        {
            get
            {
                return _AutoHide;
            }
            set
            {
                if (_AutoHide != value)
                {
                    _AutoHide = value;
                    OnPropertyChanged("AutoHide");
                }
            }
        }
        /// <summary>
        /// Title, Details and Icon raise no change notification, so a binding sees a later change
        /// to them only if it reads the value again.
        /// </summary>
        public string Title { get; set; }
        public string Details { get; set; }
        public Uri Icon { get; set; }

        /// <summary>
        /// Change notification fires only when a different request object is assigned.
        /// </summary>
        InteractionRequest<object> _HideRequest = new InteractionRequest<object>();
        public InteractionRequest<object> HideRequest
        {
            get
            {
                return _HideRequest;
            }
            set
            {
                if (_HideRequest != value)
                {
                    _HideRequest = value;
                    OnPropertyChanged("HideRequest");
                }
            }
        }

        public ICommand RemoveCommand { get; set; }
    }
}
