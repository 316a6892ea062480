using System.Linq;
using Topten.GuiKit;

namespace Topten.GuiKit
{
    /// <summary>
    /// Base class for menu and toolbar views.
    /// </summary>
    public abstract class MenuViewBase : LinearLayout, IMenuSite
    {
        /// <summary>
        /// _menu is only wired to this view while a host is attached; AttachMenu and DetachMenu
        /// both return early otherwise, and OnHostAttached replays the attach.
        /// </summary>
        private Menu _menu;
        private MenuBase _selectedItem;

        /// <summary>
        /// Create a MenuViewBase object.
        /// </summary>
        /// <param name="orientation">The orientation of the menu (eg: horizontal, for toolbar)</param>
        public MenuViewBase(Orientation orientation)
            : base(orientation)
        {
        }

        /// <summary>
        /// Gets/sets the menu being displayed
        /// </summary>
        public Menu Menu
        {
            get => _menu;
            set
            {
                if (_menu == value)
                    return;

                // Detach must run while _menu still holds the old menu, so its Implementation is
                // cleared and its views removed before the field is overwritten.
                DetachMenu();

                _menu = value;

                AttachMenu();
            }
        }

        /// <summary>
        /// Gets the currently selected item
        /// </summary>
        public MenuBase SelectedItem => _selectedItem;


        /// <summary>
        /// Select the first item in this menu
        /// </summary>
        public void SelectFirstItem()
        {
            // Passing null as the start view begins the search from the edge, so the first enabled
            // item other than this view is chosen; nothing is selected if every item is disabled.
            if (FindNextView(null, 1, v => !v.StateDisabled && !ReferenceEquals(v, this), true) is MenuItemView firstView)
            {
                SetSelectedItem(firstView.MenuItem, PointerKind.Other);
            }
        }

        /// <summary>
        /// Sets the selected menu item
        /// </summary>
        /// <param name="item">The menu item</param>
        /// <param name="pointerKind">How the selection occured (used to determine if a submenu should be shown)</param>
        public void SetSelectedItem(MenuBase item, PointerKind pointerKind)
        {
            // Reselecting the same item is a no-op, so OnSelectedItemChanged does not fire and the
            // parent chain is not walked again.
            if (!ReferenceEquals(_selectedItem, item))
            {
                // Deselect current item
                if (_selectedItem != null)
                {
                    // Items whose view has not been created yet (menu not attached) are still
                    // tracked as selected, just without visual state.
                    if (_selectedItem.View != null)
                        _selectedItem.View.StateSelected = false;
                }

                // Select new item
                _selectedItem = item;
                if (_selectedItem != null)
                {
                    if (_selectedItem.View != null)
                    {
                        _selectedItem.View.StateSelected = true;
                        // Scrolls the newly selected view into view, which keyboard navigation in
                        // a long menu relies on.
                        _selectedItem.View.EnsureVisible();
                    }
                }

                OnSelectedItemChanged(pointerKind);
            }
        }

        /// <summary>
        /// Called when the selected item changes
        /// </summary>
        /// <param name="pointerKind">How the selection occured (used to determine if a submenu should be shown)</param>
        protected virtual void OnSelectedItemChanged(PointerKind pointerKind)
        {
            // If we're a sub-menu, the selected item should be propergated up the stack
            ((Menu?.View as MenuItemView)?.Superview as MenuViewBase)?.SetSelectedItem(Menu, PointerKind.None);
        }

        internal MenuItemView SelectedItemView => SelectedItem?.View as MenuItemView;

        /// <summary>
        /// Creates one subview per item in menu order, so SubViews indices match Menu.Items
        /// indices; OnItemInserted and OnItemRemoved depend on that alignment.
        /// </summary>
        private protected virtual void AttachMenu()
        {
            if (_menu == null)
                return;

            if (!IsHostAttached)
                return;

            // Setting Implementation routes later item change notifications to the IMenuSite
            // methods below.
            _menu.Implementation = this;

            foreach (var i in Menu.Items)
            {
                SubViews.Add(CreateViewForItem(i));
            }
        }

        private protected virtual void DetachMenu()
        {
            if (_menu == null)
                return;

            if (!IsHostAttached)
                return;

            _menu.Implementation = null;

            // Clears every subview, so a derived class that adds its own subviews loses them on
            // detach as well.
            SubViews.Clear();
        }

