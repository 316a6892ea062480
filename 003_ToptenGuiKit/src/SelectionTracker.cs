using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// A class that helps track a selection changes to a list during
    /// an asynchronous operation (such as renaming a list item).
    /// </summary>
    public class SelectionTracker
    {
        List<int> _insertedIndicies = new List<int>();
        /// <summary>
        /// -1 means no deselection recorded. Otherwise it is the lowest position logically
        /// deselected.
        /// </summary>
        int _firstDeletedIndex = -1;

        public SelectionTracker()
        {
        }

        /// <summary>
        /// Call to track a selection state change.
        /// </summary>
        /// <param name="pos">The logcally selected item</param>
        /// <param name="select">True if the item is logically selected, false otherwise</param>
        public void Select(int pos, bool select)
        {
            if (select)
                _insertedIndicies.Add(pos);
            else
            {
                // Keeps the minimum position, e.g. deselecting 5 then 2 records 2.
                if (_firstDeletedIndex == -1 || pos < _firstDeletedIndex)
                    _firstDeletedIndex = pos;
            }
        }

        /// <summary>
        /// Call to track the insertion of an object
        /// </summary>
        /// <param name="pos">The insertion position</param>
        public void ObjectInserted(int pos)
        {
            for (int i=0; i<_insertedIndicies.Count; i++)
            {
                // Selections at or after the insertion point shift down one, e.g. selected 3
                // becomes 4 when inserting at 3.
                if (_insertedIndicies[i] >= pos)
                    _insertedIndicies[i]++;
            }

            // Inserting at the recorded position pushes it along with the item that was there.
            if (pos <= _firstDeletedIndex)
                _firstDeletedIndex++;
        }

        /// <summary>
        /// Call to track the deletion of an object
        /// </summary>
        /// <param name="pos">The deletion position</param>
        public void ObjectDeleted(int pos)
        {
            // Update all selection items
            for (int i=0; i<_insertedIndicies.Count; i++)
            {
                // A selected item that is deleted leaves the selection.
                if (_insertedIndicies[i] == pos)
                {
                    _insertedIndicies.RemoveAt(i);
                    // Steps back so the element shifted into slot i is checked as well.
                    i--;
                }
                else if (_insertedIndicies[i] >= pos)
                    _insertedIndicies[i]--;
            }

            // Update first deletion position
            if (_firstDeletedIndex == -1)
                _firstDeletedIndex = pos;
            // The deletion position is recorded only when none was set; a deletion before it
            // shifts it up one.
            if (pos < _firstDeletedIndex)
                _firstDeletedIndex--;
        }

        /// <summary>
        /// Call to track the movement of an object
        /// </summary>
        /// <param name="from">The item's original position</param>
        /// <param name="to">The item's new position</param>
        public void ObjectMoved(int from, int to)
        {
            // A move is a delete then an insert, so the target index refers to the list after the
            // removal.
            ObjectDeleted(from);
            ObjectInserted(to);
        }

        /// <summary>
        /// Returns true if the selection changed as determined by calls
        /// to the Select method.  Note, this may return true even if the
        /// final selected state is equal to the original selected state.
        /// </summary>
        public bool SelectionChanged
        {
            get => _insertedIndicies.Count > 0 || _firstDeletedIndex >= 0;
        }

        /// <summary>
        /// Gets the final selected state.  If the selection didn't change
        /// null is returned.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<int> GetFinalSelection()
        {
            // The selected positions take priority; the live list is returned, so later tracking
            // calls change it.
            if (_insertedIndicies.Count > 0)
                return _insertedIndicies;

            // With only deselections, the fallback is the lowest deselected position as a single
            // item.
            if (_firstDeletedIndex >= 0)
                return Enumerable.Repeat(_firstDeletedIndex, 1);

            return null;
        }

    }
}
