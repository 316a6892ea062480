using System;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// A bar of tabs: the tab buttons stand in the center container (the left and right
    /// containers hold other controls), one of them selected at a time
    /// </summary>
    /// <remarks>
    /// Each tab button names the view it stands for (its ContentView); the panel holding the bar
    /// shows the selected tab's view.
    /// </remarks>
    public class TabBar : BarLayout
    {
        public TabBar()
        {
            ThemeClass = "TabBar";
        }

        /// <summary>
        /// A tab: a button standing for a content view; clicking it selects it
        /// </summary>
        public class Button : Topten.GuiKit.Button
        {
            public Button(string title, View contentView)
                : base(title)
            {
                ThemeClass = "TabBar.Tab";
                ContentView = contentView;
            }

            /// <summary>
            /// The view this tab stands for
            /// </summary>
            public View ContentView { get; }

            public override void OnClick()
            {
                SuperviewOfType<TabBar>()?.SetSelectedTab(this, true);
                base.OnClick();
            }
        }

        /// <summary>
        /// The bar's eject button
        /// </summary>
        public class EjectButton : Topten.GuiKit.Button
        {
            public EjectButton()
            {
                ThemeClass = "TabBar.EjectButton";
            }
        }

        /// <summary>
        /// The tabs, in order
        /// </summary>
        public IEnumerable<Button> Tabs => CenterContainer?.SubViews.OfType<Button>() ?? Enumerable.Empty<Button>();

        Button _selectedTab;

        /// <summary>
        /// The selected tab (null for none)
        /// </summary>
        public Button SelectedTab
        {
            get => _selectedTab;
            set => SetSelectedTab(value, false);
        }

        /// <summary>
        /// The index of the selected tab among the tabs (-1 for none)
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTab == null ? -1 : Tabs.ToList().IndexOf(_selectedTab);
            set => SetSelectedTab(value < 0 ? null : Tabs.ElementAtOrDefault(value), false);
        }

        /// <summary>
        /// Selects a tab (showing it checked); focusContent also gives its content view the focus
        /// </summary>
        public void SetSelectedTab(Button tab, bool focusContent)
        {
            if (tab != _selectedTab)
            {
                if (_selectedTab != null)
                    _selectedTab.StateChecked = false;
                _selectedTab = tab;
                if (_selectedTab != null)
                    _selectedTab.StateChecked = true;

                SelectedTabChanged?.Invoke(_selectedTab, SelectedTabIndex);
            }

            if (focusContent)
                _selectedTab?.ContentView?.TakeFocus(true);
        }

        /// <summary>
        /// The first tab standing for a view of a type
        /// </summary>
        public Button FindTabOfType<T>()
        {
            return Tabs.FirstOrDefault(x => x.ContentView is T);
        }

        /// <summary>
        /// Raised when the selected tab changes, with the tab and its index
        /// </summary>
        public event Action<Button, int> SelectedTabChanged;

        /// <summary>
        /// Raised when the bar itself (not a control on it) is double clicked
        /// </summary>
        public event Action DoubleClick;

        protected override void OnTouch(Touch touch)
        {
            if (touch.IsPrimary && touch.State == TouchState.Down && touch.TapCount == 2 && touch.TargetView == this)
            {
                DoubleClick?.Invoke();
                return;
            }
            base.OnTouch(touch);
        }

        public override string OnGetClassName() => "TabBar";
    }
}
