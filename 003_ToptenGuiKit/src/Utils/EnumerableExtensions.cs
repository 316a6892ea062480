using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// Neighbour look-ups in a sequence
    /// </summary>
    static class EnumerableExtensions
    {
        /// <summary>
        /// The element after item in the sequence, or default if item is last or not present
        /// </summary>
        public static T NextOrDefault<T>(this IEnumerable<T> items, T item) where T : class
        {
            bool found = false;
            foreach (var x in items)
            {
                if (found)
                    return x;
                if (ReferenceEquals(x, item))
                    found = true;
            }
            return default;
        }

        /// <summary>
        /// The element before item in the sequence, or default if item is first or not present
        /// </summary>
        public static T PreviousOrDefault<T>(this IEnumerable<T> items, T item) where T : class
        {
            T prev = default;
            foreach (var x in items)
            {
                if (ReferenceEquals(x, item))
                    return prev;
                prev = x;
            }
            return default;
        }
    }
}
