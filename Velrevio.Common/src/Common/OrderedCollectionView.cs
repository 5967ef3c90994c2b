/*
 * Presents an ObservableCollection as a read-only view ordered by each item's Order, kept in a
 * second list that follows the source's change events. Enumeration, the indexer and IndexOf read
 * that ordered list, and its change events are raised again as the view's own, so their positions
 * are ordered positions. Insert, Add and Remove set Order values and write to the source, and the
 * ordered list then catches up through the source's event handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Velrevio.Common
{
  public class OrderedCollectionView<T> : IEnumerable<T>, System.Collections.Specialized.INotifyCollectionChanged where T : IOrderable
  {
    #region Fields
    private readonly ObservableCollection<T> collection;
    private readonly ObservableCollection<T> sorted;
    #endregion Fields

    #region Constructors
    public OrderedCollectionView(ObservableCollection<T> collection)
    {
      this.sorted = new ObservableCollection<T>();
      this.collection = collection;
      foreach (var item in collection)
        this.OnAdd(item);
      collection.CollectionChanged += this.collection_CollectionChanged;
      this.sorted.CollectionChanged += sorted_CollectionChanged;
    }

    private void sorted_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      if (CollectionChanged != null)
        CollectionChanged(this, e);
    }

    private void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          foreach (T item in e.NewItems)
            this.OnAdd(item);
          break;
        // A move in the source leaves every Order unchanged, so the ordered list stays as it is.
        case NotifyCollectionChangedAction.Move:
          break;
        case NotifyCollectionChangedAction.Remove:
          foreach (T item in e.OldItems)
            this.OnRemove(item);
          break;
        case NotifyCollectionChangedAction.Replace:
          foreach (T item in e.OldItems)
            this.OnRemove(item);
          foreach (T item in e.NewItems)
            this.OnAdd(item);
          break;
        case NotifyCollectionChangedAction.Reset:
          // Clearing raises Reset through the view before the items are added back one at a time,
          // each raising its own Add.
          this.sorted.Clear();
          foreach (T item in this.collection)
            this.OnAdd(item);
          break;
      }
    }

    private void OnAdd(T item)
    {
      // The item goes after every item with a smaller Order and before any with an equal one: for
      // Orders [0, 1, 3], an item with Order 2 goes to index 2.
      int indexToInsert = this.sorted.Where(i => i.Order < item.Order).Count();
      this.sorted.Insert(indexToInsert, item);
    }

    private void OnRemove(T item)
    {
      var removeIndex = this.sorted.IndexOf(item);

      // Starts at the removed item's own index, so it and every later item lose one from Order,
      // closing the gap: Orders [0, 1, 2, 3] with the item at index 1 removed leave [0, 1, 2].
      for (int i = removeIndex; i < this.sorted.Count; i++)
        this.sorted[i].Order--;

      this.sorted.Remove(item);
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
      return this.sorted.GetEnumerator();
    }

    public T this[int index]
    {
      get
      {
        return this.sorted[index];
      }
    }

    public int IndexOf(T item)
    {
      return this.sorted.IndexOf(item);
    }
    #endregion Constructors

    #region Events
    public event NotifyCollectionChangedEventHandler CollectionChanged;
    #endregion Events

    #region IEnumerable<T> Members
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.sorted.GetEnumerator();
    }

    public void Insert(T item, IList<Guid> desiredList)
    {
      // GetInsertIndex, from Utils.ListMerger, receives the item's id, the ids in current order
      // and desiredList.
      int index = Utils.ListMerger.GetInsertIndex(item.Id, this.sorted.Select(i => i.Id).ToList(), desiredList);

      // Renumbers every item to its position, shifting those from index on up by one, so exactly
      // index items have a smaller Order than the new one and OnAdd, run when the source raises
      // Add, places it at index.
      for (int i = 0; i < index; ++i)
      {
        var t = this.sorted[i];
        t.Order = i;
      }

      for (int i = index; i < this.sorted.Count; ++i)
      {
        var t = this.sorted[i];
        t.Order = i + 1;
      }

      item.Order = index;

      this.collection.Insert(index, item);
    }

    public void Add(T item)
    {
      // With Orders running from 0 to Count - 1, Order equal to Count puts the item at the end of
      // the ordered list.
      item.Order = this.sorted.Count;
      this.collection.Add(item);
    }

    public void Remove(T item)
    {
      this.collection.Remove(item);
    }
    #endregion

    public ObservableCollection<T> GetCollection()
    {
      return collection;
    }
  }
}
