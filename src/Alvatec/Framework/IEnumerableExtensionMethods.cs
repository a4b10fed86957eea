/*
 * Adds a lazy pre-order tree walk: each item is yielded before its descendants, which come from
 * applying DescendBy recursively, so A with children B and C yields A, B, C.
 */
using System;
using System.Collections.Generic;

namespace Alvatec.Framework
{
    public static class IEnumerableExtensionMethods
    {
        public static IEnumerable<T> Descendants<T>(
                this IEnumerable<T> source,
                Func<T, IEnumerable<T>> DescendBy)
        {
            foreach (T item in source)
            {
                yield return item;
                foreach (T child in DescendBy(item).Descendants(DescendBy))
                    yield return child;
            }
        }
    }
}
