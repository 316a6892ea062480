/*
 * List helpers that move one item or insert a sequence in order at an index.
 */
using System.Collections.Generic;

internal static class ListExtensions
{
	public static void MoveItem<T> (this List<T> list, int from, int to) {
		if (from == to) return;
		var item = list[from];
		// After the removal, to counts in the shortened list: moving 0 to 2 in [a,b,c,d] gives
		// [b,c,a,d].
		list.RemoveAt(from);
		list.Insert(to, item);
	}

	public static void InsertRange<T> (this IList<T> list, int index, IEnumerable<T> collection) {
		foreach (var item in collection)
			list.Insert (index++, item);
	}
}
