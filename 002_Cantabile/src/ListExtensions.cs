/*
 * List helpers for moving one element, inserting a sequence at a position, and ApplyDiff, which
 * edits a list in place toward a target sequence through remove and insert callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class ListExtensions
{
    /// <summary>
    /// to is an index in the list after the removal: moving index 0 to 2 in [a,b,c] gives [b,c,a].
    /// </summary>
    public static void MoveItem<T>(this List<T> list, int from, int to)
    {
        if (from == to) return;
        var item = list[from];
        list.RemoveAt(from);
        list.Insert(to, item);
    }

    public static void InsertItems<T>(this IList<T> list, int index, IEnumerable<T> items)
    {
        foreach (var i in items)
            list.Insert(index++, i);
    }

    /// <summary>
    /// Walks the target with ib and the list with ia. Equal items are kept. A list item absent from
    /// the rest of the target is removed, and the same target item is retried. Otherwise the target
    /// item is inserted before it. The callbacks must change list, because list.Count and list[ia]
    /// are read again afterwards. E.g. [a,b,c] toward [b,c,d] removes a and inserts d at 2.
    /// </summary>
    public static void ApplyDiff<T>(this IList<T> list, IReadOnlyList<T> items, Action<int> remove, Action<int, T> insert)
    {
        int ia = 0;
        for (int ib = 0; ib < items.Count; ib++)
        {
            if (ia < list.Count)
            {
                var al = list[ia];
                var bl = items[ib];

                if (al.Equals(bl))
                {
                    ia++;
                    continue;
                }
                else
                {
                    if (!ContainsFrom(items, ib, al))
                    {
                        // Al isn't later in B's list, remove it
                        remove(ia);
                        ib--;
                        continue;
                    }
                }
            }

            insert(ia, items[ib]);
            ia++;
        }

        // remove is called at the same index until list shrinks to ia, which relies on each call
        // removing one item.
        while (ia < list.Count)
        {
            remove(ia);
        }
    }

    public static void ApplyDiff<T>(this IList<T> a, IReadOnlyList<T> b)
    {
        a.ApplyDiff(b, idx => a.RemoveAt(idx), (idx, m) => a.Insert(idx, m));
    }

    internal static bool ContainsFrom<T>(IReadOnlyList<T> list, int start, T item)
    {
        for (int i = start; i < list.Count; i++)
        {
            if (list[i].Equals(item))
            {
                return true;
            }
        }
        return false;
    }

}
