/*
 * Represents one row of a virtual list in the automation tree, created and cached by the list's
 * VirtualListAutomation peer. It holds the list weakly, together with a row index. Once Detach has
 * run or the list has been collected, OwningList throws element-not-available, so most queries on
 * such a peer fail that way. Sibling navigation asks the list's peer for the neighbouring row
 * peers, while the row's one child is the automation peer of the view the list realizes for it.
 * Selection-pattern calls map onto the list's selection methods and are ignored while the list is
 * not interactive.
 */
using System;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    public class VirtualListAutomationItem : AutomationPeerHosted, IAutomationPatternSelectionItem
    {
        /// <summary>
        /// Weak so that a peer still held by automation clients does not keep the list alive; it is
        /// set to null by Detach.
        /// </summary>
        private WeakReference<VirtualList> _owningList;
        /// <summary>
        /// Must match this peer's slot in the list peer; that peer rewrites it on insert, move and
        /// delete, and Detach sets it to -1.
        /// </summary>
        int _itemIndex;

        public VirtualListAutomationItem(VirtualList owningList, int itemIndex)
        {
            _owningList = new WeakReference<VirtualList>(owningList);
            _itemIndex = itemIndex;
        }

        public void Detach()
        {
            // After this, OwningList throws, so later queries report the element as unavailable.
            _owningList = null;
            _itemIndex = -1;
        }

        public int ItemIndex
        {
            get => _itemIndex;
            internal set => _itemIndex = value;
        }

        public VirtualList OwningList
        {
            get
            {
                if (_owningList == null)
                    AutomationPeer.ThrowElementNotAvailable();
                if (!_owningList.TryGetTarget(out var result))
                    AutomationPeer.ThrowElementNotAvailable();
                return result;
            }
        }

        VirtualListAutomationItem RealizeSiblingItemPeer(int item)
        {
            // Assumes the list's automation peer is a VirtualListAutomation; out-of-range indices
            // come back as null.
            return ((VirtualListAutomation)OwningList.AutomationPeer).RealizeItemPeer(item);
        }

        public override AutomationPeer GetRelative(AutomationRelative direction)
        {
            switch (direction)
            {
                case AutomationRelative.FirstChild:
                case AutomationRelative.LastChild:
                    // First and last child are the same object, the automation peer of the view
                    // the list realizes for this row, so a row exposes exactly one child.
                    return OwningList.RealizeItem(_itemIndex).AutomationPeer;

                case AutomationRelative.NextSibling:
                {
                    // For index 4 in a 5-item list, 5 < 5 is false, so control falls through to
                    // the base lookup.
                    if (_itemIndex + 1 < ((VirtualListAutomation)OwningList.AutomationPeer).ItemCount)
                        return RealizeSiblingItemPeer(_itemIndex + 1);
                    break;
                }

                case AutomationRelative.PreviousSibling:
                {
                    // Row 0 has no previous sibling and falls through to the base lookup.
                    if (_itemIndex > 0)
                        return RealizeSiblingItemPeer(_itemIndex - 1);
                    break;
                }

                case AutomationRelative.Parent:
                {
                    var ol = OwningList;
                    // When the list is marked Collapsed, the row reports the list's own automation
                    // parent, skipping the list in the tree.
                    if (ol.AutomationVisibility == AutomationVisibility.Collapsed)
                        return ol.GetAutomationParent();
                    return ol.AutomationPeer;
                }
            }
            return base.GetRelative(direction);
        }


        protected override ViewHost GetHost()
        {
            var owner = OwningList;
            if (owner == null)
                AutomationPeer.ThrowElementNotAvailable();

            // A list that is not attached to a host cannot place the row, so the row is reported
            // as unavailable.
            if (owner.Host == null)
                AutomationPeer.ThrowElementNotAvailable();
            return OwningList.Host;
        }

        protected override Rectangle GetBounds()
        {
            var owner = OwningList;
            // Item rectangle in list coordinates, converted to host coordinates for the automation
            // bounds.
            var local = owner.GetItemRect(_itemIndex);
            return owner.ToHost(local);
        }


        public override IEnumerable<AutomationPeer> GetChildren()
        {
            // Yields exactly one child: the realized view's peer from GetRelative.
            yield return GetRelative(AutomationRelative.FirstChild);
        }

        public override AutomationPeer GetParent()
        {
            // Work-around for Narrator - if the list has specified "collapsed", let's pretend
            // the list isn't there.
            return GetRelative(AutomationRelative.Parent);
        }

        protected override void OnTakeFocus()
        {
            var owner = OwningList;
            // Taking focus moves the list's current item to this row with SelectMode.MoveOnly,
            // then focuses the list itself.
            owner.MoveCurrentItem(_itemIndex, SelectMode.MoveOnly, true, true);
            owner.TakeFocus(true);
        }

        protected override string GetClassName()
        {
            return "ListItem";
        }

        protected override string GetName()
        {
            return OwningList.Provider.GetItemAutomationText(_itemIndex);
        }

        protected override bool GetCanTakeFocus() => true;

        protected override bool GetIsControl() => true;

        protected override bool GetIsContent() => true;


        protected override string GetFrameworkId()
        {
            return "GuiKit";
        }

        protected override AutomationControlType GetControlType()
        {
            return AutomationControlType.ListItem;
        }

        protected override bool GetIsEnabled()
        {
            return true;
        }

        protected override string GetAccessKey()
        {
            return null;
        }


        protected override string GetAutomationId()
        {
            // The id is the row index, so it changes whenever rows before this one are inserted,
            // moved or deleted.
            return $"{_itemIndex}";
        }

        protected override string GetHelpText()
        {
            return null;
        }

        protected override bool GetIsOffscreen()
        {
            // A row with no active view counts as offscreen; otherwise it is offscreen when its
            // clipped frame in host pixels is empty.
            var item = OwningList.FindActiveItem<View>(_itemIndex);
            if (item == null)
                return true;
            return item.ClippedFrameInHostPixels.IsEmpty;
        }

        protected override AutomationPeer GetLabeledBy()
        {
            return null;
        }


        bool IAutomationPatternSelectionItem.GetIsSelected()
        {
            return OwningList.IsItemSelected(_itemIndex);
        }

        AutomationPeer IAutomationPatternSelectionItem.GetContainer()
        {
            // Apparently this should return the owning list, but since we don't really expose the
            // list, this ends up crashing Narrator because the owning list never gets an automation peer.
            // Instead return the closest ancestof that implements IAutomationPatternSelection.
            return FindParentWithPattern(typeof(IAutomationPatternSelection));
        
        }

        void IAutomationPatternSelectionItem.AddToSelection()
        {
            // Both selection edits are ignored while the list is not interactive.
            if (OwningList.IsInteractive)
                OwningList.SetItemSelected(_itemIndex, true);
        }

        void IAutomationPatternSelectionItem.RemoveFromSelection()
        {
            if (OwningList.IsInteractive)
                OwningList.SetItemSelected(_itemIndex, false);
        }

        void IAutomationPatternSelectionItem.Select()
        {
            // Unlike focusing, this uses SelectMode.Default, so selection follows the list's
            // normal rules for moving the current item.
            if (OwningList.IsInteractive)
                OwningList.MoveCurrentItem(_itemIndex, SelectMode.Default, true, true);
        }
    }
}
