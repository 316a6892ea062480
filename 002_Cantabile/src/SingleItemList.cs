/*
 * Read-only, fixed-size list that wraps exactly one item and implements the generic and
 * non-generic collection and list interfaces. Every member is an explicit interface
 * implementation, so callers reach it only through one of those interfaces. Count is 1 everywhere,
 * index 0 is the only valid index, and lookups compare with EqualityComparer<T0>.Default. Each
 * mutating member throws NotSupportedException. Enumeration goes through a nested enumerator that
 * yields the item once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class SingleItemList<T0> : global::System.Collections.IEnumerable, global::System.Collections.ICollection, global::System.Collections.IList, global::System.Collections.Generic.IEnumerable<T0>, global::System.Collections.Generic.IReadOnlyCollection<T0>, global::System.Collections.Generic.IReadOnlyList<T0>, global::System.Collections.Generic.ICollection<T0>, global::System.Collections.Generic.IList<T0>
{
    /// <summary>
    /// The single element, fixed at construction; for reference types it may be null.
    /// </summary>
    readonly T0 item;

    public SingleItemList(T0 item)
    {
        this.item = item;
    }

    /// <summary>
    /// Each call creates a new enumerator, so separate enumerations don't share a position.
    /// </summary>
    global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
    {
        return new SingleItemList<T0>.SingleItemEnumerator(this.item);
    }

    int global::System.Collections.ICollection.Count
    {
        get
        {
            return 1;
        }
    }

    bool global::System.Collections.ICollection.IsSynchronized
    {
        get
        {
            return false;
        }
    }

    object global::System.Collections.ICollection.SyncRoot
    {
        get
        {
            // The list itself serves as the lock object.
            return this;
        }
    }

    /// <summary>
    /// Writes the item into the array at index. Array.SetValue checks the bounds and element type
    /// and throws on a mismatch.
    /// </summary>
    void global::System.Collections.ICollection.CopyTo(global::System.Array array, int index)
    {
        array.SetValue(this.item, index);
    }

    /// <summary>
    /// Any index other than 0 throws IndexOutOfRangeException, and the setter throws
    /// NotSupportedException whatever the index.
    /// </summary>
    object global::System.Collections.IList.this[int index]
    {
        get
        {
            if (index != 0)
            {
                throw new global::System.IndexOutOfRangeException();
            }
            return this.item;
        }
        set
        {
            throw new global::System.NotSupportedException();
        }
    }

    bool global::System.Collections.IList.IsFixedSize
    {
        get
        {
            return true;
        }
    }

    bool global::System.Collections.IList.IsReadOnly
    {
        get
        {
            return true;
        }
    }

    int global::System.Collections.IList.Add(object value)
    {
        throw new global::System.NotSupportedException();
    }

    void global::System.Collections.IList.Clear()
    {
        throw new global::System.NotSupportedException();
    }

    /// <summary>
    /// The argument is cast to T0 before comparing, so a value of another type throws
    /// InvalidCastException rather than returning false.
    /// </summary>
    bool global::System.Collections.IList.Contains(object value)
    {
        return EqualityComparer<T0>.Default.Equals(this.item, (T0)value);
    }

    /// <summary>
    /// Returns 0 when the value equals the item and -1 otherwise, using the same cast as Contains.
    /// </summary>
    int global::System.Collections.IList.IndexOf(object value)
    {
        if (!EqualityComparer<T0>.Default.Equals(this.item, (T0)value))
        {
            return -1;
        }
        return 0;
    }

    void global::System.Collections.IList.Insert(int index, object value)
    {
        throw new global::System.NotSupportedException();
    }

    void global::System.Collections.IList.Remove(object value)
    {
        throw new global::System.NotSupportedException();
    }

    void global::System.Collections.IList.RemoveAt(int index)
    {
        throw new global::System.NotSupportedException();
    }

    global::System.Collections.Generic.IEnumerator<T0> global::System.Collections.Generic.IEnumerable<T0>.GetEnumerator()
    {
        return new SingleItemList<T0>.SingleItemEnumerator(this.item);
    }

    int global::System.Collections.Generic.IReadOnlyCollection<T0>.Count
    {
        get
        {
            return 1;
        }
    }

    T0 global::System.Collections.Generic.IReadOnlyList<T0>.this[int index]
    {
        get
        {
            if (index != 0)
            {
                throw new global::System.IndexOutOfRangeException();
            }
            return this.item;
        }
    }

    int global::System.Collections.Generic.ICollection<T0>.Count
    {
        get
        {
            return 1;
        }
    }

    bool global::System.Collections.Generic.ICollection<T0>.IsReadOnly
    {
        get
        {
            return true;
        }
    }

    void global::System.Collections.Generic.ICollection<T0>.Add(T0 value)
    {
        throw new global::System.NotSupportedException();
    }

    void global::System.Collections.Generic.ICollection<T0>.Clear()
    {
        throw new global::System.NotSupportedException();
    }

    bool global::System.Collections.Generic.ICollection<T0>.Contains(T0 value)
    {
        return EqualityComparer<T0>.Default.Equals(this.item, value);
    }

    void global::System.Collections.Generic.ICollection<T0>.CopyTo(T0[] array, int index)
    {
        // An index outside the array throws from the array access itself.
        array[index] = this.item;
    }

    bool global::System.Collections.Generic.ICollection<T0>.Remove(T0 value)
    {
        throw new global::System.NotSupportedException();
    }

    T0 global::System.Collections.Generic.IList<T0>.this[int index]
    {
        get
        {
            if (index != 0)
            {
                throw new global::System.IndexOutOfRangeException();
            }
            return this.item;
        }
        set
        {
            throw new global::System.NotSupportedException();
        }
    }

    int global::System.Collections.Generic.IList<T0>.IndexOf(T0 value)
    {
        if (!EqualityComparer<T0>.Default.Equals(this.item, value))
        {
            return -1;
        }
        return 0;
    }

    void global::System.Collections.Generic.IList<T0>.Insert(int index, T0 value)
    {
        throw new global::System.NotSupportedException();
    }

    void global::System.Collections.Generic.IList<T0>.RemoveAt(int index)
    {
        throw new global::System.NotSupportedException();
    }

    /// <summary>
    /// Yields the item exactly once. The moved flag stays false until the first MoveNext, which
    /// sets it and returns true; later calls return false until Reset clears it. Current returns
    /// the item at any position, including before the first MoveNext.
    /// </summary>
    private sealed class SingleItemEnumerator : global::System.IDisposable, global::System.Collections.IEnumerator, global::System.Collections.Generic.IEnumerator<T0>
    {
        readonly T0 item;
        bool moved;

        public SingleItemEnumerator(T0 item)
        {
            this.item = item;
        }

        object global::System.Collections.IEnumerator.Current
        {
            get
            {
                return this.item;
            }
        }

        T0 global::System.Collections.Generic.IEnumerator<T0>.Current
        {
            get
            {
                return this.item;
            }
        }

        bool global::System.Collections.IEnumerator.MoveNext()
        {
            if (!this.moved)
            {
                return this.moved = true;
            }
            return false;
        }

        void global::System.Collections.IEnumerator.Reset()
        {
            this.moved = false;
        }

        /// <summary>
        /// Holds no resources, so disposing does nothing.
        /// </summary>
        void global::System.IDisposable.Dispose()
        {
        }
    }
}
