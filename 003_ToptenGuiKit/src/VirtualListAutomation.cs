/*
 * Exposes a virtual list to the automation tree as a List-type peer whose children are per-row
 * peers created on demand. A slot list, one entry per provider item, holds null until
 * RealizeItemPeer builds a VirtualListAutomationItem for that index and caches it. The owning list
 * has to call ReloadData, ReloadItems, MoveItem, InsertItem or DeleteItem as its items change, so
 * that the slot count keeps matching the provider's count. Each of those calls ends by firing a
 * structure-changed event. Inserts, moves and deletes renumber cached peers from the first
 * affected slot onward, and removed peers are detached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
    class VirtualListAutomation : AutomationPeerView<VirtualList>, IAutomationPatternSelection
    {
        // Constructor
        public VirtualListAutomation(VirtualList owner) : base(owner)
        {
            // Start with one empty slot per provider item, so no row peer exists until something
            // asks for it.
            _items.InsertRange(0, Enumerable.Repeat<VirtualListAutomationItem>(null, owner.Provider.GetItemCount()));
        }
        /// <summary>
        /// A realized peer's position in this list must equal its ItemIndex; null entries are rows
        /// with no peer yet.
        /// </summary>
        List<VirtualListAutomationItem> _items = new List<VirtualListAutomationItem>();

        public void ReloadData()
        {
            // Drops every cached peer and refills with nulls to the provider's current count, so
            // all row peers are recreated on the next request.
            _items.Clear();
            _items.InsertRange(0, Enumerable.Repeat<VirtualListAutomationItem>(null, Owner.Provider.GetItemCount()));
            FireStructureChanged();
        }

        // Called when the item layout has changed - ensure automation peers regenerated correctly
        public void ReloadItems()
        {
            // Unlike ReloadData, peers at indices that still exist are kept; only the tail is
            // padded or trimmed. For example, going from 5 to 3 items detaches and removes slots 4
            // then 3, while going from 3 to 5 appends two null slots.
            int newItemCount = Owner.Provider.GetItemCount();

            // Expand as necessary
            while (_items.Count < newItemCount)
            {
                _items.Add(null);
            }

            // Shrink as necessary
            while (_items.Count > newItemCount)
            {
                // Detach
                DetachItem(_items.Count - 1);

                // Remove
                _items.RemoveAt(_items.Count - 1);
            }

            FireStructureChanged();
        }

        public void MoveItem(int from, int to)
        {
            // The peer object travels with its item. Moving 1 to 3 shifts the old slots 2 and 3
            // down one, so indices are renumbered from Math.Min(1, 3) = 1.
            var item = _items[from];
            _items.RemoveAt(from);
            _items.Insert(to, item);
            ReassignIndicies(Math.Min(from, to));
            FireStructureChanged();
        }

        public void InsertItem(int index)
        {
            // Every slot after the new null one shifts up by one, so their ItemIndex values are
            // rewritten starting at index.
            _items.Insert(index, null);
            ReassignIndicies(index);
            FireStructureChanged();
        }

        public void DeleteItem(int index)
        {
            // Detach before removal so the dropped peer no longer reaches the list and reports
            // index -1.
            DetachItem(index);
            _items.RemoveAt(index);
            ReassignIndicies(index);
            FireStructureChanged();
        }

        void DetachItem(int index)
        {
            var item = _items[index];
            if (item != null)
                item.Detach();
            _items[index] = null;
        }

        /// <summary>
        /// Slots before indexFrom are untouched by the edit, so only realized peers from there on
        /// get their position written back.
        /// </summary>
        void ReassignIndicies(int indexFrom)
        {
            for (int i = indexFrom; i < _items.Count; i++)
            {
                var item = _items[i];
                if (item != null)
                {
                    item.ItemIndex = i;
                }
            }
        }

        public int ItemCount => _items.Count;

        // Overrides
        protected override AutomationControlType GetControlType()
        {
            return AutomationControlType.List;
        }

        protected override string GetName()
        {
            // Falls back to the translated text "List" when the owning list has no name.
            return Owner.Name ?? Translation.Translation.T("List");
        }

        protected override bool GetIsContent() => false;

        protected override bool GetIsControl() => true;

        /// <summary>
        /// An out-of-range index yields null rather than an exception. Otherwise the cached peer is
        /// returned, created and stored on first request so repeated calls give the same object.
        /// </summary>
        internal VirtualListAutomationItem RealizeItemPeer(int item)
        {
            if (item < 0 || item >= _items.Count)
                return null;

            var result = _items[item];
            if (result == null)
            {
                result = new VirtualListAutomationItem(Owner, item);
                _items[item] = result;
            }

            return result;
        }

        public override IEnumerable<AutomationPeer> GetChildren()
        {
            // Consuming this sequence realizes a peer for every item, one at a time as it is
            // enumerated.
            return Enumerable.Range(0, _items.Count).Select(x => RealizeItemPeer(x));
        }

        public override AutomationPeer GetRelative(AutomationRelative direction)
        {
            switch (direction)
            {
                case AutomationRelative.FirstChild:
                {
                    if (_items.Count == 0)
                        return null;

                    return RealizeItemPeer(0);
                }


                case AutomationRelative.LastChild:
                {
                    if (_items.Count == 0)
                        return null;
                    return RealizeItemPeer(_items.Count - 1);
                }

                default:
                    // Siblings, parent and other directions are left to the base view peer.
                    return base.GetRelative(direction);
            }
        }
        bool IAutomationPatternSelection.GetCanSelectMultiple()
        {
            return Owner.MultiSelect;
        }

        bool IAutomationPatternSelection.GetIsSelectionRequired()
        {
            // A single-select list reports that a selection is required.
            return !Owner.MultiSelect;
        }

        AutomationPeer[] IAutomationPatternSelection.GetSelection()
        {
            // Maps each selected index to its peer; an index outside the slot list becomes a null
            // entry.
            return Owner.SelectedItems.Select(x => RealizeItemPeer(x)).ToArray();
        }
    }
}
