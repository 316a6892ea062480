/*
 * Offers the auto-scroll choices as menu items and applies a chosen choice to a virtual list. Each
 * AutoScrollMenuItem shows a translated title for one AutoScrollBehaviour. It is checked when the
 * site's current AutoScroll equals that behaviour, and a click writes the behaviour back to the
 * site. AutoScroller.AutoScrollTo then scrolls a VirtualList to an item index according to a
 * behaviour.
 */
using System;
using System.Linq;
using Cantabile.Tools;
using Sledge.Scripting;
using Topten.GuiKit;

namespace Cantabile
{
    public class AutoScrollMenuItem : MenuItem
    {
        IAutoScrollSite _site;
        AutoScrollBehaviour _menuOption;

        public AutoScrollMenuItem(IAutoScrollSite site, AutoScrollBehaviour menuOption)
        {
            switch (menuOption)
            {
                case AutoScrollBehaviour.NearMiddle:
                    Title = Translation.T("Keep Active Item Near the Middle");
                    break;

                case AutoScrollBehaviour.NearTop:
                    Title = Translation.T("Keep Active Item Near the Top");
                    break;

                case AutoScrollBehaviour.AwayFromEdges:
                    Title = Translation.T("Keep Active Item Away from Top/Bottom");
                    break;

                case AutoScrollBehaviour.Visible:
                    Title = Translation.T("Keep Active Item Visible");
                    break;
            }
            Checked = site.AutoScroll == menuOption;

            _site=site;
            _menuOption = menuOption;
        }

        protected override void OnClicked()
        {
            _site.AutoScroll = _menuOption;
        }
    }


    public static class AutoScroller
    {
        public static void AutoScrollTo(AutoScrollBehaviour behaviour, VirtualList _list, int index)
        {
            // Bail if nothing active
            if (index < 0)
                return;

            // Do the scroll      
            switch (behaviour)
            {
                case AutoScrollBehaviour.NearTop:
                    // Scrolls so the active item sits two rows below the top; for index 1 the
                    // target is Math.Max(-1, 0) = 0, so the list scrolls to its first row.
                    _list.ScrollToItem(Math.Max(index - 2, 0));
                    break;

                case AutoScrollBehaviour.NearMiddle:
                    // Center gravity with an offset of half the visible height places the item at
                    // the vertical middle of the list.
                    _list.ScrollItemTo(index, Gravity.Center, _list.VisibleBounds.Height / 2);
                    break;

                case AutoScrollBehaviour.AwayFromEdges:
                    // Differs from the Visible case only by the extra argument 44 passed to
                    // EnsureItemVisible.
                    _list.EnsureItemVisible(index, 44);
                    break;

                case AutoScrollBehaviour.Visible:
                    _list.EnsureItemVisible(index);
                    break;
            }
        }
    }
}
