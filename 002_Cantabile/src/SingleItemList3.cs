/*
 * Fixed-size, read-only list holding one item, exposed only through explicit implementations of
 * the generic and non-generic list interfaces. Every count is 1, and index 0 is the only valid
 * index. Every member that would change the list throws NotSupportedException. Lookups compare
 * with EqualityComparer<T>.Default, and enumeration uses a nested enumerator that yields the item
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A read-only list holding exactly one item
/// </summary>
sealed class SingleItemList3<T> : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
    /// <summary>
    /// Null or default values are still counted as the single item.
    /// </summary>
    readonly T item;

    public SingleItemList3(T value)
    {
        item = value;
    }

    /// <summary>
    /// Each call returns a new enumerator, so separate enumerations never share the done flag.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() => new SingleItemEnumerator(item);

    int ICollection.Count => 1;

    bool ICollection.IsSynchronized => false;

    /// <summary>
    /// The list itself serves as the sync root.
    /// </summary>
    object ICollection.SyncRoot => this;

    void ICollection.CopyTo(Array array, int index)
    {
        // Array.SetValue throws if the index is out of range or the array cannot hold the item.
        array.SetValue(item, index);
    }

    object IList.this[int index]
    {
        // Any index other than 0, including a negative one, throws IndexOutOfRangeException.
        get => index == 0 ? item : throw new IndexOutOfRangeException();
        set => throw new NotSupportedException();
    }

    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add(object value) => throw new NotSupportedException();
    void IList.Clear() => throw new NotSupportedException();
    /// <summary>
    /// The object is cast to T before the comparison.
    /// </summary>
    bool IList.Contains(object value) => EqualityComparer<T>.Default.Equals(item, (T)value);
    int IList.IndexOf(object value) => EqualityComparer<T>.Default.Equals(item, (T)value) ? 0 : -1;
    void IList.Insert(int index, object value) => throw new NotSupportedException();
    void IList.Remove(object value) => throw new NotSupportedException();
    void IList.RemoveAt(int index) => throw new NotSupportedException();

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => new SingleItemEnumerator(item);
    int IReadOnlyCollection<T>.Count => 1;

    T IReadOnlyList<T>.this[int index]
    {
        get => index == 0 ? item : throw new IndexOutOfRangeException();
    }

    int ICollection<T>.Count => 1;

    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add(T value) => throw new NotSupportedException();
    void ICollection<T>.Clear() => throw new NotSupportedException();
    bool ICollection<T>.Contains(T value) => EqualityComparer<T>.Default.Equals(item, value);
    void ICollection<T>.CopyTo(T[] array, int arrayIndex)
    {
        // Only the element at arrayIndex is written.
        array[arrayIndex] = item;
    }

    bool ICollection<T>.Remove(T value) => throw new NotSupportedException();

    T IList<T>.this[int index]
    {
        get => index == 0 ? item : throw new IndexOutOfRangeException();
        set => throw new NotSupportedException();
    }

    int IList<T>.IndexOf(T value) => EqualityComparer<T>.Default.Equals(item, value) ? 0 : -1;
    void IList<T>.Insert(int index, T value) => throw new NotSupportedException();
    void IList<T>.RemoveAt(int index) => throw new NotSupportedException();

    private sealed class SingleItemEnumerator : IDisposable, IEnumerator, IEnumerator<T>
    {
        private readonly T item;
        bool done;

        public SingleItemEnumerator(T value)
        {
            item = value;
        }

        object IEnumerator.Current => item;

        T IEnumerator<T>.Current => item;

        /// <summary>
        /// The first call sets done and returns true, and every later call returns false. Current
        /// returns the item whatever the position.
        /// </summary>
        bool IEnumerator.MoveNext() => done ? false : (done = true);
        /// <summary>
        /// Reset clears the flag, so the item can be yielded again.
        /// </summary>
        void IEnumerator.Reset() => done = false;
        void IDisposable.Dispose()
        {
        }
    }
}
