using System;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Runs immediately. If the action throws, the remaining items are skipped.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }

        /// <summary>
        /// The items and, after each, all its descendants (depth first)
        /// </summary>
        public static IEnumerable<T> SelectRecursive<T>(this IEnumerable<T> items, Func<T, IEnumerable<T>> children)
        {
            foreach (var item in items)
            {
                yield return item;
                // children must not return null. It is called for an item only when enumeration
                // reaches that item.
                foreach (var child in children(item).SelectRecursive(children))
                    yield return child;
            }
        }
    }
}
