using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velrevio.Model.Data
{
    /// <summary>
    /// Collection of the entity classes' navigation lists: Clear removes the items one by one, so
    /// the owner's fixup handler sees each of them leave, and an item already held is not added twice.
    /// </summary>
    public class FixupCollection<T> : ObservableCollection<T>
    {
        protected override void ClearItems()
        {
            new List<T>(this).ForEach(t => Remove(t));
        }

        protected override void InsertItem(int index, T item)
        {
            if (!this.Contains(item))
                base.InsertItem(index, item);
        }
    }
}
