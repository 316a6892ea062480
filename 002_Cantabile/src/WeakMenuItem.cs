/*
 * Menu item naming a binding slot's source. It holds the slot only weakly; a click removes the
 * slot from its rack if it is still alive, and does nothing otherwise.
 */
using System;
using Topten.GuiKit;

sealed class WeakMenuItem : MenuItem
{
    WeakReference<BindingSlot> _slot;

    public WeakMenuItem(BindingSlot slot) : base(string.Empty, null)
    {
        string title = slot.DescribeSource();
        _slot = new WeakReference<BindingSlot>(slot);
        Title = title;
    }

    protected override void OnClicked()
    {
        if (!_slot.TryGetTarget(out var slot))
            return;

        slot.GetRack().RemoveClip(slot);
    }
}
