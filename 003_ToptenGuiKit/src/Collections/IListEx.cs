using System;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// A list with range operations, moves and batched updates
    /// </summary>
    public interface IListEx<T> : IList<T>
    {
        void AddRange(IEnumerable<T> items);
        void InsertRange(int index, IEnumerable<T> items);

        /// <summary>
        /// Moves the item at one index to another, the others closing up behind it
        /// </summary>
        void Move(int from, int to);

        /// <summary>
        /// Removes every item that matches and returns how many were removed
        /// </summary>
        int RemoveAll(Predicate<T> match);

        /// <summary>
        /// Starts a batch of changes; batches nest and end with <see cref="EndUpdate"/>
        /// </summary>
        void StartUpdate();
        void EndUpdate();

        /// <summary>
        /// Starts a batch that ends when the returned object is disposed
        /// </summary>
        IDisposable UpdateBatch();
    }
}
