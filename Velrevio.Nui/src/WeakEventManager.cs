/*
 * Stores each handler as a weak reference to its target plus its method, and rebuilds a delegate
 * for each one when the event is raised. Because of this, subscribing does not keep the subscriber
 * alive. Adding, removing, pruning and copying the list all happen under a lock on the list. The
 * handlers then run outside the lock on a snapshot, so a handler that adds or removes handlers
 * during a raise does not change that raise.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Velrevio.Nui
{
    /// <summary>
    /// Holds event handlers without keeping their targets alive: a handler whose target has been
    /// collected is dropped on the next raise.
    /// </summary>
    public class WeakEventManager<TEventArgs> where TEventArgs : EventArgs
    {
        private readonly List<KeyValuePair<WeakReference, MethodInfo>> handlers = new List<KeyValuePair<WeakReference, MethodInfo>>();

        public void AddHandler(EventHandler handler)
        {
            if (handler == null) return;
            // A static method has no target, so it is stored with a null reference. It is matched
            // and invoked by method alone and is never pruned as dead.
            lock (handlers)
                handlers.Add(new KeyValuePair<WeakReference, MethodInfo>(handler.Target == null ? null : new WeakReference(handler.Target), handler.Method));
        }

        public void RemoveHandler(EventHandler handler)
        {
            if (handler == null) return;
            lock (handlers)
            {
                // Only the first match is removed, so a handler added twice needs two removals.
                // Targets are compared by reference.
                int index = handlers.FindIndex(h => h.Value == handler.Method && (h.Key == null ? handler.Target == null : h.Key.Target == handler.Target));
                if (index >= 0) handlers.RemoveAt(index);
            }
        }

        public void RaiseEvent(object sender, TEventArgs args)
        {
            KeyValuePair<WeakReference, MethodInfo>[] current;
            lock (handlers)
            {
                // Prunes only entries whose target has been collected. Static entries with a null
                // key stay.
                handlers.RemoveAll(h => h.Key != null && !h.Key.IsAlive);
                current = handlers.ToArray();
            }
            foreach (var handler in current)
            {
                object target = handler.Key == null ? null : handler.Key.Target;
                // A target collected after the pruning above is skipped rather than invoked.
                if (handler.Key != null && target == null) continue;
                ((EventHandler)Delegate.CreateDelegate(typeof(EventHandler), target, handler.Value))(sender, args);
            }
        }
    }
}
