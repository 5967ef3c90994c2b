/*
 * Extension methods that hook callbacks onto collection change events and keep one
 * ObservableCollection in step with another collection. Track attaches a handler and records it,
 * through Remember, in a weak table keyed by the collection and the pair of callbacks. StopTrack,
 * given the same callbacks, finds that handler through Forget and detaches it. BindCollection
 * fills the target from the source once, applying an optional filter and a transform. It then
 * returns a handler that replays each Add, Move, Remove, Replace or Reset on the target, using
 * GetIndex to turn a source position into a target position.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Velrevio.Common
{
  public static class CollectionObserver
  {
    #region Collection changed

    /// <summary>
    /// Only Add and Remove reach the callbacks; Replace, Move and Reset call neither of them. Each
    /// item is cast with as, so an item that is not a TEntity reaches the callback as null. The
    /// callback pair is the lookup key, and delegates of one type compare equal when they share
    /// method and target, so StopTrack needs equal delegates, not necessarily the same instances.
    /// </summary>
    public static void Track<TEntity>(this INotifyCollectionChanged collection, Action<TEntity> added, Action<TEntity> removed) where TEntity : class
    {
      collection.CollectionChanged += Remember(collection, added, removed, (sender, args) =>
      {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
          foreach (object newItem in args.NewItems)
            added(newItem as TEntity);
        }
        if (args.Action == NotifyCollectionChangedAction.Remove)
        {
          foreach (object oldItem in args.OldItems)
            removed(oldItem as TEntity);
        }
      });
    }

    /// <summary>
    /// Not an extension method, so it is called as CollectionObserver.StopTrack(collection, added,
    /// removed). If the pair was never tracked, Forget yields null and nothing is detached.
    /// </summary>
    public static void StopTrack<TEntity>(INotifyCollectionChanged collection, Action<TEntity> added, Action<TEntity> removed) where TEntity : class
    {
      collection.CollectionChanged -= Forget(collection, added, removed);
    }

    /// <summary>
    /// Returns the attached handler, which the overload of StopTrack taking a handler detaches, as
    /// does the one taking the same callback.
    /// </summary>
    public static NotifyCollectionChangedEventHandler Track<TEntity>(this ObservableCollection<TEntity> collection, Action changed) where TEntity : class
    {
      // changed is stored with null as the second part of the key, which is what
      // StopTrack(collection, changed) looks up; the handler ignores the event arguments and fires
      // on every action, Reset included.
      NotifyCollectionChangedEventHandler handler = Remember(collection, changed, null, (o, args) => changed());
      collection.CollectionChanged += handler;
      return handler;
    }

    /// <summary>
    /// Detaches by handler only; the record Remember kept for this handler's callback stays in the
    /// table for as long as the collection lives.
    /// </summary>
    public static void StopTrack<TEntity>(ObservableCollection<TEntity> collection, NotifyCollectionChangedEventHandler handler) where TEntity : class
    {
      collection.CollectionChanged -= handler;
    }

    public static void StopTrack<TEntity>(ObservableCollection<TEntity> collection, Action changed) where TEntity : class
    {
      collection.CollectionChanged -= Forget(collection, changed, null);
    }

    /// <summary>
    /// Behaves like the INotifyCollectionChanged overload; the view raises the events of its
    /// internal sorted list, so a Replace or Reset there reaches neither callback.
    /// </summary>
    public static void Track<TEntity>(this OrderedCollectionView<TEntity> collection, Action<TEntity> added, Action<TEntity> removed) where TEntity : class, IOrderable
    {
      collection.CollectionChanged += Remember(collection, added, removed, (sender, args) =>
        {
          if (args.Action == NotifyCollectionChangedAction.Add)
          {
            foreach (object newItem in args.NewItems)
              added(newItem as TEntity);
          }
          if (args.Action == NotifyCollectionChangedAction.Remove)
          {
            foreach (object oldItem in args.OldItems)
              removed(oldItem as TEntity);
          }
        });
    }

    public static void StopTrack<TEntity>(OrderedCollectionView<TEntity> collection, Action<TEntity> added, Action<TEntity> removed) where TEntity : class, IOrderable
    {
      collection.CollectionChanged -= Forget(collection, added, removed);
    }

    /// <summary>
    /// Fires for every event the view forwards: a Reset of the underlying collection holding three
    /// items calls changed four times, once for the clearing of the sorted list and once for each
    /// item added back.
    /// </summary>
    public static void Track<TEntity>(this OrderedCollectionView<TEntity> collection, Action changed) where TEntity : class, IOrderable
    {
      collection.CollectionChanged += Remember(collection, changed, null, (o, args) => changed());
    }

    public static void StopTrack<TEntity>(OrderedCollectionView<TEntity> collection, Action changed) where TEntity : class, IOrderable
    {
      collection.CollectionChanged -= Forget(collection, changed, null);
    }

    /// <summary>
    /// The handlers Track attached, by collection and by the callbacks they call, so that StopTrack
    /// given the same callbacks detaches them.
    /// </summary>
    private static readonly ConditionalWeakTable<object, Dictionary<Tuple<Delegate, Delegate>, NotifyCollectionChangedEventHandler>> trackedHandlers =
      new ConditionalWeakTable<object, Dictionary<Tuple<Delegate, Delegate>, NotifyCollectionChangedEventHandler>>();

    private static NotifyCollectionChangedEventHandler Remember(object collection, Delegate first, Delegate second, NotifyCollectionChangedEventHandler handler)
    {
      // GetOrCreateValue adds an empty dictionary the first time a collection is seen; the lock
      // guards that dictionary against concurrent Track and StopTrack calls on the same
      // collection.
      var handlers = trackedHandlers.GetOrCreateValue(collection);
      lock (handlers)
        handlers[Tuple.Create(first, second)] = handler;
      return handler;
    }

    /// <summary>
    /// Gives null for callbacks that were never tracked; removing null from an event does nothing.
    /// </summary>
    private static NotifyCollectionChangedEventHandler Forget(object collection, Delegate first, Delegate second)
    {
      // Uses GetOrCreateValue as Remember does, so a lookup for an untracked collection adds an
      // empty dictionary for it.
      var handlers = trackedHandlers.GetOrCreateValue(collection);
      NotifyCollectionChangedEventHandler handler;
      lock (handlers)
        if (handlers.TryGetValue(Tuple.Create(first, second), out handler))
          handlers.Remove(Tuple.Create(first, second));
      return handler;
    }
    #endregion

    #region BindCollection
    /// <summary>
    /// Maps a source position to the position the same item has, or would take, in the filtered
    /// target: the count of items before sourceIndex that pass the filter. For source [a, b, c, d]
    /// with only a and c passing, sourceIndex 3 gives 2. sourceIndex may equal the source count,
    /// since only indices below it are read.
    /// </summary>
    private static int GetIndex<TSource>(ObservableCollection<TSource> source, Func<TSource, bool> filter, int sourceIndex)
    {
      if (filter == null)
        return sourceIndex;
      int targetIndex = 0;
      for (int i = 0; i < sourceIndex; ++i)
        if (filter(source[i]))
          targetIndex++;
      return targetIndex;
    }
    /// <summary>
    /// Same counting over the view's sorted order, read through its indexer.
    /// </summary>
    private static int GetIndex<TSource>(OrderedCollectionView<TSource> source, Func<TSource, bool> filter, int sourceIndex) where TSource : IOrderable
    {
      if (filter == null)
        return sourceIndex;
      int targetIndex = 0;
      for (int i = 0; i < sourceIndex; ++i)
        if (filter(source[i]))
          targetIndex++;
      return targetIndex;
    }

    /// <summary>
    /// A null filter lets every item through.
    /// </summary>
    private static bool Filter<TSource>(Func<TSource, bool> filter, TSource item)
    {
      if (filter == null)
        return true;
      return filter(item);
    }

    /// <summary>
    /// Binds without a filter, so target positions equal source positions.
    /// </summary>
    public static NotifyCollectionChangedEventHandler BindCollection<TTarget, TSource>(this ObservableCollection<TTarget> target, ObservableCollection<TSource> source, Func<TSource, TTarget> transform)
    {
      return BindCollection(target, source, null, transform);
    }

    /// <summary>
    /// The returned handler is the one attached to source, and detaching it with
    /// source.CollectionChanged -= handler ends the binding. Each event is applied on the WPF
    /// application's dispatcher thread, even when the source changes on another thread.
    /// </summary>
    public static NotifyCollectionChangedEventHandler BindCollection<TTarget, TSource>(this ObservableCollection<TTarget> target, ObservableCollection<TSource> source, Func<TSource, bool> filter, Func<TSource, TTarget> transform)
    {
      // Items already in target are dropped first, so target ends up holding only the filtered,
      // transformed source.
      target.Clear();
      foreach (var item in source)
      {
        if (Filter(filter, item))
          target.Add(transform(item));
      }

      var handler = new NotifyCollectionChangedEventHandler((o, e) =>
        {
          Action theAction = () =>
        {
          switch (e.Action)
          {
            case NotifyCollectionChangedAction.Add:
              // Source already holds the new items, so GetIndex also counts those of them inserted
              // earlier in this loop: adding X and Y at 1 to give [a, X, Y, b], with all passing,
              // puts X at 1 and Y at 2.
              for (int i = 0; i < e.NewItems.Count; ++i)
              {
                if (Filter(filter, (TSource)e.NewItems[i]))
                  target.Insert(GetIndex(source, filter, e.NewStartingIndex + i), transform((TSource)e.NewItems[i]));
              }
              break;
            case NotifyCollectionChangedAction.Move:
              for (int i = 0; i < e.NewItems.Count; ++i)
              {
                // Source already holds the moved item at its new place. After a move backward, the
                // items before its old place include it and lack the one that stood just before
                // it, so that one is counted back in and the item itself is taken out.
                if (Filter(filter, (TSource)e.NewItems[i]))
                  target.Move(e.NewStartingIndex < e.OldStartingIndex ? GetIndex(source, filter, e.OldStartingIndex + i + 1) - 1 : GetIndex(source, filter, e.OldStartingIndex + i), GetIndex(source, filter, e.NewStartingIndex + i));
              }
              break;
            case NotifyCollectionChangedAction.Remove:
              // Source no longer holds the removed block, so the items before OldStartingIndex are
              // the ones that stood before it, and each passing removed item is found at that same
              // target index once the previous one is gone.
              for (int i = 0; i < e.OldItems.Count; ++i)
              {
                if (Filter(filter, (TSource)e.OldItems[i]))
                {
                  int index = GetIndex(source, filter, e.OldStartingIndex);
                  // This break leaves the for loop, not just the if, so once the index is past the
                  // end of target no further removed items are processed; the next break then ends
                  // the switch.
                  if (target.Count <= index)
                  {
                    break;
                  }
                  target.RemoveAt(index);
                }
              }
              break;
            case NotifyCollectionChangedAction.Replace:
              for (int i = 0; i < e.NewItems.Count; ++i)
              {
                // The removal index counts only the items before this slot, so it is where the old
                // item stood in target; an old item that passes with a new one that fails only
                // removes, and the reverse only inserts.
                if (Filter(filter, (TSource)e.OldItems[i]))
                  target.RemoveAt(GetIndex(source, filter, e.NewStartingIndex + i));
                if (Filter(filter, (TSource)e.NewItems[i]))
                  target.Insert(GetIndex(source, filter, e.NewStartingIndex + i), transform((TSource)e.NewItems[i]));
              }
              break;
            case NotifyCollectionChangedAction.Reset:
              // Rebuilt from the whole source, since a Reset carries no item lists.
              target.Clear();
              foreach (var item in source)
              {
                if (Filter(filter, item))
                  target.Add(transform(item));
              }
              break;
          }
        };
          // Application.Current must be set; Dispatcher.Invoke blocks the raising thread until the
          // change is applied, so changes reach the target one at a time in the order the source
          // raised them.
          if (System.Windows.Application.Current.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            theAction();
          else
            System.Windows.Application.Current.Dispatcher.Invoke(theAction);
        });
      source.CollectionChanged += handler;

      return handler;
    }

    /// <summary>
    /// invokeAdd receives each step of the initial fill and decides when it runs; if a step is
    /// never run, the fill stops at that item.
    /// </summary>
    public static NotifyCollectionChangedEventHandler BindCollection<TTarget, TSource>(this ObservableCollection<TTarget> target, OrderedCollectionView<TSource> source, Func<TSource, TTarget> transform, Action<Action> invokeAdd) where TSource : IOrderable
    {
      return BindCollection(target, source, null, transform, invokeAdd);
    }

    public static NotifyCollectionChangedEventHandler BindCollection<TTarget, TSource>(this ObservableCollection<TTarget> target, OrderedCollectionView<TSource> source, Func<TSource, TTarget> transform) where TSource : IOrderable
    {
      // a => a() runs each fill step at once.
      return BindCollection(target, source, null, transform, a => a());
    }

    public static NotifyCollectionChangedEventHandler BindCollection<TTarget, TSource>(this ObservableCollection<TTarget> target, OrderedCollectionView<TSource> source, Func<TSource, bool> filter, Func<TSource, TTarget> transform) where TSource : IOrderable
    {
      return BindCollection(target, source, filter, transform, a => a());
    }

    public static NotifyCollectionChangedEventHandler BindCollection<TTarget, TSource>(this ObservableCollection<TTarget> target, OrderedCollectionView<TSource> source, Func<TSource, bool> filter, Func<TSource, TTarget> transform, Action<Action> invokeAdd) where TSource : IOrderable
    {
      target.Clear();
      // The initial fill walks this copy, so changes to source while a deferred fill is pending do
      // not change which items it adds.
      List<TSource> enumerable = source.ToList();
      int idx = 0;
      Action iterator = null;
      // Each step adds at most one item and then starts the next from inside the invoked action,
      // so a deferring invokeAdd spreads the fill over separate calls, while a => a() nests one
      // call per item.
      iterator = () =>
      {
        invokeAdd(() =>
        {
          if (Filter(filter, enumerable[idx]))
            target.Add(transform(enumerable[idx]));
          idx++;
          if (idx < enumerable.Count)
          {
            iterator();
          }
        });
      };
      // Skipped for an empty source, where enumerable[0] would be out of range.
      if (idx < enumerable.Count)
        iterator();

      // Unlike the ObservableCollection overload, this handler does not move to the dispatcher
      // thread; it updates target on whatever thread the view raises its event from.
      var handler = new NotifyCollectionChangedEventHandler((o, e) =>
        {
          {
            switch (e.Action)
            {
              // Event indices are positions in the view's sorted list, which GetIndex reads
              // through the same indexer.
              case NotifyCollectionChangedAction.Add:
                for (int i = 0; i < e.NewItems.Count; ++i)
                {
                  if (Filter(filter, (TSource)e.NewItems[i]))
                    target.Insert(GetIndex(source, filter, e.NewStartingIndex + i), transform((TSource)e.NewItems[i]));
                }
                break;
              case NotifyCollectionChangedAction.Move:
                for (int i = 0; i < e.NewItems.Count; ++i)
                {
                  // As in the ObservableCollection overload, the old place is counted on the
                  // source as it was before a move backward.
                  if (Filter(filter, (TSource)e.NewItems[i]))
                    target.Move(e.NewStartingIndex < e.OldStartingIndex ? GetIndex(source, filter, e.OldStartingIndex + i + 1) - 1 : GetIndex(source, filter, e.OldStartingIndex + i), GetIndex(source, filter, e.NewStartingIndex + i));
                }
                break;
              case NotifyCollectionChangedAction.Remove:
                // Each passing removed item is taken from the same target index, as in the
                // ObservableCollection overload, but with no range check, so RemoveAt throws when
                // that index is past the end of target.
                for (int i = 0; i < e.OldItems.Count; ++i)
                {
                  if (Filter(filter, (TSource)e.OldItems[i]))
                    target.RemoveAt(GetIndex(source, filter, e.OldStartingIndex));
                }
                break;
              case NotifyCollectionChangedAction.Replace:
                for (int i = 0; i < e.NewItems.Count; ++i)
                {
                  if (Filter(filter, (TSource)e.OldItems[i]))
                    target.RemoveAt(GetIndex(source, filter, e.NewStartingIndex + i));
                  if (Filter(filter, (TSource)e.NewItems[i]))
                    target.Insert(GetIndex(source, filter, e.NewStartingIndex + i), transform((TSource)e.NewItems[i]));
                }
                break;
              case NotifyCollectionChangedAction.Reset:
                // When the view raises Reset its sorted list has just been cleared, so this
                // rebuild finds it empty; the items return through the Add events the view raises
                // as it refills.
                target.Clear();
                foreach (var item in source)
                {
                  if (Filter(filter, item))
                    target.Add(transform(item));
                }
                break;
            }
          }
        });
      source.CollectionChanged += handler;

      return handler;
    }

    /// <summary>
    /// Clears target, then passes each item of a list copied from source through filter and
    /// transform into target by way of AsParallel and Do. No handler is attached, so target does
    /// not follow later changes to source.
    /// </summary>
    public static void RefreshBoundCollection<TTarget, TSource>(ObservableCollection<TTarget> target, ObservableCollection<TSource> source, Func<TSource, bool> filter, Func<TSource, TTarget> transform) where TSource : IOrderable
    {
      target.Clear();

      var items = source.ToList();

      items.AsParallel().Do((item) => {
        if (Filter(filter, item))
          target.Add(transform(item));
      });
    }


    #endregion
  }

}
