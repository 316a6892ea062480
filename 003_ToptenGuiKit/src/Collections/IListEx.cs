using System;
using System.Collections.Generic;
using System.Linq;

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

    public static class ListExMoves
    {
        /// <summary>
        /// Whether the items at the given indices can all move by delta places and stay in the list
        /// </summary>
        public static bool CanMoveBy<T>(this IListEx<T> list, IEnumerable<int> indices, int delta)
        {
            if (delta == 0 || !indices.Any())
                return false;
            return indices.Min() + delta >= 0 && indices.Max() + delta < list.Count;
        }

        /// <summary>
        /// Moves the items at the given indices by delta places, in one batch; nothing moves if
        /// one of them would leave the list
        /// </summary>
        public static void MoveBy<T>(this IListEx<T> list, IEnumerable<int> indices, int delta)
        {
            if (!list.CanMoveBy(indices, delta))
                return;

            // The item nearest the direction of travel moves first, so each moves past items that
            // are not moving.
            var order = delta < 0 ? indices.OrderBy(x => x) : indices.OrderByDescending(x => x);
            using (list.UpdateBatch())
            {
                foreach (var index in order.ToList())
                    list.Move(index, index + delta);
            }
        }
    }
}
