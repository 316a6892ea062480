/*
 * Wraps an existing array in generic and non-generic list and collection interfaces. Reads go to
 * the array and every member that would change it throws NotSupportedException. All interface
 * members are explicit implementations, so callers reach them only through an interface reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;

#nullable enable

sealed class ReadOnlyArray<T> : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
    /// <summary>
    /// The array reference is kept as given, so any later writes to that array by its owner show
    /// through the wrapper.
    /// </summary>
    private readonly T[] _items;

    public ReadOnlyArray(T[] items)
    {
        _items = items;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    /// <summary>
    /// The four Count members all return the array length, so the answer is the same whichever
    /// interface is used.
    /// </summary>
    int ICollection.Count => _items.Length;

    bool ICollection.IsSynchronized => false;

    /// <summary>
    /// Returns the wrapper itself rather than the inner array as the lock object.
    /// </summary>
    object ICollection.SyncRoot => this;

    void ICollection.CopyTo(Array array, int index)
    {
        _items.CopyTo(array, index);
    }

    object? IList.this[int index]
    {
        get => _items[index];
        // Reading by index works and writing always throws, which matches IsReadOnly and
        // IsFixedSize returning true.
        set => throw new NotSupportedException();
    }

    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add(object? value)
    {
        throw new NotSupportedException();
    }

    void IList.Clear()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Contains and IndexOf go through the array's own IList implementation, so matching follows
    /// that implementation's equality rules.
    /// </summary>
    bool IList.Contains(object? value)
    {
        return ((IList)_items).Contains(value);
    }

    int IList.IndexOf(object? value)
    {
        return ((IList)_items).IndexOf(value);
    }

    void IList.Insert(int index, object? value)
    {
        throw new NotSupportedException();
    }

    void IList.Remove(object? value)
    {
        throw new NotSupportedException();
    }

    void IList.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        // Enumeration also goes to the array, so results follow its current contents in index
        // order.
        return ((IEnumerable<T>)_items).GetEnumerator();
    }

    int IReadOnlyCollection<T>.Count => _items.Length;

    T IReadOnlyList<T>.this[int index] => _items[index];

    int ICollection<T>.Count => _items.Length;

    bool ICollection<T>.IsReadOnly => true;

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
        return ((ICollection<T>)_items).Contains(item);
    }

    /// <summary>
    /// Copying is the one bulk operation allowed, because it reads from the wrapper and writes only
    /// into the caller's array.
    /// </summary>
    void ICollection<T>.CopyTo(T[] array, int arrayIndex)
    {
        ((ICollection<T>)_items).CopyTo(array, arrayIndex);
    }

    bool ICollection<T>.Remove(T item)
    {
        throw new NotSupportedException();
    }

    T IList<T>.this[int index]
    {
        get => _items[index];
        set => throw new NotSupportedException();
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
