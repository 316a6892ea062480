/*
 * Holds items through weak references, so being listed here does not keep them alive. Enumerate
 * and Remove prune entries whose targets were collected. Until one of them runs, Count may include
 * those dead entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

sealed class WeakReferenceList<T> where T : class
{
	public IEnumerable<T> Enumerate()
	{
		// Entries are pruned lazily, only as far as the caller iterates.
		for (int i = 0; i < _items.Count; i++)
		{
			var target = (T)_items[i].Target;
			if (target == null)
			{
				// Drop entries whose target has been collected
				_items.RemoveAt(i);
				// Steps back so the item that shifted into slot i is not skipped.
				i--;
				continue;
			}

			yield return target;
		}
	}

	public int Count()
	{
		return _items.Count;
	}

	public void Add(T item)
	{
		_items.Add(new WeakReference(item));
	}

	public bool Contains(T item)
	{
		return _items.Any(x => (T)x.Target == item);
	}

	public void Remove(T item)
	{
		for (int i = _items.Count - 1; i >= 0; i--)
		{
			var target = (T)_items[i].Target;
			if (target == null || target == item)
				_items.RemoveAt(i);
		}
	}

	List<WeakReference> _items = new List<WeakReference>();
}
