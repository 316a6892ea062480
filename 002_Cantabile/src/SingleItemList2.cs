/*
 * Presents one fixed item as a read-only list through generic and non-generic collection
 * interfaces, all implemented explicitly. Count is always 1 and index 0 is the only valid index.
 * Every mutating member throws NotSupportedException. Lookups compare with
 * EqualityComparer<T>.Default, and a nested enumerator yields the item once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class SingleItemList2<T> : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
    readonly T _item;

    public SingleItemList2(T item)
    {
        _item = item;
    }

    T ItemAt(int index)
    {
        // Any index but 0 throws IndexOutOfRangeException.
        if (index != 0)
            throw new IndexOutOfRangeException();
        return _item;
    }

    bool IsItem(T value)
    {
        // Uses default equality, so when the item is null, Contains(null) is true.
        return EqualityComparer<T>.Default.Equals(_item, value);
    }

    IEnumerator IEnumerable.GetEnumerator() => new SingleItemEnumerator(_item);
    IEnumerator<T> IEnumerable<T>.GetEnumerator() => new SingleItemEnumerator(_item);

    int ICollection.Count => 1;
    int IReadOnlyCollection<T>.Count => 1;
    int ICollection<T>.Count => 1;

    bool ICollection.IsSynchronized => false;
    /// <summary>
    /// The list is its own sync root; nothing is locked here.
    /// </summary>
    object ICollection.SyncRoot => this;
    /// <summary>
    /// Writes the one element at the given index using Array.SetValue.
    /// </summary>
    void ICollection.CopyTo(Array array, int index) => array.SetValue(_item, index);

    object IList.this[int index]
    {
        get => ItemAt(index);
        set => throw new NotSupportedException();
    }

    T IReadOnlyList<T>.this[int index] => ItemAt(index);

    T IList<T>.this[int index]
    {
        get => ItemAt(index);
        set => throw new NotSupportedException();
    }

    bool IList.IsFixedSize => true;
    bool IList.IsReadOnly => true;
    bool ICollection<T>.IsReadOnly => true;

    int IList.Add(object value) => throw new NotSupportedException();
    void IList.Clear() => throw new NotSupportedException();
    /// <summary>
    /// Non-generic lookups cast to T, so a value of an incompatible type throws
    /// InvalidCastException.
    /// </summary>
    bool IList.Contains(object value) => IsItem((T)value);
    int IList.IndexOf(object value) => IsItem((T)value) ? 0 : -1;
    void IList.Insert(int index, object value) => throw new NotSupportedException();
    void IList.Remove(object value) => throw new NotSupportedException();
    void IList.RemoveAt(int index) => throw new NotSupportedException();

    void ICollection<T>.Add(T item) => throw new NotSupportedException();
    void ICollection<T>.Clear() => throw new NotSupportedException();
    bool ICollection<T>.Contains(T item) => IsItem(item);
    void ICollection<T>.CopyTo(T[] array, int arrayIndex) => array[arrayIndex] = _item;
    bool ICollection<T>.Remove(T item) => throw new NotSupportedException();

    int IList<T>.IndexOf(T item) => IsItem(item) ? 0 : -1;
    void IList<T>.Insert(int index, T item) => throw new NotSupportedException();
    void IList<T>.RemoveAt(int index) => throw new NotSupportedException();

    sealed class SingleItemEnumerator : IEnumerator<T>
    {
        readonly T _item;
        /// <summary>
        /// The first MoveNext sets this flag and returns true; later calls return false until
        /// Reset.
        /// </summary>
        bool _done;

        public SingleItemEnumerator(T item)
        {
            _item = item;
        }

        /// <summary>
        /// Current returns the item even before MoveNext or after the end.
        /// </summary>
        object IEnumerator.Current => _item;
        T IEnumerator<T>.Current => _item;

        bool IEnumerator.MoveNext()
        {
            if (!_done)
                return _done = true;
            return false;
        }

        void IEnumerator.Reset()
        {
            _done = false;
        }

        void IDisposable.Dispose()
        {
        }
    }
}
