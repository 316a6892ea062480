using System;
using System.Collections.Generic;

static class EnumerableExtensions
{
    /// <summary>
    /// Returns the index of the first item matching the predicate, or -1 if none does.
    /// </summary>
    public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        int index = 0;
        foreach (var i in source)
        {
            if (predicate(i))
                return index;
            index++;
        }

        return -1;
    }
}
