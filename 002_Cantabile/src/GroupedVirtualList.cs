/*
 * Abstract two-level list adapter that flattens groups and their children into one row list, and
 * registers itself as the row provider for its virtual list control. Subclasses supply the data
 * model through the abstract members: group and child counts, row views, and per-group expansion
 * state. _items mirrors the rows currently shown, which are one row per group plus one per child
 * of each expanded group. Structural edits change _items and then issue matching insert, delete or
 * move calls to the control. Model changes must therefore be reported through the Insert, Remove
 * and Move methods, or by calling Rebuild, for flat row indices to stay valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;

public abstract class GroupedVirtualList : ColumnListBase, IVirtualListProvider
{
    /// <summary>
    /// Flat row model in which each entry maps a displayed row to a group index and a child index,
    /// with -1 for the group's own row. Group rows are in ascending group order, and each is
    /// directly followed by its children when expanded; the index arithmetic below relies on this
    /// layout.
    /// </summary>
    List<ListEntry> _items = new List<ListEntry>();

    // Constructor
    public GroupedVirtualList(Column[] columns) : base(columns)
    {
        // The provider is set before Rebuild because Rebuild ends with ReloadData, which reads
        // rows back through the IVirtualListProvider members below.
        GetVirtualList().Provider = this;
        Rebuild();

        GetVirtualList().SelectionChanged += OnSelectionChanged;
    }

    /// <summary>
    /// Empty hook called when the control's selection changes; override it to react.
    /// </summary>
    protected virtual void OnSelectionChanged()
    {
    }

    // Get the group and child indicies of a list entry
    public bool TryGetEntryIndices(int flatIndex, out int groupIndex, out int childIndex)
    {
        // Out-of-range flat indices, including -1 for no current item, return false with both
        // outputs set to -1.
        if (flatIndex < 0 || flatIndex >= _items.Count)
        {
            groupIndex = -1;
            childIndex = -1;
            return false;
        }
        groupIndex = _items[flatIndex].GroupIndex;
        childIndex = _items[flatIndex].ChildIndex;
        return true;
    }

    // List index of a child entry
    public int GetChildListIndex(int groupIndex, int childIndex)
    {
        // A child row sits directly after its group row, so its index is group row + childIndex +
        // 1. For example, with the group at row 4, child 2 is row 7. The result is only meaningful
        // while the group is expanded.
        return ExpandableIndexOfItem(groupIndex) + childIndex + 1;
    }

    // Move the current item to a group
    public void SelectGroup(int groupIndex)
    {
        GetVirtualList().MoveCurrentItem(ExpandableIndexOfItem(groupIndex), SelectMode.Default);
    }

    // Move the current item to a child
    public void SelectChild(int groupIndex, int n)
    {
        GetVirtualList().MoveCurrentItem(ExpandableIndexOfItem(groupIndex) + n + 1, SelectMode.Default);
    }

    // Select item after update
    public void SelectGroupAfterUpdate(int groupIndex)
    {
        GetVirtualList().SelectItemAfterUpdate(ExpandableIndexOfItem(groupIndex));
    }

    public void SelectNextIfExpanded(int groupIndex, int childIndex)
    {
        int n = ExpandableIndexOfItem(groupIndex);
        // Selects the child only when the group row is expanded in _items, because otherwise the
        // child row does not exist.
        if (_items[n].IsExpanded)
        {
            GetVirtualList().SelectItemAfterUpdate(ExpandableIndexOfItem(groupIndex) + childIndex + 1);
        }
    }

    // Insert a group
    public void InsertGroup(int groupIndex)
    {
        // Batches the control updates, so the group row and any child rows are applied together.
        GetVirtualList().StartUpdates();

        // Find position to insert
        int n = ExpandableIndexOfItem(groupIndex);
        // A result of -1 means no row has this group index yet, for example when appending after
        // the last group, so the row goes at the end.
        if (n < 0)
        {
            n = _items.Count;
        }

        // Adjust the indicies of any following items
        for (int i = n; i < _items.Count; i++)
        {
            // Every row from the insertion point on belongs to a group at or after groupIndex, so
            // each shifts up by one. For example, inserting group 2 renumbers the old groups 2 and
            // 3 to 3 and 4.
            _items[i].GroupIndex++;
        }

        // The new group row starts collapsed; child rows are added next only if the model reports
        // the group as expanded.
        _items.Insert(n, new ListEntry(groupIndex, -1));
        GetVirtualList().InsertItem(n);

        if (IsExpanded(groupIndex))
        {
            // performUpdate is true so the control also gets rows for the children just inserted
            // into _items.
            ExpandItem(groupIndex, n, true);
        }

        GetVirtualList().EndUpdates();
    }

    // Delete a group
    public void RemoveGroup(int groupIndex)
    {
        GetVirtualList().StartUpdates();

        int n = ExpandableIndexOfItem(groupIndex);

        // Find number to remove
        int toRemove = 0;
        // Counts the group row plus its displayed children, which are contiguous and share the
        // group index; a collapsed group gives 1.
        for (int i = n; i < _items.Count && _items[i].GroupIndex == groupIndex; i++) 
        {
            toRemove++;
        }

        for (int i=0; i<toRemove; i++)
        {
            // Removes at the same position each time, because later rows shift down after each
            // removal; _items and the control change in step.
            _items.RemoveAt(n);
            GetVirtualList().DeleteItem(n);
        }

        // Adjust following item indicies
        for (int i = n; i<_items.Count; i++)
        {
            // Groups after the removed one close the gap by decrementing their group index.
            _items[i].GroupIndex--;
        }

        GetVirtualList().EndUpdates();
    }

    // Move a group
    public void MoveGroup(int from, int to)
    {
        GetVirtualList().StartUpdates();

        // Find from
        int n = ExpandableIndexOfItem(from);
        int toRemove = 0;
        // Saves the moved group's expansion flag before its rows are removed, so it can be
        // restored on the reinserted group row.
        bool isPrevItemExpanded = _items[n].IsExpanded;
        for (int i = n; i < _items.Count && _items[i].GroupIndex == from; i++)
        {
            toRemove++;
        }
        for (int i = 0; i < toRemove; i++)
        {
            _items.RemoveAt(n);
        }
        // After removal the list reads as if group 'from' were deleted, so later groups shift down
        // by one.
        for (int i = n; i < _items.Count; i++)
        {
            _items[i].GroupIndex--;
        }

        // Find to
        int m= ExpandableIndexOfItem(to);
        // 'to' is looked up in the list without the moved group; -1 places the block after the
        // last group.
        if (m < 0)
        {
            m = _items.Count;
        }

        // Makes room for the block by shifting group 'to' and every later group up by one.
        for (int i = m; i < _items.Count; i++)
        {
            _items[i].GroupIndex += 1;
        }

        for (int i=0; i<toRemove; i++)
        {
            // Reinserts as many rows as were removed. The first becomes the group row with child
            // index -1, and the rest take child indices 0, 1 and so on under the new group index.
            var newItem = new ListEntry(to, -1 + i);
            if (i == 0)
            {
                newItem.IsExpanded = isPrevItemExpanded;
            }
            _items.Insert(m + i, newItem);
        }


        // Mirrors the move in the control one row at a time. Moving up, row n+i goes to m+i.
        // Moving down, the row at n goes to the last target slot m+toRemove-1 each time, because
        // every move shifts the rest of the block back to n.
        for (int i=0; i<toRemove; i++)
        {
            if (from > to)
            {
                GetVirtualList().MoveItem(n + i, m + i);
            }
            else
            {
                GetVirtualList().MoveItem(n, m + toRemove - 1);
            }
        }

        GetVirtualList().EndUpdates();
    }

    // Insert a child
    public void InsertChild(int groupIndex, int childIndex)
    {
        int n = ExpandableIndexOfItem(groupIndex);
        // A collapsed group shows no child rows, so nothing is added; the child appears when
        // ExpandItem later reads GetChildCount.
        if (_items[n].IsExpanded)
        {
            int m = n + childIndex + 1;
            _items.Insert(m, new ListEntry(groupIndex, childIndex));

            // Adjust the child indicies of any following items
            for (int i = m + 1; i < _items.Count && _items[i].GroupIndex == groupIndex; i++)
            {
                // Later siblings in the same group move up one child index; the loop stops at the
                // next group's row.
                _items[i].ChildIndex++;
            }

            // The control index equals m, the position just inserted into _items.
            GetVirtualList().InsertItem(n + childIndex + 1);
        }
    }

    // Delete a child
    public void RemoveChild(int groupIndex, int childIndex)
    {
        int n = ExpandableIndexOfItem(groupIndex);
        if (_items[n].IsExpanded)
        {
            int m = n + childIndex + 1;
            _items.RemoveAt(m);

            // Adjust the child indicies of any following items
            for (int i = m; i < _items.Count && _items[i].GroupIndex == groupIndex; i++)
            {
                // Later siblings move down one child index, stopping at the next group's row.
                _items[i].ChildIndex--;
            }

            GetVirtualList().DeleteItem(n + childIndex + 1);
        }
    }

    // Move a child
    public void MoveChild(int groupIndex, int from, int to)
    {
        int n = ExpandableIndexOfItem(groupIndex);
        // Moves row n+from+1 to n+to+1 in the control, and only when the group is expanded.
        if (_items[n].IsExpanded)
        {
            GetVirtualList().StartUpdates();
            GetVirtualList().MoveItem(n + from + 1, n + to + 1);
            GetVirtualList().EndUpdates();
        }
    }


    /// <summary>
    /// Marks the group row at index as expanded and inserts child entries 0 to count-1 right after
    /// it. With performUpdate false, as Rebuild uses it, only _items changes and the control is
    /// reloaded later.
    /// </summary>
    void ExpandItem(int groupIndex, int index, bool performUpdate)
    {
        int nItems = GetChildCount(groupIndex);

        _items[index].IsExpanded = true;
        for (int i = 0; i < nItems; i++)
        {
            _items.Insert(index + i + 1, new ListEntry(groupIndex, i));
        }

        if (performUpdate)
        {
            GetVirtualList().StartUpdates();
            for (int i = 0; i < nItems; i++)
            {
                GetVirtualList().InsertItem(index + i + 1);
            }
            GetVirtualList().EndUpdates();
        }
    }

    void CollapseItem(int groupIndex, int index, bool performUpdate)
    {
        // RemoveRange deletes exactly GetChildCount rows after the group row, so that count must
        // still match the displayed children.
        int nItems = GetChildCount(groupIndex);

        _items[index].IsExpanded = false;
        _items.RemoveRange(index + 1, nItems);

        if (performUpdate)
        {
            GetVirtualList().StartUpdates();
            for (int i = 0; i < nItems; i++)
            {
                // Deleting at index+1 repeatedly removes successive child rows as later rows shift
                // up.
                GetVirtualList().DeleteItem(index + 1);
            }
            GetVirtualList().EndUpdates();
        }

    }

    // Find the list index of a group
    int ExpandableIndexOfItem(int groupIndex)
    {
        // Linear scan. The first row with the group index is the group's own row, because its
        // children always follow it. Returns -1 when there is no such row.
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].GroupIndex == groupIndex)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Regenerates _items from the abstract model, one row per group with expanded groups followed
    /// by their children, then reloads the whole control.
    /// </summary>
    public void Rebuild()
    {
        _items.Clear();
        
        int nItems = GetItemCount();

        for (int i = 0; i < nItems; i++)
        {
            _items.Add(new ListEntry(i, -1));
            if (IsExpanded(i))
            {
                // _items.Count - 1 is the row just added for group i.
                ExpandItem(i, _items.Count - 1, false);
            }
        }

        GetVirtualList().ReloadData();
    }

    private void ApplyExpansionStateToItem(int groupIndex)
    {
        // Only group rows with a live view are updated; GetItemView sets the toggle state for
        // views created later.
        var pvi = GetVirtualList().FindActiveItem<ThemedControl>(ExpandableIndexOfItem(groupIndex));
        if (pvi == null)
            return;
        var cb = pvi.AllSubViews(false).Where<View>(x => x is ViewSelectButton).FirstOrDefault();
        if (cb == null)
            return;

        cb.StateChecked = IsExpanded(groupIndex);
    }

    /// <summary>
    /// Reconciles _items with the model's IsExpanded for one group, expanding or collapsing only
    /// when they differ, then syncs that row's toggle button.
    /// </summary>
    public void RefreshExpansion(int groupIndex)
    {
        int n = ExpandableIndexOfItem(groupIndex);
        if (IsExpanded(groupIndex))
        {
            if (!_items[n].IsExpanded)
            {
                ExpandItem(groupIndex, n, true);
                ApplyExpansionStateToItem(groupIndex);
            }
        }
        else
        {
            if (_items[n].IsExpanded)
            {
                CollapseItem(groupIndex, n, true);
                ApplyExpansionStateToItem(groupIndex);
            }
        }
    }

    // Update expanded status for a group and visually expand/collapse the item
    public void SetCheckedForView(View view, bool isExpanded)
    {
        // A child row's view resolves to its parent group too, so toggling acts on the group.
        int index = GetVirtualList().IndexOfView(view);
        if (index < 0)
            return;
        int groupIndex = _items[index].GroupIndex;
        SetChecked(groupIndex, isExpanded);
    }

    // Update expanded status for a group index and visually expand/collapse the item
    public void SetChecked(int groupIndex, bool isExpanded)
    {
        // Does nothing when the model already matches. Otherwise it makes the group row current,
        // writes the model, then lets RefreshExpansion add or remove rows.
        if (IsExpanded(groupIndex) != isExpanded)
        {
            GetVirtualList().CurrentItem = ExpandableIndexOfItem(groupIndex);
            SetExpanded(groupIndex, isExpanded);
            RefreshExpansion(groupIndex);
        }
    }

    // User manually toggled the expanded state 
    public void ToggleByView(View view)
    {
        int index = GetVirtualList().IndexOfView(view);
        if (index < 0)
            return;
        int groupIndex = _items[index].GroupIndex;

        // Update current item
        GetVirtualList().MoveCurrentItem(ExpandableIndexOfItem(groupIndex), SelectMode.Default, fireSelectionChanged: false);

        // Update data model
        SetExpanded(groupIndex, !IsExpanded(groupIndex));

        // Update UI
        RefreshExpansion(groupIndex);
    }

    // Get the current group and child indicies
    public KeyValuePair<int, int> GetCurrentEntryKey()
    {
        // Key is the group index and Value is the child index, -1 for a group row; (-1,-1) is
        // returned when nothing is current.
        int n = GetVirtualList().CurrentItem;
        if (n == -1)
            return new KeyValuePair<int, int>(-1, -1);
        var item = _items[n];
        return new KeyValuePair<int, int>(item.GroupIndex, item.ChildIndex);
    }

    // Get selected group indexes
    public IEnumerable<int> GetSelectedGroupIndices()
    {
        // Keeps only selected group rows, those with child index -1.
        return GetVirtualList().SelectedItems.Select(x => _items[x]).Where(x=>x.ChildIndex==-1).Select(a => a.GroupIndex);
    }

    // Get the selected group and child indicies
    public IEnumerable<KeyValuePair<int, int>> GetSelectedKeys()
    {
        return GetVirtualList().SelectedItems.Select(x => new KeyValuePair<int, int>(
            _items[x].GroupIndex, _items[x].ChildIndex));
    }

    public IEnumerable<KeyValuePair<int, int>> GetSelectedChildKeys()
    {
        // Keeps only selected child rows; group rows are dropped.
        return GetVirtualList().SelectedItems.Select(x => _items[x]).Where(x=>x.ChildIndex >= 0).Select(x => new KeyValuePair<int, int>(x.GroupIndex, x.ChildIndex));
    }

    // Get selected child indicies only if all have the same parent
    public IEnumerable<KeyValuePair<int, int>> GetSingleGroupSelection()
    {
        var t = GetSelectedChildKeys();
        // An empty selection has zero distinct groups, so it also returns an empty sequence.
        if (t.Select(a => a.Key).Distinct().Count() == 1)
        {
            return t;
        }
        return Enumerable.Empty<KeyValuePair<int, int>>();
    }

    // Move to the group of the current child
    public void MoveToCurrentChild()
    {
        // A Value of 0 or more means the current row is a child, so the cursor moves to its group
        // row. Nothing happens on a group row or when nothing is current.
        if (GetCurrentEntryKey().Value >= 0)
        {
            GetVirtualList().MoveCurrentItem(ExpandableIndexOfItem(GetCurrentEntryKey().Key), SelectMode.Default);
        }
    }

    /// <summary>
    /// What we're actually displaying in the list
    /// </summary>
    sealed class ListEntry
    {
        public ListEntry(int n, int m)
        {
            GroupIndex = n;
            ChildIndex = m;
        }

        /// <summary>
        /// Index of the group this entry belongs to
        /// </summary>
        public int GroupIndex;

        /// <summary>
        /// Index of the child within the group, or -1 for the group itself
        /// </summary>
        public int ChildIndex;

        /// <summary>
        /// Whether group is expanded
        /// </summary>
        public bool IsExpanded;

        public override string ToString()
        {
            // Debug text such as "3,-1 (expanded=True)".
            return $"{GroupIndex},{ChildIndex} (expanded={IsExpanded})";
        }
    }



    int IVirtualListProvider.GetItemCount()
    {
        // The control sees groups plus displayed children.
        return _items.Count;
    }

    Size IVirtualListProvider.GetItemSize(int nIndex)
    {
        // Every row has a fixed height of 30.
        return new Size(0, 30);
    }

    View IVirtualListProvider.GetItemView(int nIndex)
    {
        var item = _items[nIndex];
        // Group rows get the group view with its toggle set from the model; all other rows get the
        // child view.
        if (item.ChildIndex == -1)
        {
            var lvi = CreateGroupView(item.GroupIndex);
            // The first ViewSelectButton among the subviews is treated as the expand/collapse
            // toggle.
            var cb = lvi.AllSubViews(false).Where<View>(x => x is ViewSelectButton).FirstOrDefault();
            if (cb != null)
            {
                cb.StateChecked = IsExpanded(item.GroupIndex);
            }
            return lvi;
        }
        else
        {
            return CreateChildView(item.GroupIndex, item.ChildIndex);
        }
    }

    void IVirtualListProvider.SetList(VirtualList list)
    {
    }

    bool IVirtualListProvider.IsHeaderItem(int nIndex)
    {
        return false;
    }

    string IVirtualListProvider.GetItemAutomationText(int index)
    {
        return null;
    }

    /// <summary>
    /// Number of groups; Rebuild creates one row for each.
    /// </summary>
    public abstract int GetItemCount();

    /// <summary>
    /// Number of child rows inserted when the group is expanded.
    /// </summary>
    public abstract int GetChildCount(int groupIndex);

    public abstract ThemedControl CreateGroupView(int groupIndex);

    public abstract ThemedControl CreateChildView(int groupIndex, int childIndex);

    /// <summary>
    /// Model-side expansion state, compared with the IsExpanded flags in _items to decide which
    /// rows to add or remove.
    /// </summary>
    public abstract bool IsExpanded(int groupIndex);

    /// <summary>
    /// Called by SetChecked and ToggleByView before the rows are refreshed.
    /// </summary>
    public abstract void SetExpanded(int groupIndex, bool isExpanded);
}