        /// <summary>
        /// Navigate the selected item
        /// </summary>
        protected void Navigate(int direction)
        {
            // Unlike SelectFirstItem, this also skips separators and hidden items, so arrow keys
            // land only on usable entries.
            if (FindNextView(SelectedItem?.View, direction, v => !v.StateDisabled && !ReferenceEquals(v, this) && v is not MenuSeparatorView && v.Visible, true) is MenuItemView menuItemView)
            {
                SetSelectedItem(menuItemView.MenuItem, PointerKind.None);
            }
        }

        private class ThemeData
        {
            public IDrawable Background;
        }


        protected override void OnHostAttached()
        {
            // The menu is attached before the base call, so item views exist by the time the base
            // attach handling runs.
            AttachMenu();
            base.OnHostAttached();
        }


        protected override void OnHostDetached()
        {
            // Detach runs while the host is still attached; after the base call IsHostAttached
            // would make DetachMenu do nothing.
            DetachMenu();
            base.OnHostDetached();
        }


        private static View CreateViewForItem(MenuBase item)
        {
            if (item is MenuSeparator)
                return new MenuSeparatorView(item);
            else
                return new MenuItemView(item);
        }


        /// <summary>
        /// Process keyboard mnemonics in the menu
        /// </summary>
        /// <param name="key"></param>
        protected void HandleMnemonicKey(Key key)
        {
            // Only keys that carry characters can match a mnemonic; the first character is
            // upper-cased before comparison.
            if (key.IsCharacters)
            {
                // Find the next menu item that matches the pressed char
                var match = SubViews.Where(x => !x.StateDisabled && x.GetMnemonic() == char.ToUpper(key.Characters[0])).ToList();
                if (match.Count == 0)
                    return;

                // With several items sharing a mnemonic, each press moves the selection to the
                // next match instead of invoking.
                if (match.Count > 1)
                {
                    // More than one match, cycle the options

                    // Are we currently highlighting one of the items we're cycling...
                    int i = match.IndexOf(SelectedItemView) + 1;

                    if (i >= match.Count)
                        i = 0;

                    if (match[i] is MenuItemView menuItem)
                    {
                        key.Cancel();
                        SetSelectedItem(menuItem.MenuItem, PointerKind.None);
                    }
                }
                else
                {
                    // Single match, trigger it...
                    var view = match[0];
                    if (view != null)
                    {
                        // The key is cancelled only when a match is acted on, so unmatched keys
                        // keep propagating.
                        key.Cancel();
                        (view as MenuItemView)?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the containing popup toolbar window (if there is one)
        /// </summary>
        protected ITrackablePopupWindow ParentMenuBar
        {
            get
            {
                // Walks up the popup owner chain and returns the first owner that is a
                // MenuBarView, or null if none is found.
                for (var popup = ContainingWindow as ITrackablePopupWindow;
                    popup != null;
                    popup = popup.Owner)
                {
                    if (popup is MenuBarView)
                        return popup;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the containing popup window (if there is one)
        /// </summary>
        protected ITrackablePopupWindow ParentPopup
        {
            get
            {
                var popupWindow = ContainingWindow as ITrackablePopupWindow;
                // Only the immediate owner is checked, and only when it is a PopupWindow.
                return (popupWindow?.Owner is PopupWindow) ? popupWindow.Owner : null;
            }
        }

        void IMenuSite.OnTitleChanged(MenuBase item)
        {
            ((MenuItemView)item.View).InvalidateText();
        }

        void IMenuSite.OnHiddenChanged(MenuBase item)
        {
            item.View.Gone = item.Hidden;
        }

        void IMenuSite.OnSpecialItemChanged(MenuBase item)
        {
        }

        void IMenuSite.OnEnabledChanged(MenuItem item)
        {
            item.View.StateInactive = !item.Enabled;
        }

        void IMenuSite.OnCheckedChanged(MenuItem item)
        {
            item.View.StateChecked = item.Checked;
        }

        void IMenuSite.OnShortcutChanged(MenuItem item)
        {
            ((MenuItemView)item.View).InvalidateText();
        }

        void IMenuSite.OnItemInserted(int position, MenuBase item)
        {
            // The position is the index in Menu.Items, which matches the SubViews index because
            // AttachMenu builds views in item order.
            SubViews.Insert(position, CreateViewForItem(item));
        }

        void IMenuSite.OnItemRemoved(int position, MenuBase item)
        {
            SubViews.RemoveAt(position);
        }
    }
}
