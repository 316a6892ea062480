/*
 * Numbers repeated strings by occurrence, keeping the original order. For example, a, b, a gives
 * "a (1)", b, "a (2)". Strings that appear once pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class SequenceExtensions
{
    public static IEnumerable<string> NumberDuplicates(this IEnumerable<string> inputItems)
    {
        // Enumerates the input once per distinct item and again below, so the input must be
        // re-enumerable.
        var counts = inputItems
            .Distinct()
            .Where(x => inputItems.Count(y => x == y) > 1)
            .ToDictionary(x => x, x => 0);

        foreach (var item in inputItems)
        {
            if (counts.ContainsKey(item))
            {
                counts[item]++;
                yield return string.Format("{0} ({1})", item, counts[item]);
            }
            else
            {
                yield return item;
            }
        }
    }
}
