using System;
using System.Collections;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// A list holding its items weakly: an item the rest of the program lets go of drops out
    /// </summary>
    public class WeakList<T> : IEnumerable<T> where T : class
    {
        List<WeakReference<T>> _list = new List<WeakReference<T>>();

        public void Add(T item)
        {
            _list.Add(new WeakReference<T>(item));
        }

        public bool Remove(T item)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].TryGetTarget(out var target) && ReferenceEquals(target, item))
                {
                    _list.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Enumerates the live items, dropping the entries of collected ones
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            _list.RemoveAll(x => !x.TryGetTarget(out _));
            foreach (var wr in _list.ToArray())
            {
                if (wr.TryGetTarget(out var target))
                    yield return target;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
