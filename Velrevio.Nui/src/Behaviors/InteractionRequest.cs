/*
 * Lets a view model raise a request that triggers in the view handle, passing a context and a
 * completion callback. When nobody is subscribed and the caller asks to wait, the request is
 * stored and fired from the Raised add accessor as soon as a handler subscribes. If that handler
 * belongs to an InteractionRequestTrigger whose element is not visible, the request stays pending
 * instead. InteractionRequestTrigger subscribes to the Raised event of its source request.
 */
using System;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class InteractionRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// When the handler invokes Callback, the original context is passed on to the requester's
        /// callback.
        /// </summary>
        public InteractionRequestedEventArgs(object context, Action callback)
        {
            this.Context = context;
            this.Callback = callback;
        }

        public object Context { get; private set; }

        public Action Callback { get; private set; }
    }

    public class InteractionRequest<T> : IInteractionRequest
    {
        private event EventHandler<InteractionRequestedEventArgs> _raised;

        public event EventHandler<InteractionRequestedEventArgs> Raised
        {
            add
            {
                this._raised += value;

                
                //if there is a pending request to be raised that was 
                //generated before the handler was registered then raise it now
                if (raiseOnConnect)
                {
                    // An invisible trigger still joins the event but leaves the pending request
                    // for a later subscriber.
                    if (value.Target is InteractionRequestTrigger && !(value.Target as InteractionRequestTrigger).IsVisible)
                        return;

                    raiseOnConnect = false;
                    // Invoking the whole delegate means every handler subscribed so far receives
                    // the pending request, not only the new one.
                    _raised(this, new InteractionRequestedEventArgs(connectContext, 
                        new Action(() => connectCallback(connectContext))));
                }
            }

            remove
            {
                this._raised -= value;
            }
        }

        private bool raiseOnConnect = false;
        private T connectContext;
        private Action<T> connectCallback;

        public void Raise(T context)
        {
            this.Raise(context, (T c) => { });
        }

        public void Raise(T context, bool waitForBehavior)
        {
            this.Raise(context, (T c) => { }, waitForBehavior);
        }

        public void Raise(T context, Action<T> callback)
        {
            this.Raise(context, callback, false);
        }

        /// <summary>
        /// Only one pending request is kept, so a later waiting Raise with no subscribers replaces
        /// the earlier context and callback; without waitForBehavior, the request is discarded.
        /// </summary>
        public void Raise(T context, Action<T> callback, bool waitForBehavior)
        {
            var handler = this._raised;
            if (handler != null)
                handler(this, new InteractionRequestedEventArgs(context, () => callback(context)));

            else if (waitForBehavior)
            {
                raiseOnConnect = true;
                connectContext = context;
                connectCallback = callback;
            }
        }

        void IInteractionRequest.Raise(object payload)
        {
            // A payload that is not a T makes the cast throw.
            this.Raise((T) payload);
        }

        void IInteractionRequest.Raise(object payload, bool waitForBehavior)
        {
            this.Raise((T)payload, waitForBehavior);
        }
    }

    public class InteractionRequestTrigger : EventTriggerBase<IInteractionRequest>
    {
        protected override string GetEventName()
        {
            return "Raised";
        }

        public bool IsVisible
        {
            get
            {
                // True only when attached to a UIElement that is currently visible; otherwise
                // false, including when detached.
                return this.AssociatedObject != null && this.AssociatedObject is System.Windows.UIElement &&
                       (this.AssociatedObject as System.Windows.UIElement).IsVisible;
            }
        }
    }
}
