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

    /// <summary>
    /// Puts a path at the front, taking it out of its earlier place; the list keeps the ten most
    /// recent. A null path changes nothing.
    /// </summary>
    public static void PushRecentPath(List<string> list, string path)
    {
        if (path == null)
            return;

        list.RemoveAll(x => string.Equals(x, path, StringComparison.OrdinalIgnoreCase));
        list.Insert(0, path);
        while (list.Count > 10)
            list.RemoveAt(10);
    }

    /// <summary>
    /// Drops the paths whose file is gone and returns the same list.
    /// </summary>
    public static List<string> RemoveInvalidEntries(List<string> list)
    {
        list.RemoveAll(x => !SafeIo.FileExists(x));
        return list;
    }
}
