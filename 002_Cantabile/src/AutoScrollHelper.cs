/*
 * Scrolls a virtual list so the item at index is placed as the chosen auto scroll behaviour asks.
 * A negative index or an unlisted behaviour leaves the list as it is.
 */
using System;

using Cantabile;

using Topten.GuiKit;

// Scrolls a list so that an item is shown according to an auto scroll behaviour
public static class AutoScrollHelper
{
    public static void ApplyAutoScroll(AutoScrollBehaviour behaviour, VirtualList list, int index)
    {
        if (index < 0)
            return;

        switch (behaviour)
        {
            case AutoScrollBehaviour.NearTop:
                // Scrolls to two items above the target so it shows near the top. Clamped at zero,
                // so index 1 scrolls to item 0.
                list.ScrollToItem(Math.Max(index - 2, 0));
                break;

            case AutoScrollBehaviour.NearMiddle:
                list.ScrollItemTo(index, (Gravity)36, list.VisibleBounds.Height / 2);
                break;

            case AutoScrollBehaviour.AwayFromEdges:
                list.EnsureItemVisible(index, 44);
                break;

            case AutoScrollBehaviour.Visible:
                list.EnsureItemVisible(index, 0);
                break;

            default:
                break;
        }
    }
}
