using System;
using System.Collections;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// A list that tells its owner of every change: items added, removed, replaced and moved, a
    /// new order set as a whole, and batches of changes (AddRange, Clear).
    /// </summary>
    public class ObservableList<T> : IList<T>, IReadOnlyList<T>
    {
        List<T> _items = new List<T>();

        public Action<int, T> onItemAdding;
        public Action<int, T> onItemAdded;
        public Action<int, T> onItemRemoving;
        public Action<int, T> onItemRemoved;
        public Action<int, T> onItemReplaced;
        public Action<int, int> onItemMoved;
        public Action onOrderChanged;
        public Action onEnterBatch;
        public Action onLeaveBatch;

        /// <summary>
        /// The underlying list; changes made through it raise no events.
        /// </summary>
        public List<T> InternalList => _items;

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => _items[index];
            set
            {
                _items[index] = value;
                onItemReplaced?.Invoke(index, value);
            }
        }

        public int IndexOf(T item) => _items.IndexOf(item);

        public bool Contains(T item) => _items.Contains(item);

        public void Add(T item)
        {
            Insert(_items.Count, item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            onEnterBatch?.Invoke();
            foreach (var item in items)
                Add(item);
            onLeaveBatch?.Invoke();
        }

        public void Insert(int index, T item)
        {
            onItemAdding?.Invoke(index, item);
            _items.Insert(index, item);
            onItemAdded?.Invoke(index, item);
        }

        public void RemoveAt(int index)
        {
            var item = _items[index];
            onItemRemoving?.Invoke(index, item);
            _items.RemoveAt(index);
            onItemRemoved?.Invoke(index, item);
        }

        public bool Remove(T item)
        {
            int index = _items.IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Removes the items from the last to the first, each with its events.
        /// </summary>
        public void Clear()
        {
            onEnterBatch?.Invoke();
            for (int i = _items.Count - 1; i >= 0; i--)
                RemoveAt(i);
            onLeaveBatch?.Invoke();
        }

        public void Move(int from, int to)
        {
            if (from == to)
                return;
            var item = _items[from];
            _items.RemoveAt(from);
            _items.Insert(to, item);
            onItemMoved?.Invoke(from, to);
        }

        public void Sort(Comparison<T> comparison)
        {
            _items.Sort(comparison);
            onOrderChanged?.Invoke();
        }

        /// <summary>
        /// Puts the same items in a new order, raising only onOrderChanged.
        /// </summary>
        public void SetOrder(IEnumerable<T> items)
        {
            var list = new List<T>(items);
            _items.Clear();
            _items.AddRange(list);
            onOrderChanged?.Invoke();
        }

        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
