using System;
using System.Collections;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// A list that tells its owner of every change through callbacks: items added, removed,
    /// replaced and moved, a new order set as a whole, and batches of changes
    /// </summary>
    /// <remarks>
    /// Every item leaves through onItemRemoving then onItemRemoved (Clear removes them one by one,
    /// last first), so an owner can undo whatever onItemAdded did. AddRange, InsertRange and Clear
    /// are batches; batches nest, and only the outermost raises onEnterBatch and onLeaveBatch.
    /// </remarks>
    public class ObservableList<T> : IListEx<T>, IReadOnlyList<T>
    {
        List<T> _list = new List<T>();
        int _batchDepth;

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
        /// The underlying list; changes made through it raise no callbacks
        /// </summary>
        public List<T> InternalList => _list;

        public bool IsInBatch => _batchDepth > 0;

        public int Count => _list.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => _list[index];
            set
            {
                _list[index] = value;
                onItemReplaced?.Invoke(index, value);
            }
        }

        public void Add(T item)
        {
            Insert(_list.Count, item);
        }

        public void Insert(int index, T item)
        {
            onItemAdding?.Invoke(index, item);
            _list.Insert(index, item);
            onItemAdded?.Invoke(index, item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            InsertRange(_list.Count, items);
        }

        public void InsertRange(int index, IEnumerable<T> items)
        {
            StartUpdate();
            try
            {
                foreach (var item in items)
                {
                    Insert(index++, item);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        public void RemoveAt(int index)
        {
            var item = _list[index];
            onItemRemoving?.Invoke(index, item);
            _list.RemoveAt(index);
            onItemRemoved?.Invoke(index, item);
        }

        public bool Remove(T item)
        {
            int index = _list.IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Removes the items that match, each with its events, as one batch
        /// </summary>
        /// <returns>The number removed</returns>
        public int RemoveAll(Predicate<T> match)
        {
            int count = 0;
            StartUpdate();
            try
            {
                for (int i = _list.Count - 1; i >= 0; i--)
                {
                    if (match(_list[i]))
                    {
                        RemoveAt(i);
                        count++;
                    }
                }
            }
            finally
            {
                EndUpdate();
            }
            return count;
        }

        public void Clear()
        {
            StartUpdate();
            try
            {
                for (int i = _list.Count - 1; i >= 0; i--)
                {
                    RemoveAt(i);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        public void Move(int from, int to)
        {
            if (from == to)
                return;
            var item = _list[from];
            _list.RemoveAt(from);
            _list.Insert(to, item);
            onItemMoved?.Invoke(from, to);
        }

        public void Sort(Comparison<T> comparison)
        {
            _list.Sort(comparison);
            onOrderChanged?.Invoke();
        }

        /// <summary>
        /// Puts the same items in a new order, raising only onOrderChanged
        /// </summary>
        public void SetOrder(IEnumerable<T> items)
        {
            var list = new List<T>(items);
            _list.Clear();
            _list.AddRange(list);
            onOrderChanged?.Invoke();
        }

        public void StartUpdate()
        {
            if (_batchDepth++ == 0)
                onEnterBatch?.Invoke();
        }

        public void EndUpdate()
        {
            if (--_batchDepth == 0)
                onLeaveBatch?.Invoke();
        }

        public IDisposable UpdateBatch()
        {
            StartUpdate();
            return new Batch(this);
        }

        public int IndexOf(T item) => _list.IndexOf(item);
        public bool Contains(T item) => _list.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _list.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

        class Batch : IDisposable
        {
            ObservableList<T> _owner;

            public Batch(ObservableList<T> owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                // A second Dispose doesn't end an outer batch
                _owner?.EndUpdate();
                _owner = null;
            }
        }
    }
}
