using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Common.Extensions
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Returns distinct elements from a sequence by using the default equality comparer to compare values.
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <typeparam name="TKey">The type of the key to distinguish elements by.</typeparam>
        /// <param name="source">The sequence to remove duplicate elements from.</param>
        /// <param name="keySelector">A function to extract the key for each element.</param> 
        /// <returns>An IEnumerable<T> that contains distinct elements from the source sequence.</returns>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source,
               Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            // The set fills lazily during enumeration. Only the first element of each key is kept.
            // Each enumeration of the result starts with a new, empty set of seen keys.
            foreach (TSource item in source.Where(element => seenKeys.Add(keySelector(element))))
                yield return item;
        }
    }
}
