// Moved out of LogController.cs so that it builds before the rest of that file.

using System;

/// <summary>
/// A non-blocking fixed size container with sequential/random access
/// </summary>
/// <remarks>
/// Implemented as a cyclic array with one extra unused slot.
/// </remarks>
/// <typeparam name="T0">Type of the items held by the container</typeparam>
sealed class RingBuffer<T0>
{
    T0[] _items; // Items container
    int _head; // Position of oldest item
    int _tail; // Position after newest item

    public RingBuffer(int capacity)
    {
        Reset(capacity);
    }

    /// <summary>
    /// Starts full, holding capacity copies of value.
    /// </summary>
    public RingBuffer(int capacity, T0 value)
    {
        Reset(capacity);
        Fill(value);
    }

    public void Reset(int capacity)
    {
        // One slot always stays empty, so head == tail can only mean empty. For example, capacity
        // 3 allocates 4 slots.
        _items = new T0[capacity + 1];
        _head = 0;
        _tail = 0;
    }

    public void Reset()
    {
        // Capacity is the array length minus the spare slot, so this keeps the same capacity and
        // drops all items.
        Reset(_items.Length - 1);
    }

    public T0 Exchange(T0 value)
    {
        // Needs at least one item. On a full buffer this removes the oldest item and adds the new
        // one, so the count stays the same.
        if (_head == _tail)
            throw new InvalidOperationException(StringDecoder.GetString(1409882041));

        // The head advances before the tail write, so a full buffer can reuse the slot it just
        // freed.
        T0 old = _items[_head];
        _head = (_head + 1) % _items.Length;
        _items[_tail] = value;
        _tail = (_tail + 1) % _items.Length;
        return old;
    }

    public bool TryEnqueue(T0 value)
    {
        int next = (_tail + 1) % _items.Length;
        // Full when the tail would reach the head. With 4 slots, head 0 and tail 3, the value is
        // rejected.
        if (next == _head)
            return false;
        _items[_tail] = value;
        _tail = next;
        return true;
    }

    public bool TryDequeue()
    {
        if (_head == _tail)
            return false;
        // Drops the oldest item without reading it. The slot keeps its old reference until it is
        // overwritten.
        _head = (_head + 1) % _items.Length;
        return true;
    }

    public bool TryDequeue(out T0 value)
    {
        if (_head == _tail)
        {
            value = default;
            return false;
        }

        value = _items[_head];
        _head = (_head + 1) % _items.Length;
        return true;
    }

    public int Count()
    {
        // The tail may have wrapped behind the head. For example, with 4 slots, head 3 and tail 1:
        // 1 - 3 = -2, plus 4 gives 2 items.
        int count = _tail - _head;
        if (count < 0)
            count += _items.Length;
        return count;
    }

    public void Fill(T0 value)
    {
        while (!IsFull())
            TryEnqueue(value);
    }

    public bool IsFull()
    {
        return (_tail + 1) % _items.Length == _head;
    }

    public bool IsEmpty()
    {
        return _head == _tail;
    }

    public int Capacity()
    {
        return _items.Length - 1;
    }

    public T0 this[int index] { 
        get { 
            // Index 0 is the oldest item. Indices are logical positions counted from the head, not
            // raw array positions.
            if (index < 0 || index >= Count())
                throw new ArgumentException();
            // For example, with 4 slots, head 3 and index 2 the item sits at (3 + 2) % 4 = 1.
            return _items[(_head + index) % _items.Length]; 
        } 
    }
}
