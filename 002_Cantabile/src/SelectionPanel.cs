/*
 * Lays out a header bar holding a horizontally scrolling row of item buttons (pills) and a
 * trailing add button, with the selected item's content view appended beneath it as the panel's
 * second child. _Items and the pill row's children are kept parallel by index, which pill lookup,
 * reordering and removal all depend on. SelectItem swaps the checked pill, the content view and
 * the item's optional header widget, between the OnSelectionChanging and OnSelectionChanged hooks.
 * Items get OnMessage(this) when added and OnMessage(null) when detached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

/// <summary>
/// A row of item buttons with a details view for the selected item
/// </summary>
public class SelectionPanel : LinearLayout
{
    public SelectionPanel() : base(Orientation.Vertical)
    {
        ThemeClass = "listbox";
        Padding = new EdgeInsets(0, 2, 0, 0);

        // Outer box
        InitSubViews = new View[]
        {
            _EmptyListFiller = new LinearLayout(Orientation.Horizontal)
            {
                ThemeClass = "arrangelist-listbox",
                Width = AutoSize.FillParent,
                Height = 30,
                InitSubViews = new View[]
                {
                    new ScrollView()
                    {
                        HorizontalScrollBarStyle = ScrollBarStyle.Automatic,
                        VerticalScrollBarStyle = ScrollBarStyle.None,
                        HorizontalMouseWheel = true,
                        MinWidth = 0,
                        UseMinSizeAsContentSize = true,
                        ShouldClip = true,
                        ContentView = _Panel = new LinearLayout(Orientation.Horizontal)
                        {
                            Width = AutoSize.FillParent,
                            Height = AutoSize.FillParent,
                            UseFrameForContentSize = false,
                        },
                    },
                    new Button(string.Empty)
                    {
                        Id = "addbutton",
                        ThemeClass = "toolbutton",
                        Height = AutoSize.FillParent,
                        Click = Button_Click,
                    },
                },
            }
        };

        TakesFocus = true;
    }

    public bool IsHeaderShown()
    {
        // SubViews[0] is the header bar built above; a selected item's content view follows it at
        // index 1.
        return !SubViews[0].Gone;
    }

    public void SetHeaderShown(bool bVisible)
    {
        SubViews[0].Gone = !bVisible;
    }

    public bool IsDetailsShown()
    {
        // The last child of the header bar is the add button: header widgets are inserted before
        // it in SelectItem, so it stays last.
        return !_EmptyListFiller.SubViews[_EmptyListFiller.SubViews.Count - 1].Gone;
    }

    public void SetDetailsShown(bool bVisible)
    {
        _EmptyListFiller.SubViews[_EmptyListFiller.SubViews.Count - 1].Gone = !bVisible;
    }

    public void SetItemOrder(IEnumerable<IPluginView> itemsInOrder)
    {
        // Re-order the pills
        var pillsByItem = new Dictionary<IPluginView, View>();
        // Pairs each item with the pill at the same index; Dictionary.Add throws on a repeated
        // item, and an item in itemsInOrder that is not in this panel throws KeyNotFoundException
        // when the order is applied.
        for (int i = 0; i < _Items.Count; i++)
        {
            pillsByItem.Add(_Items[i], _Panel.SubViews[i]);
        }
        _Panel.SetSubViewOrder(itemsInOrder.Select(x => pillsByItem[x]));
        _Items = itemsInOrder.ToList();
    }

    public void AddItem(IPluginView item)
    {
        _Items.Add(item);

        // Create the button
        var item_button = item.GetActionButton();
        item_button.Height = AutoSize.FillParent;
        // The pill neither takes focus nor grabs it on click; after selecting, the handler hands
        // focus to the new content view instead.
        item_button.TakesFocus = false;
        item_button.TakesFocusOnClick = false;
        item_button.FireOnInitialClick = true;
        item_button.Click = () =>
        {
            // User clicked, so select it
            SelectItem(item);

            // And reset focus
            _DetailsView?.TakeFocus(true);
        };

        _Panel.SubViews.Add(item_button);

        // Inform item of this panel
        item.OnMessage(this);
    }

    public void RemoveItem(IPluginView item)
    {
        // Unlike MoveItemTo, removal also calls OnActivated on the item after it has been
        // detached.
        DetachItem(item);
        item.OnActivated();
    }

    void DetachItem(IPluginView item)
    {
        // Deselecting must come before removal: SelectItem(null) finds the old pill by the item's
        // index, which would be gone afterwards.
        if (_Selection == item)
        {
            SelectItem(null);
        }

        var i = _Items.IndexOf(item);
        if (i < 0)
        {
            return;
        }
        _Items.RemoveAt(i);
        _Panel.SubViews.RemoveAt(i);

        // Inform item it's no longer in this panel
        item.OnMessage(null);
    }

    public void MoveItemTo(IPluginView item, SelectionPanel destination)
    {
        // Moving within the same panel does nothing; otherwise detaching and re-adding would push
        // the item to the end and drop its selection.
        if (destination == this)
            return;

        // Remove from this panel
        DetachItem(item);

        // Add to destination
        destination.AddItem(item);
    }

    public void SelectItem(IPluginView item)
    {
        // Selecting the current item again, including null when nothing is selected, does nothing
        // and raises no hooks.
        if (_Selection == item)
            return;

        // Cleanup old item
        OnSelectionChanging();

        // Set the style of the old pill
        if (_Selection != null)
        {
            var old_pill = GetPillForItem(_Selection);
            old_pill.StateChecked = false;

            // Remove details
            _TransportWidget?.RemoveFromSuperview();
            // The old content view and header widget are removed and their fields cleared before
            // the new ones are fetched, so at most one of each is attached.
            _DetailsView.RemoveFromSuperview();

            _Selection.Refresh();

            _DetailsView = null;
            _TransportWidget = null;
        }

        // Save the new selection
        _Selection = item;

        // Setup the new part
        if (_Selection != null)
        {
            // Set the style of the new part
            var new_pill = GetPillForItem(_Selection);
            new_pill.StateChecked = true;

            // Add new details view
            _DetailsView = _Selection.GetContentView();
            SubViews.Add(_DetailsView);

            // Create header view
            _TransportWidget = _Selection.GetHeaderView();
            if (_TransportWidget != null)
            {
                _TransportWidget.Height = AutoSize.FillParent;
                // Inserting at Count - 1 places the header widget just before the add button,
                // which must stay last for IsDetailsShown and SetDetailsShown.
                _EmptyListFiller.SubViews.Insert(_EmptyListFiller.SubViews.Count - 1, _TransportWidget);
            }

            // Make sure panel is in the right state
            _DetailsView.TakeFocus(false);
            if (InactiveFocusPresence == Presence.Absent)
                TakeFocus(false);

            new_pill.EnsureVisible();
        }

        OnSelectionChanged();
    }

    public IPluginView GetSelectedItem()
    {
        return _Selection;
    }

    /// <summary>
    /// Returns the view that takes focus when the panel is focused/tabbed to:
    /// the view after the header bar, or the panel itself if there is none.
    /// </summary>
    /// <returns></returns>
    protected override View FindViewToTakeFocus()
    {
        // With no selection the panel has only its header bar, so it takes focus itself.
        if (SubViews.Count <= 1)
            return this;
        return SubViews[1];
    }

    /// <summary>
    /// Called just before the selection changes
    /// </summary>
    protected virtual void OnSelectionChanging()
    {
    }

    /// <summary>
    /// Called just after the selection changes
    /// </summary>
    protected virtual void OnSelectionChanged()
    {
    }

    public int GetSelectedIndex()
    {
        return _Items.IndexOf(_Selection);
    }

    public void SelectIndex(int value)
    {
        // Any out-of-range index falls back to the first item, or clears the selection when the
        // panel is empty; for example index 5 with three items selects index 0.
        if (value < 0 || value >= _Items.Count)
        {
            SelectItem(_Items.Count > 0 ? _Items[0] : null);
            return;
        }
        SelectItem(_Items[value]);
    }

    public IEnumerable<IPluginView> GetItems()
    {
        return _Items;
    }

    /// <summary>
    /// Searchs for the pill that represents a given item
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    Button GetPillForItem(IPluginView item)
    {
        // Relies on the pill at index i matching _Items[i]; returns null for an item not in the
        // panel.
        var i = _Items.IndexOf(item);
        if (i < 0)
            return null;
        return _Panel.SubViews[i] as Button;
    }

    protected override void OnSuperVisibilityChanged()
    {
        // Select first item
        if (IsSuperVisible && _Selection == null && _Items.Count > 0)
        {
            SelectItem(_Items[0]);
        }

        base.OnSuperVisibilityChanged();
    }

    protected override void OnPreviewKey(Key ev)
    {
        if (ev.IsPress && _Items.Count > 1)
        {
            var dir = ev.KeyCode == KeyCode.PageUp ? -1 : ev.KeyCode == KeyCode.PageDown ? 1 : 0;
            if (dir != 0 && ev.Modifiers.HasFlag(KeyModifier.Control) && !ev.Modifiers.HasFlag(KeyModifier.Shift))
            {
                // Adding _Items.Count before the modulo keeps the index non-negative: with three
                // items and index 0 selected, Ctrl+PageUp gives (0 - 1 + 3) % 3 = 2, the last
                // item; with no selection (-1), PageDown gives 0 and PageUp gives 1.
                SelectIndex((GetSelectedIndex() + dir + _Items.Count) % _Items.Count);
                return;
            }
        }

        // Unhandled keys go to the base preview handling.
        base.OnPreviewKey(ev);
    }

    void Button_Click()
    {
        ActionClicked?.Invoke();
    }

    public Action ActionClicked;

    /// <summary>
    /// Kept parallel with _Panel.SubViews: entry i is the item shown by pill i.
    /// </summary>
    List<IPluginView> _Items = new List<IPluginView>();
    LinearLayout _Panel;
    /// <summary>
    /// The header bar holding the pill scroller, any header widget of the selected item, and the
    /// add button last; it is also SubViews[0].
    /// </summary>
    LinearLayout _EmptyListFiller;
    IPluginView _Selection;

    /// <summary>
    /// Content and header views of the current selection, both null when nothing is selected;
    /// _TransportWidget is also null when the item supplies no header view.
    /// </summary>
    View _DetailsView;
    View _TransportWidget;

    /// <summary>
    /// A custom button for a pill that shows an icon button
    /// while the mouse is over it.
    /// </summary>
    public class HoverIconButton : Button
    {
        public HoverIconButton(string str) : base(str)
        {
            ThemeClass = "arrangelist-pillbutton";
            InvalidateLayoutOnTextChange = true;

            Width = AutoSize.WrapContent;
            MinWidth = null;

            InvalidateLayoutOnTextChange = true;
        }

        public bool HasIcon()
        {
            return _ArrowsPanel != null;
        }

        public void SetHasIcon(bool bShow)
        {
            if (HasIcon() == bShow)
                return;

            if (bShow)
            {
                _ArrowsPanel = new Button(string.Empty)
                {
                    ThemeClass = "arrangelist-pillarrows",
                    Width = 20,
                    Height = 22,
                    TakesFocus = false,
                    Visible = false,
                    Click = () => IconClicked?.Invoke(),
                };
                // Right padding of 15 leaves room at the button's end for the icon button, which
                // starts hidden until the mouse is over the pill.
                Padding = new EdgeInsets(0, 0, 15, 0);
                SubViews.Add(_ArrowsPanel);
            }
            else
            {
                Padding = EdgeInsets.Zero;
                _ArrowsPanel.RemoveFromSuperview();
                _ArrowsPanel = null;
            }
        }

        protected override void OnLayoutSubviews()
        {
            // Position the icon button
            if (_ArrowsPanel != null)
            {
                var rcBounds = VisibleBoundsPixels;
                // Places the icon button against the right edge: at 1x scaling with a
                // 100-pixel-wide pill and Width 20, nWidth is 21 and Left becomes 79.
                var nWidth = DpiContent.ToPixels(_ArrowsPanel.Width + 1);
                rcBounds.Left = rcBounds.Width - nWidth;
                rcBounds.Width = nWidth;
                _ArrowsPanel.FramePixels = rcBounds;
            }

            base.OnLayoutSubviews();
        }

        protected override void OnMousePresenceChanged()
        {
            if (_ArrowsPanel != null)
                _ArrowsPanel.Visible = MousePresence != Presence.Absent;
            base.OnMousePresenceChanged();
        }

        public Action IconClicked;

        Button _ArrowsPanel;
    }
}
