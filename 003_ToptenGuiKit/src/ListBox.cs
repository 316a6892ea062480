/*
 * Shows a list of T items in a scrolling virtual list, with optional column headers, check marks,
 * images, bold text and indents, all supplied through delegates the caller sets. An observable
 * item collection passes each insert, removal, move and replace to the virtual list. The virtual
 * list then calls back through the provider interface for the item count and for a row view at
 * each index. Without column headers each row is one text cell; with headers each row holds one
 * cell per column, sized from the header widths. The selection setters record the selected indices
 * before a change and compare them afterwards, so SelectionChanged fires only when the selection
 * really differs.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// A list of objects
    /// </summary>
    public class ListBox<T> : BorderFrame, IVirtualListProvider, Utils.TypeCharSelection.ISite
    {
        /// <summary>
        /// Starts with default theme values so that UpdateItemHeight can work in the constructor
        /// before OnLoadTheme replaces this object with the theme class data.
        /// </summary>
        ThemeData _themeData = new ThemeData();

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        public ListBox()
        {
            ThemeClass = "ListBox";
            TakesFocus = true;
            TabStop = true;

            // Setup item collection
            bool selectionDeleted = false;
            // These handlers use _vlist, which is created further down; this works only because
            // they run on later collection changes, not during construction. The captured
            // selectionDeleted flag is reset when a batch starts and is checked only in
            // onLeaveBatch.
            _items.onItemAdded = (index, item) => { _vlist.InsertItem(index); };
            _items.onItemRemoved = (index, item) =>
            {
                // Selection is read before DeleteItem, while the index still refers to the item
                // being removed.
                if (_vlist.IsItemSelected(index))
                    selectionDeleted = true;
                _vlist.DeleteItem(index);
            };
            _items.onItemMoved = (from, to) =>
            {
                _vlist.MoveItem(from, to);
                // A move always counts as a selection change, because the indices of selected
                // items can shift even when no selected item leaves the list.
                selectionDeleted = true;
            };
            _items.onItemReplaced = (index, item) =>
            { 
                _vlist.ReloadItem(index); 
            };
            _items.onEnterBatch = () =>
            {
                _vlist.StartUpdates();
                // Clearing the flag here means only removals and moves inside this batch decide
                // whether onLeaveBatch raises a selection change.
                selectionDeleted = false;
            };
            _items.onLeaveBatch = () =>
            {
                _vlist.EndUpdates();
                // At most one selection notification per batch, and only if a selected item was
                // removed or any item moved.
                if (selectionDeleted)
                    OnSelectionChanged();
            };

            // Add virtual list & scroll view
            _vlist = new ListBoxVirtualList(this)
            {
                Provider = this,
            };

            // Selection events from the virtual list go through OnSelectionChanged, which drops
            // them while no host is attached.
            _vlist.SelectionChanged += OnSelectionChanged;
            // The inner virtual list and scroll view are hidden from automation;
            // AutomationListBox, created for this control, is the peer that describes the list.
            _vlist.AutomationVisibility = AutomationVisibility.Collapsed;

            SubViews.Add(_scrollView = new ScrollView()
            {
                ContentView = _vlist,
                AutomationVisibility = AutomationVisibility.Collapsed,
            });

            // Get it to update the column header scroll offset
            _scrollView.Scrolled = () =>
            {
                // The headers are not inside the scroll view, so each scroll shifts them by the
                // horizontal scrollbar position. For example, position 40 gives ContentOffset
                // (-40, 0), which keeps the headers lined up with the cells.
                if (_columnHeaders != null)
                {
                    _columnHeaders.ContentOffset = new Vector(-_scrollView.HorizontalScrollbar.Position, 0);
                }
            };

            // Sets the layout's fixed row height from the default theme data; OnLoadTheme and the
            // ImageSize setter recompute it later.
            UpdateItemHeight();

        }

        /// <summary>
        /// Do something when a gestured selection has finished
        /// </summary>
        protected virtual void OnGestureSelectionFinished(Gesture gesture)
        {

        }

        /// <summary>
        /// The items in the list
        /// </summary>
        public IListEx<T> Items
        {
            // Returns the observable collection itself, so edits made through it reach the virtual
            // list via the callbacks wired in the constructor.
            get { return _items; }
        }

        /// <summary>
        /// Bulk load items
        /// </summary>
        public IEnumerable<T> LoadItems
        {
            set
            {
                // Clearing and refilling inside one batch gives the virtual list a single
                // StartUpdates/EndUpdates pair. A null value simply leaves the list empty.
                using (_items.UpdateBatch())
                {
                    _items.Clear();
                    if (value != null)
                        _items.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Format an item to display in the list
        /// </summary>
        public Func<T, string> FormatItem;

        protected virtual string OnFormatItem(T item)
        {
            if (FormatItem != null)
                return FormatItem(item);
            return item.ToString();
        }

        /// <summary>
        /// Format a sub item to display in the list
        /// </summary>
        public Func<T, int, string> FormatSubItem;

        /// <summary>
        /// Without FormatSubItem, column 0 falls back to OnFormatItem and every other column gets
        /// null text, so only the first column shows anything.
        /// </summary>
        protected virtual string OnFormatSubItem(T item, int subItem)
        {
            if (FormatSubItem!=null)
                return FormatSubItem(item, subItem);
            if (subItem == 0)
                return OnFormatItem(item);
            return null;
        }


        /// <summary>
        /// Get whether an item should be displayed bold in the list
        /// </summary>
        public Func<T, bool> GetItemBold;

        protected virtual bool OnGetItemBold(T item)
        {
            // Without a delegate, no item is bold.
            return GetItemBold?.Invoke(item) ?? false;
        }

        /// <summary>
        /// Get the indent of an item.
        /// </summary>
        public Func<T, double> GetItemIndent;

        protected virtual double OnGetItemIndent(T item)
        {
            // The returned indent is added to the left padding of the first-column cell and shifts
            // its check mark; 0 when no delegate is set.
            return GetItemIndent?.Invoke(item) ?? 0;
        }

        /// <summary>
        /// Get the visibility of an item's check mark
        /// </summary>
        public Func<T, Visibility> GetItemCheckVisibility;

        protected virtual Visibility OnGetItemCheckVisibility(T item)
        {
            // Precedence: the explicit visibility delegate wins; otherwise the check is Visible
            // only when both GetItemCheck and SetItemCheck are set, and Gone otherwise. Gone also
            // drops the check-mark padding in ValueCell.Init.
            if (GetItemCheckVisibility != null)
                return GetItemCheckVisibility(item);
            if (GetItemCheck != null && SetItemCheck!=null)
                return Visibility.Visible;
            return Visibility.Gone;
        }

        /// <summary>
        /// Send a key to the listbox.
        /// </summary>
        public override bool SendKey(Key key)
        {
            // Keys go straight to the inner virtual list, which owns the current item and the
            // selection.
            return _vlist.SendKey(key);
        }


        /// <summary>
        /// Get whether an item is checked
        /// </summary>
        public Func<T, bool> GetItemCheck;

        protected virtual bool OnGetItemCheck(T item)
        {
            // Has no fallback, so GetItemCheck must be set before any path reads a check state.
            return GetItemCheck(item);
        }

        /// <summary>
        /// Set an item's check mark state
        /// </summary>
        public Action<T, bool> SetItemCheck;

        protected virtual void OnSetItemCheck(T item, bool check)
        {
            // Has no fallback, so SetItemCheck must be set before any path changes a check state.
            SetItemCheck(item, check);
        }

        /// <summary>
        /// Get / set the current column headers
        /// </summary>
        public IEnumerable<ColumnHeaders.Column> Columns
        {
            get
            {
                return _columnHeaders?.Columns;
            }

            set
            {
                // There are three cases. A non-null value with existing headers only
                // re-initialises the columns. Null removes any existing headers and restores the
                // automatic content width. A non-null value with no headers creates them, wires
                // their callbacks and adds them as a subview.
                if (value != null && _columnHeaders!=null)
                {
                    _columnHeaders.InitColumns = value;
                }
                else if (value == null)
                {
                    if (_columnHeaders != null)
                    {
                        _columnHeaders.RemoveFromSuperview();
                        // Clearing the callbacks stops the detached header object from calling
                        // back into this list.
                        _columnHeaders.ColumnLayoutChanged = null;
                        _columnHeaders.ColumnsChanged = null;
                        _columnHeaders.ColumnClicked = null;
                        _columnHeaders = null;
                        InvalidateLayout();
                        UpdateContentWidth();
                    }
                }
                else
                {
                    _columnHeaders = new ColumnHeaders();
                    _columnHeaders.InitColumns = value;

                    _columnHeaders.ColumnLayoutChanged = () =>
                    {
                        // A width change only needs the realized rows to lay out again, because
                        // MultiValueRow places its cells from the current column widths.
                        UpdateContentWidth();
                        foreach (var vi in _vlist.GetActiveViews())
                            vi.View.InvalidateLayout();
                    };

                    _columnHeaders.ColumnsChanged = () =>
                    {
                        UpdateContentWidth();
                        // Changing the column set changes how many cells each row holds, so the
                        // rows are rebuilt rather than just laid out again.
                        _vlist.ReloadItems();
                    };

                    _columnHeaders.ColumnClicked = col =>
                    {
                        OnColumnClicked(col);
                        // Focus returns to the list after a header click.
                        TakeFocus(true);
                    };

                    SubViews.Add(_columnHeaders);
                    InvalidateLayout();
                    UpdateContentWidth();
                }

                // Rows always reload, because GetItemView picks ValueCell or MultiValueRow
                // depending on whether headers exist.
                _vlist.ReloadItems();
            }
        }

        /// <summary>
        /// Action to handle a column header being clicked
        /// </summary>
        public Action<int> ColumnClicked;

        /// <summary>
        /// Handler for column header click
        /// </summary>
        protected virtual void OnColumnClicked(int column)
        {
            ColumnClicked?.Invoke(column);
        }
        

        /// <summary>
        /// Get/set the column widths by key if column headers enabled
        /// </summary>
        public Dictionary<string, double> ColumnWidthsByKey
        {
            get
            {
                // This and the column-width and sort-indicator members below throw whenever column
                // headers are not enabled.
                if (_columnHeaders == null)
                    throw new InvalidOperationException("Column headers not enabled");
                return _columnHeaders.ColumnWidthsByKey;
            }

            set
            {
                if (_columnHeaders == null)
                    throw new InvalidOperationException("Column headers not enabled");
                _columnHeaders.ColumnWidthsByKey = value;
            }
        }

        /// <summary>
        /// Get/set the column widths by position if column headers enabled
        /// </summary>
        public Dictionary<int, double> ColumnWidthsByPosition
        {
            get
            {
                if (_columnHeaders == null)
                    throw new InvalidOperationException("Column headers not enabled");
                return _columnHeaders.ColumnWidthsByPosition;
            }

            set
            {
                if (_columnHeaders == null)
                    throw new InvalidOperationException("Column headers not enabled");
                _columnHeaders.ColumnWidthsByPosition = value;
            }
        }

        /// <summary>
        /// Set the column sort indicator if column headers enabled
        /// </summary>
        public void SetSortIndicator(int column, SortIndicator indicator)
        {
            if (_columnHeaders == null)
                throw new InvalidOperationException("Column headers not enabled");
            _columnHeaders.SetSortIndicator(column, indicator);
        }

        /// <summary>
        /// Get the sort indicator if column headers enabled
        /// </summary>
        public bool GetSortIndicator(out int column, out SortIndicator indicator)
        {
            if (_columnHeaders == null)
                throw new InvalidOperationException("Column headers not enabled");
            return _columnHeaders.GetSortIndicator(out column, out indicator);
        }

        /// <summary>
        /// Image size
        /// </summary>
        /// <value>
        /// The size of the image.
        /// </value>
        public Size ImageSize
        {
            get
            {
                return _imageSize;
            }

            set
            {
                // Row height depends on the image height (see ItemHeight) and the text padding
                // depends on the image width, so both are recomputed and every row reloads.
                if (_imageSize != value)
                {
                    _imageSize = value;
                    UpdateItemHeight();
                    _vlist.ReloadItems();
                }
            }
        }

        /// <summary>
        /// Get the visibility of an item's icon
        /// </summary>
        public Func<T, Visibility> GetItemImageVisibility;

        protected virtual Visibility OnGetItemImageVisibility(T item)
        {
            // An empty ImageSize hides images for every item, whatever GetItemImageVisibility
            // would return.
            if (ImageSize == Size.Empty)
                return Visibility.Gone;

            if (GetItemImageVisibility != null)
                return GetItemImageVisibility(item);

            if (ImageSize != Size.Empty)
                return Visibility.Visible;

            return Visibility.Gone;
        }

        /// <summary>
        /// Get an item's icon
        /// </summary>
        public Func<T, IDrawable> GetItemImage;

        protected virtual IDrawable OnGetItemImage(T item)
        {
            // With no delegate this returns null; ValueCell then draws nothing but still reserves
            // the image slot whenever visibility is not Gone.
            if (GetItemImage != null)
                return GetItemImage(item);
            return null;
        }

        /// <summary>
        /// Menu provide function
        /// </summary>
        public Func<Menu> ProvideContextMenu;

        /// <summary>
        /// Make sure the specified index is visible, scrolling the list if necessary 
        /// </summary>
        public void EnsureIndexVisible(int index)
        {
            _vlist.EnsureItemVisible(index, 0);
        }

        /// <summary>
        /// Select/deselect all items
        /// </summary>
        public void SelectAll(bool select)
        {
            _vlist.SelectAll(select);
        }

        /// <summary>
        /// Check/uncheck all items
        /// </summary>
        public void CheckAll(bool check)
        {
            // Each index goes through UpdateItemCheck, which skips items already in the requested
            // state.
            for (int i=0; i<_items.Count; i++)
            {
                UpdateItemCheck(i, check);
            }
        }

        /// <summary>
        /// Update the check mark of an item
        /// </summary>

        public void UpdateItemCheck(int index, bool check)
        {
            var item = _items[index];
            // Comparing first means SetItemCheck is called only on a real change.
            if (OnGetItemCheck(item)==check)
                return;
            OnSetItemCheck(item, check);

            // Only a realized row view is updated: a plain ValueCell, or the first cell of a
            // MultiValueRow. A null result matches no case. Rows that are not realized pick up the
            // new state from Init when they are next shown.
            var subView = _vlist.FindActiveItem<View>(index);
            switch (subView)
            {
                case ValueCell vc:
                    vc.UpdateItemCheck(check);
                    break;

                case MultiValueRow mvr:
                    mvr.UpdateItemCheck(check);
                    break;
            }
        }

        /// <summary>
        /// The index of the item with the focus rectangle (highlighted)
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return _vlist.CurrentItem;
            }

            set
            {
                // Records the old selection first. Multi-select lists move with SelectMode.Select
                // and single-select lists with SelectMode.Default; the virtual list decides what
                // each mode does to the existing selection.
                StartSelectionChange();
                _vlist.MoveCurrentItem(value, MultiSelect ? SelectMode.Select : SelectMode.Default);
                EndSelectionChange();
            }
        }

        /// <summary>
        /// Whether to allow multiple selection
        /// </summary>
        public bool MultiSelect
        {
            get
            {
                return _vlist.MultiSelect;
            }

            set
            {
                _vlist.MultiSelect = value;
            }
        }

        /// <summary>
        /// The number of selected items
        /// </summary>
        public int SelectedCount
        {
            get
            {
                return _vlist.SelectedCount;
            }
        }

        /// <summary>
        /// The indices of all selected items
        /// </summary>
        public int[] SelectedIndices
        {
            get
            {
                return _vlist.SelectedItems.ToArray();
            }

            set
            {
                StartSelectionChange();
                _vlist.SetSelectedItems(value, false);
                EndSelectionChange();
            }
        }

        /// <summary>
        /// The current item in the list that has the focus rectangle
        /// </summary>
        public T CurrentItem
        {
            get
            {
                var idx = CurrentIndex;
                // A negative current index (no current item) yields default(T).
                return idx >= 0 ? Items[idx] : default(T);
            }

            set
            {
                // An item not in the list gives -1, which is passed to CurrentIndex unchanged.
                var idx = Items.IndexOf(value);
                CurrentIndex = idx;
            }
        }


        /// <summary>
        /// The selected items
        /// </summary>
        public IEnumerable<T> SelectedItems
        {
            get
            {
                // The indices are captured when this getter runs, but items are looked up only
                // when the result is enumerated, so changes to Items in between can shift what
                // comes back.
                return SelectedIndices.Select(x => Items[x]);
            }

            set
            {
                // Items that are not found map to -1 in the index array passed to the setter.
                SelectedIndices = value.Select(x => Items.IndexOf(x)).ToArray();
            }
        }


        private void CheckSingleSelect()
        {
            if (MultiSelect)
                throw new InvalidOperationException("Operation not supported on multi-select listbox");
        }

        /// <summary>
        /// The currently selected index in a single-select list box (returns -1 if nothing is selected)
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Returns an index only when exactly one item is selected and it is the current
                // item. Two selected items, or one selected item that is not current, both give
                // -1. It does not check for a single-select list.
                return SelectedCount == 1 && GetIndexSelected(CurrentIndex) ? CurrentIndex : -1;
            }

            set
            {
                StartSelectionChange();
                // Always moves with SelectMode.Default, even when MultiSelect is on.
                _vlist.MoveCurrentItem(value, SelectMode.Default);
                EndSelectionChange();
            }
        }

        /// <summary>
        /// The currently selected item in a single-select list box (returns default(T) if nothing is selected)
        /// </summary>
        public T SelectedItem
        {
            get
            {
                // Uses the same rule as SelectedIndex: one selected item that is also current,
                // otherwise default(T).
                return SelectedCount == 1 && GetIndexSelected(CurrentIndex) ? CurrentItem : default(T);
            }

            set
            {
                SelectedIndex = Items.IndexOf(value);
            }
        }

        /// <summary>
        /// Update and item in the list
        /// </summary>
        /// <param name="item">The item to be updated</param>
        public void UpdateItem(T item)
        {
            // An item that is not found gives index -1, which is passed to ReloadItem unchanged.
            UpdateItemAt(_items.IndexOf(item));
        }

        /// <summary>
        /// Update an item at a specific index
        /// </summary>
        /// <param name="index">The index of the item to update</param>
        public void UpdateItemAt(int index)
        {
            _vlist.ReloadItem(index);
        }

        /// <summary>
        /// Update every item in the list
        /// </summary>
        public void UpdateAllItems()
        {
            _vlist.ReloadItems();
        }

        /// <summary>
        /// Get whether an item is selected.
        /// </summary>
        /// <param name="index">The index to return selection state for</param>
        public bool GetIndexSelected(int index)
        {
            return _vlist.IsItemSelected(index);
        }

        /// <summary>
        /// Select / de-select an item
        /// </summary>
        /// <param name="index">Index of the item to be selected</param>
        /// <param name="selected">True to select</param>
        public void SetIndexSelected(int index, bool selected)
        {
            _vlist.SetItemSelected(index, selected);
        }

        /// <summary>
        /// A user callback that is triggered whenever the selection in the list box changes.
        /// </summary>
        public Action SelectionChanged;

        protected virtual void OnSelectionChanged()
        {
            // Selection notifications are dropped while the control is not attached to a host.
            if (!IsHostAttached)
                return;
            SelectionChanged?.Invoke();
        }

        int[] _oldSel;
        private void StartSelectionChange()
        {
            // Each selection setter calls StartSelectionChange and EndSelectionChange as a pair
            // around the virtual list call, with the snapshot held in _oldSel in between.
            _oldSel = SelectedIndices;
        }

        private void EndSelectionChange()
        {
            // When nothing changed, the snapshot is left in _oldSel rather than cleared.
            if (IsSameSel(_oldSel, SelectedIndices))
                return;
            OnSelectionChanged();
            _oldSel = null;
        }

        static bool IsSameSel(int[] a, int[] b)
        {
            // Compares in order: {1, 2} and {2, 1} count as different, and two null arrays count
            // as equal.
            if (a == null && b == null)
                return true;
            if (a == null || b == null)
                return false;
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i])
                    return false;
            return true;
        }


        /// <summary>
        /// A user callback that is triggered whenever the list box is double-clicked / double-triggered
        /// </summary>
        public Action DoubleClick;

        protected virtual void OnDoubleClick()
        {
            DoubleClick?.Invoke();
        }

        /// <summary>
        /// A no-op; the list is already held in _vlist.
        /// </summary>
        void IVirtualListProvider.SetList(VirtualList list)
        {
            
        }

        int IVirtualListProvider.GetItemCount()
        {
            // The count comes straight from _items, which the collection callbacks keep in step
            // with the virtual list's inserts and deletes.
            return _items.Count;
        }

        View IVirtualListProvider.GetItemView(int item)
        {
            // The row type depends on whether column headers exist. Reused views from the virtual
            // list are re-initialised for the new index; a new view is made only when none can be
            // reused.
            if (_columnHeaders == null)
            {
                var row = _vlist.GetReusableView<ValueCell>();
                if (row == null)
                    row = new ValueCell();
                row.Init(this, item, 0, false);
                return row;
            }
            else
            {
                var row = _vlist.GetReusableView<MultiValueRow>();
                if (row == null)
                    row = new MultiValueRow();
                row.Init(this, item);
                return row;
            }
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            // Automation text for a row is its first-column text.
            return OnFormatSubItem(_items[item], 0);
        }

        Size IVirtualListProvider.GetItemSize(int item)
        {
            // Rows use the layout's fixed item height (see UpdateItemHeight), so no per-item size
            // is provided; this throws instead.
            throw new InvalidOperationException();
        }

        bool IVirtualListProvider.IsHeaderItem(int index)
        {
            return false;
        }


        protected override void OnLayoutSubviews()
        {
            // Visible headers take their preferred height at the top, and the scroll view gets the
            // rest. For example, a 200-pixel client area with 24-pixel headers puts the scroll
            // view at top 24 with height 176.
            var clientRect = GetClientRectPixels();
            if (_columnHeaders!=null && _columnHeaders.Visible)
            {
                var ctrackRect = clientRect;
                ctrackRect.Height = _columnHeaders.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue).Height;
                _columnHeaders.Layout(ctrackRect, Gravity.Left | Gravity.Top);
                clientRect.Top += ctrackRect.Height;
                clientRect.Height -= ctrackRect.Height;
            }
            _scrollView.Layout(clientRect, Gravity.Left | Gravity.Top);
        }

        protected override void OnGeometryChanged(GeometryFlag flags)
        {
            // Any geometry change lays out the headers and scroll view again.
            InvalidateLayout();
        }

        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? point)
        {
            // Without a menu from ProvideContextMenu, the base handler deals with the request.
            var menu = ProvideContextMenu?.Invoke();
            if (menu == null)
            {
                base.OnContextMenu(pointerKind, subView, point);
                return;
            }

            if (!point.HasValue)
            {
                // With no pointer position, the anchor is the current item if it is selected, else
                // the first selected item, else the current item. The point is 30 units in from
                // the left at that row's vertical centre.
                var x = -1;
                if (_vlist.CurrentItem>=0 && _vlist.IsItemSelected(_vlist.CurrentItem))
                {
                    x = _vlist.CurrentItem;
                }
                else if (_vlist.SelectedItems.Any())
                    x = _vlist.SelectedItems.First();
                else if (_vlist.CurrentItem >= 0)
                    x = _vlist.CurrentItem;

                if (x >= 0)
                {
                    point = _vlist.ConvertCoordsTo(this, new Vector(30, _vlist.GetItemRect(x).Center.Y));
                }
                else
                {
                    point = VisibleBounds.TopLeft + new Vector(5, 5);
                }

                // If the anchor row is scrolled out of view, the menu falls back to near the
                // top-left corner.
                if (!VisibleBounds.Contains(point.Value))
                {
                    point = VisibleBounds.TopLeft + new Vector(5, 5);
                }
            }

            TrackPopupMenu(menu, point.Value, pointerKind);
        }

        protected override void OnTouch(Touch touch)
        {
            if ((touch.IsPrimary) && touch.State == TouchState.Down && touch.TapCount == 2)
            {
                // A primary double tap is marked cancelled and never reaches the base handler; it
                // only raises DoubleClick.
                touch.Update(TouchState.Cancelled);
                OnDoubleClick();
                return;
            }

            base.OnTouch(touch);
        }

        /// <summary>
        /// A callback to pre-process keys sent to the list
        /// </summary>
        public Func<Key, bool> KeyHandler;

        protected override void OnPreviewKey(Key key)
        {
            // If key handler set, let it have a go...
            if (KeyHandler!=null)
            {
                // A false return ends preview handling here. A true return lets the space handling
                // and the base handler run, unless the handler cancelled the key.
                var processed = KeyHandler(key);
                if (!processed)
                    return;
                if (key.IsCancelled)
                    return;
            }

            // Handle a space keypress
            if (key.IsPress && key.KeyCode == KeyCode.Space && key.Modifiers == KeyModifier.None)
            {
                // Space with no modifiers toggles the check marks of the selected items; if none
                // of them shows a check mark, the key goes on to the base handler.
                if (ToggleSelectedCheckmarks())
                    return;
            }

            base.OnPreviewKey(key);
        }

        protected override void OnKey(Key key)
        {
            // Handle CTRL+A to select all
            if (MultiSelect && key.IsPress && key.Token == ShortcutKey.EncodeToken(KeyModifier.Control, 'A'))
            {
                // Ctrl+A calls the virtual list directly, without the StartSelectionChange and
                // EndSelectionChange pair, so any notification comes only from the virtual list's
                // SelectionChanged event.
                _vlist.SelectAll(true);
                return;
            }

            // Find character matching?
            if (key.IsCharacters && !key.Modifiers.HasFlag(KeyModifier.Alt) && !key.Modifiers.HasFlag(KeyModifier.Control))
            {
                // Type-to-select, for character keys without Alt or Ctrl: the helper is created on
                // first use and given only the first character.
                if (_typeCharSelection == null)
                    _typeCharSelection = new Utils.TypeCharSelection(this);


                int? sel = _typeCharSelection.GetSelection(key.Characters[0]);
                // Null or negative means no match. A match goes through SelectedIndex, which moves
                // with SelectMode.Default even in multi-select.
                if (sel != null && sel.Value >= 0)
                    this.SelectedIndex = sel.Value;

                // Character keys return here whether or not they matched, so they never reach the
                // base handler.
                return;
            }

            base.OnKey(key);
        }

        Utils.TypeCharSelection _typeCharSelection;

        /// <summary>
        /// Loads the theme classes.
        /// </summary>
        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            // The cached bold font is built from the theme font, so it is dropped along with the
            // old theme data before row height and rows are rebuilt.
            _themeData = GetThemeClass<ThemeData>();
            _boldFont = null;
            UpdateItemHeight();
            _vlist.ReloadItems();
        }

        protected override View FindViewToTakeFocus()
        {
            // Focus requests go to the inner virtual list.
            return _vlist;
        }

        protected override AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationListBox(this);
        }

        /// <summary>
        /// Toggle the check marks of the selected items that show one
        /// </summary>
        private bool ToggleSelectedCheckmarks()
        {
            // checkable is a deferred query, so SelectedIndices and check visibility are read
            // again each time it is enumerated.
            var checkable = SelectedIndices.Where(x => OnGetItemCheckVisibility(_items[x]) == Visibility.Visible);
            if (!checkable.Any())
                return false;

            // If any checkable selected item is unchecked, all of them become checked; only when
            // every one is already checked are they all unchecked. For example, one checked and
            // one unchecked item gives check = true.
            bool check = !checkable.All(x => OnGetItemCheck(_items[x]));
            foreach (var index in checkable)
                UpdateItemCheck(index, check);

            return true;
        }

        class ThemeData
        {
            public Font Font = SystemMetrics.DefaultFont;
            /// <summary>
            /// A value of 0 means the row height is computed from the font and image (see
            /// ItemHeight).
            /// </summary>
            public double ItemHeight;
            public EdgeInsets ItemPadding = new EdgeInsets(3, 0, 3, 0);
            /// <summary>
            /// The difference between this Left inset and ItemPadding.Left is the width of the
            /// check-mark hit area in ValueCell.OnTouch.
            /// </summary>
            public EdgeInsets ItemTextPaddingWithCheckmark = new EdgeInsets(21, 0, 3, 0);
            public IDrawable ItemBackground;
            public IColor ItemTextColor;
            public IDrawable ItemCheckMark;
        }

        class ListBoxVirtualList : VirtualList
        {
            ListBox<T> _owner;

            public ListBoxVirtualList(ListBox<T> owner)
            {
                _owner = owner;
            }

            protected override void OnSelectionGestureFinished(Gesture gesture, bool cancelled)
            {
                // Passes finished selection gestures to the owner's virtual hook, whether or not
                // they were cancelled.
                _owner.OnGestureSelectionFinished(gesture);
            }
        }

        class AutomationListBox : AutomationPeerView<ListBox<T>>,
            IAutomationPatternGrid,
            IAutomationPatternTable
        {
            public AutomationListBox(ListBox<T> owner) : base(owner)
            {
            }

            protected override AutomationControlType GetControlType()
            {
                return AutomationControlType.List;
            }

            protected override bool GetIsContent()
            {
                return true;
            }

            protected override bool GetIsControl()
            {
                return true;
            }

            public override AutomationPeer GetPattern(Type itf)
            {
                // The grid and table patterns are offered only while column headers are set;
                // otherwise the list is a plain list.
                if (itf==typeof(IAutomationPatternTable) || itf==typeof(IAutomationPatternGrid))
                {
                    var owner = Owner;
                    if (owner.Columns==null)
                        return null;
                    return this;
                }
                return base.GetPattern(itf);
            }

            public GridLayoutDirection GetLayoutDirection()
            {
                return GridLayoutDirection.AcrossThenDown;
            }

            public int GetColumnCount()
            {
                return Owner.Columns?.Count() ?? 0;
            }

            public int GetRowCount()
            {
                return Owner.Items.Count;
            }

            public AutomationPeer GetItem(int row, int column)
            {
                // Realizes the row, then picks the cell at the column's position among its
                // subviews; this maps to a column only when the row is a MultiValueRow.
                return Owner._vlist.RealizeItem(row).SubViews[column].AutomationPeer;
            }

            public AutomationPeer[] GetColumnHeaders()
            {
                // Returns null when no column headers are set.
                return Owner.Columns?.Select(x => x.AutomationPeer).ToArray();
            }

            public AutomationPeer[] GetRowHeaders()
            {
                return null;
            }
        }


        class ValueCell : TextView
        {
            public ValueCell()
            {
                // Single-line, left-aligned, vertically centred text, with theme styling switched
                // off; Init applies the list's own theme data instead.
                Gravity = Gravity.Left | Gravity.VCenter;
                ThemeClass = "none";
                MaxLines = 1;
            }

            ListBox<T> _owner;
            T _item;
            bool _hasCheck;
            bool _isChecked;
            double _indent;
            IDrawable _image;
            bool _isSubItem;

            /// <summary>
            /// Fills the cell for one item and column. A negative index resets it to a blank,
            /// uncheckable cell. isSubItem is true for every cell inside a MultiValueRow, including
            /// column 0, while subItem is the column number.
            /// </summary>
            public void Init(ListBox<T> owner, int itemIndex, int subItem, bool isSubItem)
            {
                _owner = owner;
                _isSubItem = isSubItem;

                if (itemIndex < 0)
                {
                    Font = owner._themeData.Font;
                    Text = "";
                    _isChecked = false;
                    _hasCheck = false;
                    _item = default(T);
                    _indent = 0;
                    _image = null;
                    return;
                }

                _item = owner.Items[itemIndex];

                // BoldFont is built lazily from the theme font.
                if (owner.OnGetItemBold(_item))
                    Font = owner.BoldFont;
                else
                    Font = owner._themeData.Font;
                Text = owner.OnFormatSubItem(_item, subItem);
                Visibility check = Visibility.Gone;
                // Check marks, indent and images apply only to column 0.
                if (subItem == 0)
                {
                    check = owner.OnGetItemCheckVisibility(_item);
                    if (check == Visibility.Visible)
                    {
                        _isChecked = owner.OnGetItemCheck(_item);
                        _hasCheck = true;
                    }
                    else
                    {
                        _hasCheck = false;
                    }
                }

                _indent = subItem == 0 ? owner.OnGetItemIndent(_item) : 0;

                // For other columns, check stays Gone, so they use plain ItemPadding.
                EdgeInsets padding = check != Visibility.Gone ? owner._themeData.ItemTextPaddingWithCheckmark : owner._themeData.ItemPadding;
                padding.Left += _indent;

                if (subItem == 0)
                {
                    var imageVisibility = owner.OnGetItemImageVisibility(_item);
                    if (imageVisibility != Visibility.Gone)
                        padding.Left += owner.ImageSize.Width + owner._themeData.ItemPadding.Left;
                    _image = imageVisibility == Visibility.Visible ? owner.OnGetItemImage(_item) : null;
                }
                else
                {
                    _image = null;
                }

                Padding = padding;

                // Cells inside a MultiValueRow leave the background to the row.
                if (!isSubItem)
                    Background = owner._themeData.ItemBackground;

                TextColor = owner._themeData.ItemTextColor;
            }

            protected override void OnControlStateChanged(ControlState oldState)
            {
                // Redraws only when the background or text colour drawable reports a different
                // look for the new control state.
                if (Background.DoesNeedRedraw(oldState, ControlState) || TextColor.DoesNeedRedraw(oldState, ControlState))
                {
                    Invalidate();
                }
                base.OnControlStateChanged(oldState);
            }


            protected override void OnDraw(DrawingContext ctx)
            {
                base.OnDraw(ctx);

                // Draw the check mark
                ControlState state = ControlState | (_isChecked ? ControlState.Checked : 0);
                if (_hasCheck)
                {
                    // The check mark sits at ItemPadding.Left plus the indent, inside the gap
                    // between ItemPadding and the wider check-mark padding.
                    var padding = _owner._themeData.ItemPadding;
                    padding.Left += _indent;
                    var r = VisibleBounds.ApplyInsets(padding);
                    ctx.DrawDrawable(_owner._themeData.ItemCheckMark, r, state);
                }

                // Draw the image
                if (_image != null)
                {
                    var imageSize = _owner.ImageSize;
                    var padding = ResolvedPadding;
                    // Subtracts the image width and ItemPadding.Left from the resolved left
                    // padding to find where the image slot starts, then places the image at that
                    // left edge, vertically centred at ImageSize.
                    padding.Left -= _owner._themeData.ItemPadding.Left + imageSize.Width;
                    var r = VisibleBounds.ApplyInsets(padding);
                    ctx.DrawDrawable(_image, r.ApplyGravity(imageSize, Gravity.Left | Gravity.VCenter), state);
                }
            }

            public void UpdateItemCheck(bool check)
            {
                // Changes only the displayed state; callers are responsible for calling
                // SetItemCheck.
                _isChecked = check;
                Invalidate();
            }

            protected override void OnTouch(Touch touch)
            {
                if ((touch.State == TouchState.Down) && touch.IsPrimary && _hasCheck)
                {
                    // Get area of checkbox
                    var padding = _owner._themeData.ItemPadding;
                    padding.Left += _indent;
                    var r = VisibleBounds.ApplyInsets(padding);
                    // The hit area starts at the check mark's left edge and is as wide as the gap
                    // between the two Left insets in ThemeData.
                    r.Width = _owner._themeData.ItemTextPaddingWithCheckmark.Left - _owner._themeData.ItemPadding.Left;

                    // Hit it?
                    if (r.Contains(touch.ViewPoint(this)))
                    {
                        // A hit is cancelled and not passed to the base handler. The cell toggles
                        // its display, then reports the new state through OnSetItemCheck.
                        touch.Update(TouchState.Cancelled);
                        UpdateItemCheck(!_isChecked);
                        _owner.OnSetItemCheck(_item, _isChecked);
                        return;
                    }
                }

                base.OnTouch(touch);
            }

            protected override AutomationPeerView OnCreateAutomationPeer()
            {
                return new ValueAutomationPeer(this);
            }

            class ValueAutomationPeer : AutomationTextView,
                IAutomationPatternValue,
                IAutomationPatternToggle,
                IAutomationPatternGridItem,
                IAutomationPatternTableItem
            {
                public ValueAutomationPeer(ValueCell owner) : base(owner)
                {
                }

                ValueCell Owner => (ValueCell)base.Owner;
                ListBox<T> OwningList => Owner.SuperviewOfType<ListBox<T>>();

                public override AutomationPeer GetPattern(Type itf)
                {
                    if (itf == typeof(IAutomationPatternToggle))
                    {
                        // The toggle pattern exists only for cells that show a check mark.
                        if (!Owner._hasCheck)
                            return null;
                        return this;
                    }

                    if (itf==typeof(IAutomationPatternGridItem) || itf == typeof(IAutomationPatternTableItem))
                    {
                        // Grid and table item patterns are offered only while the owning list has
                        // column headers.
                        if (OwningList.Columns == null)
                            return null;

                        return this;
                    }

                    return base.GetPattern(itf);
                }

                bool? IAutomationPatternToggle.GetToggle()
                {
                    return Owner._isChecked;
                }

                void IAutomationPatternToggle.Toggle()
                {
                    var o = Owner;
                    // Like the touch path, this toggle changes the cell's displayed state and
                    // calls SetItemCheck.
                    if (o.IsInteractive)
                    {
                        o.UpdateItemCheck(!o._isChecked);
                        o._owner.OnSetItemCheck(o._item, o._isChecked);
                    }
                }

                int IAutomationPatternGridItem.GetColumn()
                {
                    var o = Owner;
                    // Cells in a multi-column row report their position among the row's subviews,
                    // or -1 without a superview; single-column cells always report column 0.
                    return o._isSubItem ? o.Superview?.SubViews?.IndexOf(o) ?? -1 : 0;
                }

                int IAutomationPatternGridItem.GetRow()
                {
                    var o = Owner;
                    var owner = o.SuperviewOfType<ListBox<T>>();
                    if (owner == null)
                        return 0;
                    // The row index comes from the virtual list's mapping of realized views, so it
                    // is meaningful only for a realized cell.
                    return owner._vlist.IndexOfView(o);
                }

                int IAutomationPatternGridItem.GetColumnSpan()
                {
                    return 1;
                }

                AutomationPeer IAutomationPatternGridItem.GetContainingGrid()
                {
                    return FindParentWithPattern(typeof(IAutomationPatternGrid));
                }

                int IAutomationPatternGridItem.GetRowSpan()
                {
                    return 1;
                }

                AutomationPeer[] IAutomationPatternTableItem.GetColumnHeaderItems()
                {
                    var owner = Owner.SuperviewOfType<ListBox<T>>();
                    // Looks up the list's table pattern for the header peers and picks the one at
                    // this cell's column.
                    var columnHeaders = (owner.AutomationPeer as IAutomationPatternTable).GetColumnHeaders();
                    if (columnHeaders == null)
                        return null; 
                    var column = ((IAutomationPatternGridItem)this).GetColumn();
                    return new AutomationPeer[] { columnHeaders[column] };
                }

                AutomationPeer[] IAutomationPatternTableItem.GetRowHeaderItems()
                {
                    return null;
                }

                string IAutomationPatternValue.GetValue()
                {
                    return Owner.Text;
                }

                void IAutomationPatternValue.SetValue(string value)
                {
                    // Throws because GetIsReadOnly reports true.
                    throw new InvalidOperationException();
                }

                bool IAutomationPatternValue.GetIsReadOnly()
                {
                    return true;
                }

            }
        }

        class MultiValueRow : View
        {
            public MultiValueRow()
            {
            }

            public void Init(ListBox<T> owner, int itemIndex)
            {
                // Grows or shrinks the reused cell list to match the column count, adding or
                // removing at the end, then re-initialises every cell.
                var columns = owner._columnHeaders.Columns;
                while (SubViews.Count < columns.Count)
                    SubViews.Add(new ValueCell());
                while (SubViews.Count > columns.Count)
                    SubViews[SubViews.Count-1].RemoveFromSuperview();

                for (int i = 0; i < columns.Count; i++)
                {
                    var subView = (ValueCell)SubViews[i];
                    subView.Init(owner, itemIndex, i, true);
                    // Combines the column's TextAlignment, masked to its low three bits, with
                    // VCenter.
                    subView.Gravity = (Gravity)((int)(columns[i].TextAlignment) & 7 | (int)Gravity.VCenter);
                }

                // The row draws the item background, since its cells are initialised as sub-items
                // and skip it.
                Background = owner._themeData.ItemBackground;
            }

            public void UpdateItemCheck(bool check)
            {
                // Only the first cell carries the check mark.
                if (SubViews.Count == 0)
                    return;
                if (SubViews[0] is ValueCell vc)
                    vc.UpdateItemCheck(check);
            }

            protected override void OnLayoutSubviews()
            {
                // Cells are placed left to right, each as wide as its column converted to pixels.
                // A zero-width column's cell is marked Gone and takes no space. For example,
                // widths 100, 0 and 50 at scale 1 give spans 0–100, none and 100–150.
                var columns = SuperviewOfType<ListBox<T>>()._columnHeaders.Columns;
                var r = VisibleBoundsPixels;
                for (int i=0; i<columns.Count; i++)
                {
                    var col = columns[i];
                    var subView = SubViews[i];
                    subView.Gone = col.Width == 0;
                    r.Width =  DpiContent.ToPixels(col.Width);
                    subView.FramePixels = r;
                    r.Left = r.Right;
                }
            }
        }

        public double ItemHeight
        {
            get
            {
                // A positive theme ItemHeight wins. Otherwise the height is the larger of the "X"
                // text height plus 2 plus vertical padding, and the image height plus 2. For
                // example, text 15 and padding 6 give 23, and an image of 24 gives 26, so 26 is
                // used.
                if (_themeData.ItemHeight > 0)
                {
                    return _themeData.ItemHeight;
                }
                else
                {
                    return Math.Max(
                        _themeData.Font.MeasureString("X").Height + 2 + _themeData.ItemPadding.Height,
                        _imageSize.Height + 2
                        );
                }
            }
        }

        internal double CalculateHeightForItemCount(ScaleFactor scale, int items)
        {
            scale.ToPixels(ItemHeight);
            // The row height is rounded to pixels before multiplying, then the client insets are
            // added and the total converted back to points. For example, a height of 20 at scale
            // 1.5 is 30 pixels, so 5 rows make 150 pixels plus insets.
            return scale.ToPoints(scale.ToPixels(ItemHeight) * items + scale.TotalHeight(ClientInsets));
        }

        /// <summary>
        /// Requires the virtual list's layout to be a VirtualListVerticalLayout.
        /// </summary>
        private void UpdateItemHeight()
        {
            ((_vlist.ListLayout as VirtualListVerticalLayout)).FixedItemHeight = ItemHeight;
        }

        private void UpdateContentWidth()
        {
            // With headers, the content is as wide as all columns plus 10, so it can scroll
            // horizontally; null lets the layout size the content itself.
            if (_columnHeaders != null)
                ((_vlist.ListLayout as VirtualListVerticalLayout)).ContentWidth = _columnHeaders.TotalWidth + 10;
            else
                ((_vlist.ListLayout as VirtualListVerticalLayout)).ContentWidth = null;
        }

        Font BoldFont
        {
            get
            {
                // Built once per theme; OnLoadTheme clears it so the next call rebuilds it from
                // the new font.
                if (_boldFont == null)
                {
                    _boldFont = new Font(_themeData.Font.FamilyName, _themeData.Font.Size, true);
                }
                return _boldFont;
            }
        }

        /// <summary>
        /// All item access goes through _items, whose callbacks keep the virtual list's rows in
        /// step with the collection.
        /// </summary>
        ObservableList<T> _items = new ObservableList<T>();
        VirtualList _vlist;
        ScrollView _scrollView;
        /// <summary>
        /// Null whenever column headers are off; several members depend on this to choose single-
        /// or multi-column behaviour.
        /// </summary>
        ColumnHeaders _columnHeaders;
        Font _boldFont;
        Size _imageSize;

        public override string OnGetClassName()
        {
            return "ListBox";
        }

        /// <summary>
        /// These helpers always use single-column ValueCell views, initialised as column 0.
        /// </summary>
        internal View CreateItemView()
        {
            return new ValueCell();
        }

        internal void UpdateItemView(View view, int item)
        {
            ((ValueCell)view).Init(this, item, 0, false); ;
        }

        int Utils.TypeCharSelection.ISite.Count => Items.Count;
        /// <summary>
        /// The type-to-select helper is given the current index as its selected index, and it
        /// matches items by their first-column text.
        /// </summary>
        int Utils.TypeCharSelection.ISite.SelectedIndex => CurrentIndex;

        string Utils.TypeCharSelection.ISite.GetItemText(int index)
        {
            return OnFormatSubItem(Items[index], 0);
        }

    }
}
