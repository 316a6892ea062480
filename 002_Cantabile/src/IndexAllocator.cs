/*
 * Keeps a caller's nonzero, unused index. Otherwise it moves next past the used values and assigns
 * that. With used {1,2,4}, index 0 and next 1, both become 3.
 */
using System.Collections.Generic;

internal sealed class IndexAllocator
{
    public static void FindNextFreeIndex(ref int index, ref int next, IEnumerable<int> used)
    {
        var usedSet = new HashSet<int>();
        foreach (var i in used)
        {
            usedSet.Add(i);
        }

        if (index != 0 && !usedSet.Contains(index))
            return;

        while (usedSet.Contains(next))
        {
            next++;
        }

        index = next;
    }
}
