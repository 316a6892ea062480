using System;
using System.Collections.Generic;

static class EnumerableExtensions2
{
    /// <summary>
    /// Calls the action for each item, in order.
    /// </summary>
    public static void ForEachItem<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var i in source)
            action(i);
    }

    /// <summary>
    /// Returns the index of the first item equal to the element, or -1 if none is.
    /// </summary>
    public static int IndexOfElement<T>(this IEnumerable<T> source, T element)
    {
        int index = 0;
        foreach (var i in source)
        {
            if (EqualityComparer<T>.Default.Equals(i, element))
                return index;
            index++;
        }

        return -1;
    }
}
