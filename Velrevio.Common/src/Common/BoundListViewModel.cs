/*
 * Keeps an observable list of converted view items in step with an observable source collection.
 * Initialize drops any earlier source, rebuilds the list from the new one through the converter,
 * and then subscribes to its change events; each later change is replayed here by index. Two
 * dictionaries record which view item came from which source item, so callers can look up either
 * side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Velrevio.Common
{
    public class BoundListViewModel<T, TSource> : ObservableCollection<T>
    {
        private ObservableCollection<TSource> source;
        private Func<TSource, T> converter;
        
        protected void OnPropertyChanged(string name)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Both maps are keyed by item, so two equal view items or two equal source items share one
        /// entry and the later insert overwrites the earlier.
        /// </summary>
        private Dictionary<T, TSource> thisToSourceMap = new Dictionary<T, TSource>();
        private Dictionary<TSource, T> sourceToThisMap = new Dictionary<TSource, T>();

        /// <summary>
        /// Leaves the list unbound with no converter; Initialize must be called before any source
        /// change can be mirrored.
        /// </summary>
        public BoundListViewModel()
        {

        }

        /// <summary>
        /// Initializes the control model
        /// </summary>
        /// <param name="source">The collection of source model items to be mapped to the collection of view items</param>
        public BoundListViewModel(ObservableCollection<TSource> source, Func<TSource, T> converter)
        {
            Initialize(source, converter);
        }

        /// <summary>
        /// Disconnect clears the maps but not the view items; Rebind then removes those old items
        /// one by one and appends a converted item for each source element in order.
        /// </summary>
        public void Initialize(ObservableCollection<TSource> source, Func<TSource, T> converter)
        {
            //disconnect from source collection
            Disconnect();

            //connect new collection
            this.source = source;
            this.converter = converter;

            //bind
            Rebind();

            //listen for changes
            source.CollectionChanged += source_CollectionChanged;
        }

        public void Disconnect()
        {
            if (source != null)
                source.CollectionChanged -= source_CollectionChanged;

            source = null;
            converter = null;
            thisToSourceMap.Clear();
            sourceToThisMap.Clear();
        }

        private void source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New items land at NewStartingIndex plus their offset, e.g. two items added
                    // at 3 go to positions 3 and 4.
                    for (int i = 0; i < e.NewItems.Count; i++)
                        InsertElement(e.NewStartingIndex + i, (TSource)e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Move:
                    for (int i = 0; i < e.NewItems.Count; i++)
                        Move(e.OldStartingIndex + i, e.NewStartingIndex + i);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Each removal shifts the following items down, so removing two items starting
                    // at 1 removes position 1 twice.
                    for (int i = 0; i < e.OldItems.Count; i++)
                        RemoveElement(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Each replaced position is removed and re-inserted so the converter runs for
                    // the new source item and both maps drop the old pair.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        RemoveElement(e.NewStartingIndex + i);
                        InsertElement(e.NewStartingIndex + i, (TSource)e.NewItems[i]);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Rebind();
                    break;
            }
        }

        private void InsertElement(int index, TSource source)
        {
            T convertedItem = converter(source);
            Insert(index, convertedItem);
            thisToSourceMap[convertedItem] = source;
            sourceToThisMap[source] = convertedItem;
        }

        private void RemoveElement(int index)
        {
            // The source is looked up before removal so its reverse entry can be dropped too; an
            // unmapped item is simply removed from the list.
            T item = this[index];
            TSource source;
            bool mapped = thisToSourceMap.TryGetValue(item, out source);
            RemoveAt(index);
            thisToSourceMap.Remove(item);
            if (mapped)
                sourceToThisMap.Remove(source);
        }

        private void Rebind()
        {
            //clear all elements
            while (Count > 0)
                RemoveElement(0);

            //re-add all elements
            foreach (TSource s in source)
                InsertElement(Count, s);
        }

        /// <summary>
        /// Returns default(TSource), null for reference types, when the item is not mapped;
        /// FindItem does the same in the other direction.
        /// </summary>
        public TSource FindSource(T item)
        {
            if (thisToSourceMap.ContainsKey(item))
                return thisToSourceMap[item];
            return default(TSource);
        }

        public T FindItem(TSource source)
        {
            if (sourceToThisMap.ContainsKey(source))
                return sourceToThisMap[source];
            return default(T);
        }
    }
}
