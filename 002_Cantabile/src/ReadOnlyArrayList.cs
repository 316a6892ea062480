/*
 * Presents an array through the generic and non-generic list and collection interfaces, each
 * implemented explicitly, so callers reach it only through an interface. Reads, counts, searches
 * and copies forward to the array, while every member that would change the list throws
 * NotSupportedException. The array is held by reference rather than copied, so later writes to it
 * by its owner show through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ReadOnlyArrayList<T> :
	System.Collections.IEnumerable,
	System.Collections.ICollection,
	System.Collections.IList,
	System.Collections.Generic.IEnumerable<T>,
	System.Collections.Generic.IReadOnlyCollection<T>,
	System.Collections.Generic.IReadOnlyList<T>,
	System.Collections.Generic.ICollection<T>,
	System.Collections.Generic.IList<T>
{
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return _items.GetEnumerator();
	}

	int System.Collections.ICollection.Count
	{
		get
		{
			// Count is fixed at the array length. A null array makes members like this throw when
			// used.
			return this._items.Length;
		}
	}

	bool System.Collections.ICollection.IsSynchronized
	{
		get
		{
			return false;
		}
	}

	object System.Collections.ICollection.SyncRoot
	{
		get
		{
			// The list itself serves as the lock object.
			return this;
		}
	}

	void System.Collections.ICollection.CopyTo(System.Array array, int index)
	{
        // Array.CopyTo throws when the target's type or remaining room does not fit.
        _items.CopyTo(array, index);
	}

	object System.Collections.IList.this[int index]
	{
		get
		{
			// Indexing follows array bounds, so an out-of-range index throws
			// IndexOutOfRangeException.
			return this._items[index];
		}
		set
		{
			// Element writes are refused like every other change.
			throw new NotSupportedException();
		}
	}

	bool System.Collections.IList.IsFixedSize
	{
		get
		{
			// Reported as fixed-size and read-only to match the throwing mutators.
			return true;
		}
	}

	bool System.Collections.IList.IsReadOnly
	{
		get
		{
			return true;
		}
	}

	int System.Collections.IList.Add(object value)
	{
		throw new NotSupportedException();
	}

	void System.Collections.IList.Clear()
	{
		throw new NotSupportedException();
	}

	bool System.Collections.IList.Contains(object value)
	{
		// Searches go through the array's own non-generic list implementation, which compares with
		// Equals.
		return ((System.Collections.IList)_items).Contains(value);
	}

	int System.Collections.IList.IndexOf(object value)
	{
		return ((System.Collections.IList)_items).IndexOf(value);
	}

	void System.Collections.IList.Insert(int index, object value)
	{
		throw new NotSupportedException();
	}

	void System.Collections.IList.Remove(object value)
	{
		throw new NotSupportedException();
	}

	void System.Collections.IList.RemoveAt(int index)
	{
		throw new NotSupportedException();
	}

	System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
	{
		return ((System.Collections.Generic.IEnumerable<T>)_items).GetEnumerator();
	}

	int System.Collections.Generic.IReadOnlyCollection<T>.Count
	{
		get
		{
			return _items.Length;
		}
	}

	T System.Collections.Generic.IReadOnlyList<T>.this[int index]
	{
		get
		{
			return _items[index];
		}
	}

	int System.Collections.Generic.ICollection<T>.Count
	{
		get
		{
			return this._items.Length;
		}
	}

	bool System.Collections.Generic.ICollection<T>.IsReadOnly
	{
		get
		{
			return true;
		}
	}

	void System.Collections.Generic.ICollection<T>.Add(T item)
	{
		throw new NotSupportedException();
	}

	void System.Collections.Generic.ICollection<T>.Clear()
	{
		throw new NotSupportedException();
	}

	bool System.Collections.Generic.ICollection<T>.Contains(T item)
	{
		// Uses the array's generic implementation, so T's default equality applies.
		return ((System.Collections.Generic.ICollection<T>)_items).Contains(item);
	}

	void System.Collections.Generic.ICollection<T>.CopyTo(T[] array, int index)
	{
		((System.Collections.Generic.ICollection<T>)_items).CopyTo(array, index);
	}

	bool System.Collections.Generic.ICollection<T>.Remove(T item)
	{
		throw new NotSupportedException();
	}

	T System.Collections.Generic.IList<T>.this[int index]
	{
		get
		{
			return _items[index];
		}
		set
		{
			throw new NotSupportedException();
		}
	}

	int System.Collections.Generic.IList<T>.IndexOf(T item)
	{
		return ((System.Collections.Generic.IList<T>)_items).IndexOf(item);
	}

	void System.Collections.Generic.IList<T>.Insert(int index, T item)
	{
		throw new NotSupportedException();
	}

	void System.Collections.Generic.IList<T>.RemoveAt(int index)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Set once in the constructor.
	/// </summary>
	readonly T[] _items;

	public ReadOnlyArrayList(T[] list)
	{
		// Stores the caller's array as it is; a null array is not rejected here.
		this._items = list;
	}
}
