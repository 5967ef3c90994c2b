using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Common.Utils
{
    /// <summary>
    /// Helpers that build and keep ordered lists of items keyed by Guid, where each item's order
    /// value equals its position in the list.
    /// </summary>
    public static class ListMerger
    {
        /// <summary>
        /// Returns a new id list with id inserted at insertIndex, or appended when insertIndex is
        /// negative; the source is never changed. An index above the count throws.
        /// </summary>
        public static List<Guid> BuildInsertList<T>(this IEnumerable<T> originalList, Func<T, Guid> getId, Guid id, int insertIndex)
        {
            {
                var newList = new List<Guid>(originalList.Select(getId));
                if (insertIndex < 0)
                    newList.Add(id);
                else
                    newList.Insert(insertIndex, id);
                return newList;
            }
        }

        /// <summary>
        /// Moves id so it lands before the item that was at targetIndex in the original list, or at
        /// the end when targetIndex is negative. An id not yet in the list is simply inserted.
        /// </summary>
        public static List<Guid> BuildMoveList<T>(this IEnumerable<T> originalList, Func<T, Guid> getId, Guid id, int targetIndex)
        {
            {
                var newList = new List<Guid>(originalList.Select(getId));

                if(targetIndex < 0)
                    targetIndex = newList.Count;

                int insertIndex = targetIndex;

                int currentIndex = newList.IndexOf(id);
                // Removing the id from before the target shifts later items left by one. For
                // example, moving index 1 to target 3 in a list of five gives final index 2.
                if (currentIndex >= 0 && currentIndex < targetIndex)
                    insertIndex--;

                if (currentIndex >= 0)
                    newList.Remove(id);

                // Clamps a target past the end so Insert does not throw after the removal
                // shortened the list.
                if (insertIndex > newList.Count)
                    insertIndex = newList.Count;

                newList.Insert(insertIndex, id);
                return newList;
            }
        }

        /// <summary>
        /// Finds where item belongs in current by locating the nearest item that follows it in
        /// desired and is already in current. Returns current.Count when no such item exists, and 0
        /// when desired is null.
        /// </summary>
        public static int GetInsertIndex(Guid item, IList<Guid> current, IList<Guid> desired)
        {
            if (desired == null)
                return 0; //Unkown location.
            int currentIndex = desired.IndexOf(item);
            if (currentIndex < 0)
                throw new InvalidOperationException("id was not in desired list");
            // Starts from the item after the one being placed; items before it in desired do not
            // decide its position.
            currentIndex++;
            while (desired.Count > currentIndex)
            {
                int index = current.IndexOf(desired[currentIndex]);
                if (index >= 0)
                    return index;
                currentIndex++;
            }
            return current.Count;
        }

        /// <summary>
        /// This function will add the item to the list, and call FixUpOrderedList
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="item"></param>
        /// <param name="setOrder"></param>
        public static void AddOrderedItem<T>(this IList<T> list, T item, Action<T, int> setOrder)
        {
            {
                list.Add(item);
                FixupOrderedList(list, setOrder);
            }
        }

        /// <summary>
        /// This function will add the item to the list, in the position as per the desiredList of GUIDs or at the end.
        /// It uses the getId delegate to access the guid from the item, so the GUIDs can be contructed in another way if needed.
        /// Once the item is added, the setOrder delegate is called for every item in the list to set its order to the position.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="item"></param>
        /// <param name="setOrder"></param>
        /// <param name="desiredList"></param>
        /// <param name="getId"></param>
        public static void AddOrderedItem<T>(this IList<T> list, T item, Action<T, int> setOrder, IList<Guid> desiredList, Func<T, Guid> getId)
        {
            {
                // The id list is built before the Insert, so the new item is not yet in current
                // when the index is found.
                int index = GetInsertIndex(getId(item), list.Select(i => getId(i)).ToList(), desiredList);
                list.Insert(index, item);
                FixupOrderedList(list, setOrder);
            }
        }

        /// <summary>
        /// This function will remove the item from the list, and call FixUpOrderedList.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="item"></param>
        /// <param name="setOrder"></param>
        public static void RemoveOrderedItem<T>(this IList<T> list, T item, Action<T, int> setOrder)
        {
            {
                list.Remove(item);
                FixupOrderedList(list, setOrder);
            }
        }

        /// <summary>
        /// This function will remove the item from the list, and call FixUpOrderedList.
        /// It uses the getId delegate to access the guid from the item, so the GUIDs can be contructed in another way if needed.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="itemId"></param>
        /// <param name="setOrder"></param>
        /// <param name="getId"></param>
        public static void RemoveOrderedItem<T>(this IList<T> list, Guid itemId, Action<T, int> setOrder, Func<T, Guid> getId)
        {
            {
                // First throws when no item has itemId; the list is left unchanged in that case.
                var item = list.Where(i => getId(i).Equals(itemId)).First();
                list.Remove(item);
                FixupOrderedList(list, setOrder);
            }
        }

        /// <summary>
        /// This function will set the order for every item in the list according to its position.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="setOrder"></param>
        private static void FixupOrderedList<T>(IList<T> list, Action<T, int> setOrder)
        {
            {
                // Renumbers every item from 0, so the orders stay contiguous after any add or
                // remove.
                for (int i = 0; i < list.Count; i++)
                    setOrder(list[i], i);
            }
        }
    }

}
