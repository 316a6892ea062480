/*
 * Builds a dictionary that tolerates duplicate keys by keeping the first element seen for each
 * key.
 */
using System;
using System.Collections.Generic;

static class DictionaryExtensions
{
    // Build a dictionary, keeping only the first element for each key
    public static Dictionary<TKey, TElement> ToDictionaryDistinct<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IEqualityComparer<TKey> comparer)
    {
        var result = new Dictionary<TKey, TElement>(comparer);
        if (source == null)
            return result;

        foreach (var item in source)
        {
            var key = keySelector(item);
            // Later duplicates are skipped without calling elementSelector, and a null source
            // yields an empty dictionary.
            if (!result.ContainsKey(key))
                result.Add(key, elementSelector(item));
        }

        return result;
    }
}
