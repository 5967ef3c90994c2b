/*
 * Runs an action on each element of a sequence immediately, in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace System.Linq
{
    public static class LinqExtensions
    {
        public static void Do<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
        {
            foreach (TSource e in source)
                action(e);
        }
    }
}
