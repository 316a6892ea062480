using System;
using System.Collections.Generic;

// Recent-file lists hold each path once: later repeats are dropped, the first keeps its place.
public static class StringListExtensions
{
    public static void RemoveDuplicates(List<string> list)
    {
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        list.RemoveAll(x => !seen.Add(x));
    }
}
