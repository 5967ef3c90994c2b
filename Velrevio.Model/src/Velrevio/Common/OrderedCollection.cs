/*
 * Keeps items ordered by their Order value. The overridden InsertItem, which Add also reaches,
 * ignores the index it is given and slots the item after all items with a smaller Order. Removal,
 * AddItem and the Guid-list insert then renumber Order to match positions 0 to Count-1.
 */
using Velrevio.Common.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velrevio.Common
{
    public class OrderedCollection<T> : ObservableCollection<T> where T : IOrderable
    {
        protected override void InsertItem(int index, T item)
        {
            // The slot is the count of items with a smaller Order, so ties go before existing
            // equal items. Example: for Orders 0,1,2 a new item with Order 1 gets index 1. Nothing
            // is renumbered here.
            index = this.Where(i => i.Order < item.Order).Count();
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            FixupList();
        }

        public void InsertItem(List<Guid> desiredList, T item)
        {
            int index = ListMerger.GetInsertIndex(item.Id, this.Select(i => i.Id).ToList(), desiredList);
            // Calling base.InsertItem bypasses the sorted override, so the index from the merge is
            // kept.
            base.InsertItem(index, item);
            FixupList();
        }

        public void AddItem(T item)
        {
            item.Order = this.Count;
            base.InsertItem(this.Count, item);
            FixupList();
        }

        /// <summary>
        /// Example: removing the middle item of Orders 0,1,2 leaves 0,2, which this loop turns into
        /// 0,1.
        /// </summary>
        private void FixupList()
        {
            for (int i = 0; i < this.Count; i++)
            {
                T member = this[i];
                member.Order = i;
            }
        }
    }
}
