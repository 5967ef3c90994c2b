/*
 * Subscribes to the source's PropertyChanged once, in the constructor, and keeps a map from
 * property name to a combined delegate. Each change event looks up the changed name and runs that
 * delegate with the source. Registration returns the observer, so several registrations can be
 * chained.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Velrevio.Common.Utils;

namespace Velrevio.Common
{
    /// <summary>
    /// Runs handlers when named properties of one object change.
    /// </summary>
    public class PropertyObserver<T> where T : INotifyPropertyChanged
    {
        private readonly T source;
        private readonly Dictionary<string, Action<T>> handlers = new Dictionary<string, Action<T>>();

        public PropertyObserver(T source)
        {
            this.source = source;
            source.PropertyChanged += OnPropertyChanged;
        }

        public PropertyObserver<T> RegisterHandler(Expression<Func<T, object>> property, Action<T> handler)
        {
            var name = ExpressionHelper.Member(property).Member.Name;
            // A second handler for the same property is combined with the first, not swapped for
            // it, so both run in the order they were registered.
            handlers[name] = handlers.TryGetValue(name, out var existing) ? existing + handler : handler;
            return this;
        }

        public void UnregisterAllHandlers()
        {
            handlers.Clear();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null property name matches no entry, so it runs no handler.
            if (e.PropertyName != null && handlers.TryGetValue(e.PropertyName, out var handler))
                handler(source);
        }
    }
}
