using System;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// A menu: an item that holds other items and pops up to show them
    /// </summary>
    public class Menu : MenuItem
    {
        public Menu(string title = null, string id = null)
            : base(title, id)
        {
            Items.onItemAdded = (pos, item) =>
            {
                item.Owner = this;
                Implementation?.OnItemInserted(pos, item);
            };
            Items.onItemRemoved = (pos, item) =>
            {
                item.Owner = null;
                Implementation?.OnItemRemoved(pos, item);
            };
        }

        /// <summary>
        /// The items in this menu
        /// </summary>
        public ObservableList<MenuBase> Items { get; } = new ObservableList<MenuBase>();

        /// <summary>
        /// Adds items (for use in object initializers)
        /// </summary>
        public IEnumerable<MenuBase> InitItems
        {
            set
            {
                Items.AddRange(value);
            }
        }

        /// <summary>
        /// Shown as a submenu even while it has no items (a submenu without items is left out
        /// unless this is set, as for one that fills itself when it opens)
        /// </summary>
        public bool KeepEvenIfEmpty { get; set; }

        /// <summary>
        /// The view showing this menu, told of each change to its items
        /// </summary>
        public IMenuSite Implementation { get; set; }

        /// <summary>
        /// Called when this menu or any menu within it is about to open
        /// </summary>
        public Action<Menu> ContainedMenuOpening;

        /// <summary>
        /// Called when an item of this menu or any menu within it is clicked and has no handler
        /// of its own
        /// </summary>
        public Action<MenuItem> ContainedItemClicked;

        /// <summary>
        /// Called when this menu's popup has closed
        /// </summary>
        public Action<Menu> MenuClosed;

        /// <summary>
        /// A clicked item passes up the menus that hold it until one handles it
        /// </summary>
        protected internal virtual void OnContainedItemClicked(MenuItem item)
        {
            if (ContainedItemClicked != null)
                ContainedItemClicked(item);
            else
                Owner?.OnContainedItemClicked(item);
        }

        /// <summary>
        /// The item of this menu with an id (null if none has it)
        /// </summary>
        public MenuItem ItemById(string id)
        {
            return Items.OfType<MenuItem>().FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Removes, at every level, the items the predicate rejects
        /// </summary>
        public void FilterItems(Func<MenuBase, bool> predicate)
        {
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                var item = Items[i];
                if (!predicate(item))
                {
                    Items.RemoveAt(i);
                    continue;
                }
                (item as Menu)?.FilterItems(predicate);
            }
        }

        /// <summary>
        /// Removes separators that separate nothing: leading, trailing and repeated ones (hidden
        /// items don't count as separated)
        /// </summary>
        public void RemoveUnnecessarySeparators()
        {
            bool previousWasSeparator = true;
            for (int i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                if (item.Hidden)
                    continue;

                if (item is MenuSeparator)
                {
                    if (previousWasSeparator)
                    {
                        Items.RemoveAt(i);
                        i--;
                        continue;
                    }
                    previousWasSeparator = true;
                }
                else
                {
                    previousWasSeparator = false;
                }
            }

            // Trailing separator
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                if (Items[i].Hidden)
                    continue;
                if (Items[i] is MenuSeparator)
                    Items.RemoveAt(i);
                break;
            }
        }

        /// <summary>
        /// Pops this menu up beside a rectangle in a window's coordinates
        /// </summary>
        public PopupWindow TrackPopup(WindowCore window, Rectangle anchorRect, Gravity anchorPoint, PointerKind pointerKind)
        {
            return TrackPopup(null, window, anchorRect, anchorPoint, pointerKind);
        }

        /// <summary>
        /// Pops this menu up beside a rectangle, as a submenu of a popup already shown (or null)
        /// </summary>
        /// <remarks>
        /// Below or above the anchor (a Bottom or Top anchor point with a horizontal edge of its
        /// own) the menu lines up with that edge; beside it (a submenu, anchored at a Top
        /// corner) it opens away from it.
        /// </remarks>
        public PopupWindow TrackPopup(ITrackablePopupWindow parentPopup, IAnchorContainer anchorContainer, Rectangle anchorRect, Gravity anchorPoint, PointerKind pointerKind)
        {
            // A popped-up menu that routes its items nowhere of its own takes its command items
            // (those with an id: others, passed up by menus that handle them, name no command) to
            // the command target of the window it pops up over, as the menu bar does; on opening
            // it asks there for their checks and titles, not for enabled and hidden states, which
            // its makers set (feature gates) and that target would clear
            if (Owner == null && ContainedItemClicked == null && anchorContainer is Window w)
            {
                ContainedMenuOpening = m => w.GetCommandTarget()?.UpdateMenu(m, false);
                ContainedItemClicked = i =>
                {
                    if (i.Id != null)
                        w.GetCommandTarget()?.ExecuteCommand(i.Id, i.Param);
                };
            }

            // Let the menus know it's opening
            OnMenuOpening();
            for (var m = this; m != null; m = m.Owner)
                m.ContainedMenuOpening?.Invoke(this);

            var popup = new MenuPopupWindow(this);
            popup.TrackablePopupOwner = parentPopup;
            popup.Owner = parentPopup as WindowCore ?? anchorContainer as WindowCore;
            popup.AnchorContainer = anchorContainer;
            popup.AnchorRectangle = anchorRect;
            popup.AnchorPoint = anchorPoint;
            popup.PopupPoint = PopupPointFor(anchorPoint);
            popup.Content = new ScrollView()
            {
                ContentView = new MenuPopupView()
                {
                    Menu = this,
                },
            };

            popup.Track();
            return popup;
        }

        static Gravity PopupPointFor(Gravity anchorPoint)
        {
            var h = anchorPoint & Gravity.MaskH;
            if ((anchorPoint & Gravity.MaskV) == Gravity.Bottom)
                return Gravity.Top | h;
            if (h == Gravity.Right)
                return Gravity.Top | Gravity.Left;
            if (h == Gravity.Left)
                return Gravity.Top | Gravity.Right;
            return Gravity.Top | Gravity.Left;
        }

        /// <summary>
        /// The popup showing a menu; tells the menu when it closes
        /// </summary>
        class MenuPopupWindow : PopupWindow
        {
            public MenuPopupWindow(Menu menu)
                : base(true)
            {
                _menu = menu;
            }

            Menu _menu;

            protected override void OnDidClose()
            {
                base.OnDidClose();
                _menu.OnMenuClosing();
                _menu.MenuClosed?.Invoke(_menu);
            }
        }
    }
}
