/*
 * Presents an array as a fixed-size, read-only list through both the generic and non-generic
 * collection interfaces, all implemented explicitly so callers reach them only through an
 * interface. Reads, counts, searches and copies delegate to the wrapped array; every member that
 * would add, remove, insert or assign throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

sealed class ReadOnlyArray2<T> : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
    readonly T[] _items;

    /// <summary>
    /// The array reference is stored, not copied, so later writes to that array show through; a
    /// null array is accepted here and fails on first use.
    /// </summary>
    public ReadOnlyArray2(T[] items)
    {
        _items = items;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    int ICollection.Count
    {
        get { return _items.Length; }
    }

    bool ICollection.IsSynchronized
    {
        get { return false; }
    }

    object ICollection.SyncRoot
    {
        // Returns the wrapper itself, while IsSynchronized reports false, so any locking is left
        // to callers.
        get { return this; }
    }

    void ICollection.CopyTo(Array array, int index)
    {
        _items.CopyTo(array, index);
    }

    object IList.this[int index]
    {
        // Indexing goes straight to the array, so an out-of-range index throws
        // IndexOutOfRangeException.
        get { return _items[index]; }
        set { throw new NotSupportedException(); }
    }

    bool IList.IsFixedSize
    {
        get { return true; }
    }

    bool IList.IsReadOnly
    {
        get { return true; }
    }

    int IList.Add(object value)
    {
        throw new NotSupportedException();
    }

    void IList.Clear()
    {
        throw new NotSupportedException();
    }

    bool IList.Contains(object value)
    {
        return ((IList)_items).Contains(value);
    }

    int IList.IndexOf(object value)
    {
        return ((IList)_items).IndexOf(value);
    }

    void IList.Insert(int index, object value)
    {
        throw new NotSupportedException();
    }

    void IList.Remove(object value)
    {
        throw new NotSupportedException();
    }

    void IList.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        // The cast to IEnumerable<T> is needed because the array's own GetEnumerator is
        // non-generic.
        return ((IEnumerable<T>)_items).GetEnumerator();
    }

    int IReadOnlyCollection<T>.Count
    {
        get { return _items.Length; }
    }

    T IReadOnlyList<T>.this[int index]
    {
        get { return _items[index]; }
    }

    int ICollection<T>.Count
    {
        get { return _items.Length; }
    }

    bool ICollection<T>.IsReadOnly
    {
        get { return true; }
    }

    void ICollection<T>.Add(T item)
    {
        throw new NotSupportedException();
    }

    void ICollection<T>.Clear()
    {
        throw new NotSupportedException();
    }

    bool ICollection<T>.Contains(T item)
    {
        // Contains and IndexOf rely on the array's default equality comparison of elements.
        return ((ICollection<T>)_items).Contains(item);
    }

    void ICollection<T>.CopyTo(T[] array, int index)
    {
        ((ICollection<T>)_items).CopyTo(array, index);
    }

    bool ICollection<T>.Remove(T item)
    {
        throw new NotSupportedException();
    }

    T IList<T>.this[int index]
    {
        get { return _items[index]; }
        set { throw new NotSupportedException(); }
    }

    int IList<T>.IndexOf(T item)
    {
        return ((IList<T>)_items).IndexOf(item);
    }

    void IList<T>.Insert(int index, T item)
    {
        throw new NotSupportedException();
    }

    void IList<T>.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }
}
