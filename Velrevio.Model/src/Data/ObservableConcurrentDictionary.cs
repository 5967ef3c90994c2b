using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Velrevio.Model.Data
{
    /// <summary>
    /// Thread-safe dictionary that tells its observers which values came and went: Add and Remove
    /// raise CollectionChanged with the value. Adding a key already present changes nothing (as
    /// TryAdd), and removing a missing key raises nothing.
    /// </summary>
    public class ObservableConcurrentDictionary<TKey, TValue> : INotifyCollectionChanged
    {
        private readonly ConcurrentDictionary<TKey, TValue> dictionary = new ConcurrentDictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// A snapshot of the values.
        /// </summary>
        public ICollection<TValue> Values { get { return dictionary.Values; } }

        public TValue this[TKey key]
        {
            get { return dictionary[key]; }
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            if (dictionary.TryAdd(key, value))
                Notify(NotifyCollectionChangedAction.Add, value);
        }

        public bool Remove(TKey key)
        {
            TValue value;
            if (!dictionary.TryRemove(key, out value))
                return false;
            Notify(NotifyCollectionChangedAction.Remove, value);
            return true;
        }

        private void Notify(NotifyCollectionChangedAction action, TValue value)
        {
            var handler = CollectionChanged;
            if (handler != null) handler(this, new NotifyCollectionChangedEventArgs(action, (object)value));
        }
    }
}
