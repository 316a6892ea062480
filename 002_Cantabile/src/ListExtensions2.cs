/*
 * List helpers that use NamedItem2 names as keys.
 */
using System.Collections.Generic;

internal static class ListExtensions2
{
	/// <summary>
	/// Removes the first item with that name, then appends, so a replaced item moves to the end.
	/// </summary>
	public static void AddNamed<T>(this List<T> a, T b) where T : NamedItem2
	{
		a.RemoveNamed(b.Name);
		a.Add(b);
	}

	public static void RemoveNamed<T>(this List<T> a, string b) where T : NamedItem2
	{
		int n = a.FindIndex(c => c.Name == b);
		if (n >= 0)
			a.RemoveAt(n);
	}
}
