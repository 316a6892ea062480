/*
 * Shows the current song's show notes in a virtual list and supplies editing commands for them.
 * Binding a document waits until the theme is loaded, then hooks the note list's add, remove,
 * move, visibility and change events and the undo history events. Each handler mirrors the change
 * into _visibleItems, either the note list itself or a filtered copy without hidden notes, and
 * then into the virtual list by row index. Commands change the note list inside command-history
 * groups and rely on those handlers to refresh the view.
 */
using Cantabile;
using Cantabile.ShowNotes;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;

/// <summary>
/// The main view for editable show notes
/// </summary>
public sealed partial class NoteListPanel : LinearLayout, IVirtualListProvider, IVirtualListProviderWithMoveSupport, IProvideCommandTarget, IBooleanState
{
    /// <summary>
    /// Holds a document given to SetDocument before themeData exists; OnLoadTheme binds it.
    /// </summary>
    RackDocument _pendingDocument;
    RackDocument _document;
    CommandDispatcher _commandDispatcher;
    ScrollView _scrollView;
    VirtualList _virtualList;
    LinkPanel _header;
    INoteList _itemList;
    /// <summary>
    /// When hidden items are shown this is the same object as _itemList, so handlers must not
    /// insert into or remove from it then; otherwise it is a separate filtered list that each
    /// handler keeps in step by hand.
    /// </summary>
    IList<ShowNote> _visibleItems;
    /// <summary>
    /// Width used for the last measure; a different width makes every row be measured again.
    /// </summary>
    double measuredVirtualWidth;
    bool _showHiddenItems;
    /// <summary>
    /// Set while the zoom keys change the image scale; _itemList_BeforeUpdate returns at once while
    /// it is true, and InvalidateItemSize remeasures the row afterwards.
    /// </summary>
    bool bNoVisibilityUpdates;
    NoteView.ThemeData themeData;

    public NoteListPanel()
        : base(Orientation.Vertical)
    {
        ThemeClass = StringDecoder.GetString2(1409924432);

        _header = new LinkPanel();
        _header.SetMessage(Localizer.Localize(StringDecoder.GetString2(1409924459), null));
        _header.SetMask(64u);
        _header.SetUrl(StringDecoder.GetString2(1409924152));

        // The header sits above a scroll view whose content is the virtual list; Out stores each
        // control in its field while the tree is built.
        InitSubViews = new View[]
        {
            _header,

            new ScrollView()
            {
                ThemeClass = null,
                HorizontalScrollBarStyle = ScrollBarStyle.None,
                VerticalScrollBarStyle = ScrollBarStyle.Automatic,
                ContentView = new VirtualList()
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    MultiSelect = true,
                    ClearSelectionOnTap = true,
                    Provider = this,
                }.Out(out _virtualList),
            }.Out(out _scrollView),
        };

        _virtualList.SelectionChanged += _virtualList_SelectionChanged;
        // Every command goes through this one target; see GetCommandTarget.
        _commandDispatcher = new NoteCommandTarget(this);
        _scrollView.VerticalScrollbar.LineSize = 22;
    }

    /// <summary>
    /// Extra width taken off the row width when measuring text and images.
    /// </summary>
    private double GetSpace()
    {
        return 0x10;
    }

    /// <summary>
    /// Focus is claimed only when the panel already has some focus presence.
    /// </summary>
    private void _virtualList_SelectionChanged()
    {
        if (ActiveFocusPresence != Presence.Absent)
            OnChildFocus(this);
    }

    public Scrollbar GetVerticalScrollbar()
    {
        return _scrollView.VerticalScrollbar;
    }

    /// <summary>
    /// Escape clears the selection, Return opens the editor, and Ctrl+PageUp/PageDown change the
    /// single selected note's image scale by 0.05 per press; other keys reach the base class.
    /// </summary>
    protected override void OnPreviewKey(Topten.GuiKit.Key key)
    {
        if (key.IsPress)
        {
            switch (key.KeyCode)
            {
                case KeyCode.Escape:
                    {
                        // Clear selection
                        _virtualList.ClearSelection();
                        return;
                    }

                case KeyCode.Return:
                    {
                        // Show editors
                        ShowEditors();
                        return;
                    }

                case KeyCode.PageUp:
                case KeyCode.PageDown:
                    {
                        if (Keyboard.IsKeyPressed(KeyCode.Control))
                        {
                            if (GetSingleSelectedNote() != null)
                            {
                                // Set zoom level
                                bNoVisibilityUpdates = true;
                                if (key.KeyCode == KeyCode.PageDown)
                                {
                                    // Scale only goes down while it is above 0.1: from 0.12 one
                                    // press gives 0.07, and further presses do nothing. Going up
                                    // has no limit.
                                    if (GetSingleSelectedNote().GetImageScale() > 0.1f)
                                    {
                                        var note = GetSingleSelectedNote();
                                        note.SetImageScale(note.GetImageScale() - 0.05f);
                                    }
                                }
                                else
                                {
                                    var note = GetSingleSelectedNote();
                                    note.SetImageScale(note.GetImageScale() + 0.05f);
                                }
                                bNoVisibilityUpdates = false;

                                InvalidateItemSize(GetSingleSelectedNote());
                            }
                            // With Ctrl held the key is consumed even when no single note is
                            // selected.
                            return;
                        }
                        break;
                    }
            }

        }

        base.OnPreviewKey(key);
    }

    protected override void OnTouch(Touch touch)
    {
        // A primary double tap is cancelled so the list does not also handle it, then opens the
        // editor.
        if (touch.IsPrimary && touch.State == Topten.GuiKit.TouchState.Down && touch.TapCount == 2)
        {
            touch.Update(TouchState.Cancelled);
            ShowEditors();
        }
        else
        {
            base.OnTouch(touch);
        }
    }

    protected override void OnBroadcast(object p)
    {
        // Value 1 is handled as a theme change: every cached layout rebuilds its text with the new
        // fonts and colors, and its bound view repaints.
        if (p is int i && i == 1 && _itemList != null)
        {
            // Theme changed...
            foreach (var item in _itemList)
            {
                var ic = GetItemContainer(item);
                if (ic != null)
                {
                    ic.UpdateText();
                    ic.view?.Invalidate();
                }
            }
        }
    }

    public RackDocument GetDocument()
    {
        return _document;
    }


    /// <summary>
    /// Unhooks the previous document and note list, binds the new one and rebuilds the visible
    /// list. Only a Song supplies notes; any other document leaves the list empty. Before the theme
    /// is loaded the call is parked in _pendingDocument.
    /// </summary>
    public void SetDocument(RackDocument value)
    {
        if (themeData == null)
        {
            _pendingDocument = value;
            return;
        }

        // Removal must mirror the additions below, or an old document would keep driving this
        // panel.
        if (_document != null)
        {
            _document.GetUndoStack().ChangingHistory.RemoveAction(_itemList_BeforeReload);
            _document.GetUndoStack().ChangedHistory.RemoveAction(_itemList_BeforeUpdate);
            _document = null;
        }

        if (_itemList != null)
        {
            _itemList.RemoveItemAddedHandler(_itemList_BeforeInsert);
            _itemList.RemoveItemRemovedHandler(_itemList_BeforeDelete);
            _itemList.RemoveItemMovedHandler(_itemList_BeforeMove);
            _itemList.RemoveItemVisibilityChangedHandler(_itemList_BeforeUpdate);
            _itemList.RemoveItemChangedHandler(_itemList_ItemChanged);
            _itemList = null;
            _visibleItems = null;
        }

        _document = value;

        if (_document is Song song)
        {
            _itemList = song.GetNotes();
        }

        if (_document != null)
        {
            // Undo history changes are bracketed: the changing event opens a virtual-list update
            // batch and the changed event goes to _itemList_BeforeUpdate.
            _document.GetUndoStack().ChangingHistory.AddAction(_itemList_BeforeReload, 0);
            _document.GetUndoStack().ChangedHistory.AddAction(_itemList_BeforeUpdate, 0);
        }

        if (_itemList != null)
        {
            _itemList.AddItemAddedHandler(_itemList_BeforeInsert);
            _itemList.AddItemRemovedHandler(_itemList_BeforeDelete);
            _itemList.AddItemMovedHandler(_itemList_BeforeMove);
            _itemList.AddItemVisibilityChangedHandler(_itemList_BeforeUpdate);
            _itemList.AddItemChangedHandler(_itemList_ItemChanged);
        }

        // Refresh entire list
        RefreshList();
    }

    /// <summary>
    /// Saved as showHiddenNotes; setting the same value does nothing, and a new value rebuilds the
    /// visible list.
    /// </summary>
    [Json("showHiddenNotes")]
    public bool ShowHiddenItems
    {
        get
        {
            return _showHiddenItems;
        }
        set
        {
            if (_showHiddenItems == value)
                return;
            _showHiddenItems = value;
            RefreshList();
        }
    }

    /// <summary>
    /// Example with hidden notes filtered: notes A, B (hidden), C give rows A, C, so row 1 is C
    /// while list index 1 is B.
    /// </summary>
    private void RefreshList()
    {
        if (_itemList == null)
        {
            _visibleItems = null;
        }
        else if (_showHiddenItems)
        {
            _visibleItems = _itemList;
        }
        else
        {
            _visibleItems = _itemList.Where(x => !x.Hidden).ToList();
        }

        _virtualList.ReloadData();
    }

    protected override void OnGeometryChanged(GeometryFlag flags)
    {
        base.OnGeometryChanged(flags);

        // Only a width change remeasures, since text wrapping and image scaling depend on width.
        if (VisibleBounds.Width != measuredVirtualWidth)
        {
            measuredVirtualWidth = VisibleBounds.Width;
            _virtualList.ReloadItems();
        }
    }

    public ICommandTarget GetCommandTarget(string command)
    {
        return _commandDispatcher;
    }

    /// <summary>
    /// Opens a virtual-list update batch; the parameterless _itemList_BeforeUpdate closes it.
    /// </summary>
    private void _itemList_BeforeReload()
    {
        _virtualList.StartUpdates();
    }

    /// <summary>
    /// Closes the batch opened by _itemList_BeforeReload and then restores the selection.
    /// </summary>
    private void _itemList_BeforeUpdate()
    {
        _virtualList.EndUpdates();
        _virtualList.UpdateSelectionToLastUpdate();
    }

    /// <summary>
    /// index arrives as a note-list position; with hidden notes filtered it is converted to a row
    /// with VisibleIndexOf, and a hidden note gets no row.
    /// </summary>
    private void _itemList_BeforeInsert(int index, ShowNote item)
    {
        if (!_showHiddenItems)
        {
            if (item.Hidden)
                return;

            index = _itemList.VisibleIndexOf(item);
            _visibleItems.Insert(index, item);
        }

        // When hidden items are shown, _visibleItems is _itemList itself, so only the virtual list
        // needs the insert.
        _virtualList.InsertItem(index);
    }

    private void _itemList_BeforeDelete(int index, ShowNote item)
    {
        if (!_showHiddenItems)
        {
            if (item.Hidden)
                return;

            index = _visibleItems.IndexOf(item);
            _visibleItems.RemoveAt(index);
        }

        // The cached layout of the removed note is dropped with its row.
        _virtualList.DeleteItem(index);
        _containers.Remove(item);
    }

    /// <summary>
    /// The item is read at the target index, so the note list has already moved it when this runs;
    /// the row move is recomputed from the item's old row and its new visible index.
    /// </summary>
    private void _itemList_BeforeMove(int from, int to)
    {
        if (!_showHiddenItems)
        {
            var item = _itemList[to];
            // Hidden notes are not in the view
            if (item.Hidden)
                return;
            from = _visibleItems.IndexOf(item);
            to = _itemList.VisibleIndexOf(item);
            _visibleItems.RemoveAt(from);
            _visibleItems.Insert(to, item);
        }
        _virtualList.StartUpdates();
        _virtualList.MoveItem(from, to);
        _virtualList.EndUpdates();
    }

    /// <summary>
    /// With hidden notes filtered, the cases are: hidden with hiddenChanged true does nothing;
    /// hidden with hiddenChanged false removes its row; visible with hiddenChanged true inserts a
    /// row at its visible index; visible with hiddenChanged false remeasures and reloads its row.
    /// With all notes shown, index is already the row.
    /// </summary>
    private void _itemList_BeforeUpdate(int index, ShowNote item, bool hiddenChanged)
    {
        // Returns before touching the layout or the list while the zoom keys adjust the scale.
        if (bNoVisibilityUpdates)
            return;

        // Layout is rebuilt first so the remeasure below sees the new content.
        GetItemContainer(item)?.UpdateAlignment();

        // The finally block closes the batch on every early return below.
        try
        {
            _virtualList.StartUpdates();

            if (!_showHiddenItems)
            {
                if (item.Hidden == true && hiddenChanged == true)
                {
                    // Noop...
                    return;
                }

                if (item.Hidden == true && hiddenChanged == false)
                {
                    var visIndex = _visibleItems.IndexOf(item);
                    _visibleItems.RemoveAt(visIndex);
                    _virtualList.DeleteItem(visIndex);
                    return;
                }

                if (item.Hidden == false && hiddenChanged == true)
                {
                    var visIndex = _itemList.VisibleIndexOf(item);
                    _visibleItems.Insert(visIndex, item);
                    _virtualList.InsertItem(visIndex);
                    return;
                }

                if (item.Hidden == false && hiddenChanged == false)
                {
                    // Item is currently visible and has been changed, update at position
                    index = _visibleItems.IndexOf(item);
                    _virtualList.RemeasureItem(index);
                    _virtualList.ReloadItem(index);
                    return;
                }
            }
            else
            {
                // Update at position
                _virtualList.ReloadItem(index);
                _virtualList.RemeasureItem(index);
            }
        }
        finally
        {
            _virtualList.EndUpdates();
        }
    }

    /// <summary>
    /// Maps the list index to a row, rebuilds the note's text, remeasures the row and repaints its
    /// view if one is currently shown. Before the visible list exists, and for notes with no row,
    /// nothing happens.
    /// </summary>
    private void _itemList_ItemChanged(int index, ShowNote item)
    {
        if (!_showHiddenItems)
        {
            if (_visibleItems == null)
            {
                // Quick exit - on initial loading the map won't be available
                return;
            }

            index = _visibleItems.IndexOf(item);
            if (index < 0)
                return;
        }

        GetItemContainer(item)?.UpdateText();
        _virtualList.RemeasureItem(index);
        _virtualList.FindActiveItem<NoteView>(index)?.Invalidate();
    }

    /// <summary>
    /// Skipped during an update batch; after a zoom change it remeasures the note's row so the new
    /// image height takes effect.
    /// </summary>
    private void InvalidateItemSize(ShowNote item)
    {
        if (!_virtualList.IsInUpdate)
        {
            // Measure now
            int index = _visibleItems.IndexOf(item);
            if (index >= 0)
            {
                _virtualList.RemeasureItem(index);
            }
        }
    }

    void IVirtualListProvider.SetList(VirtualList list)
    {
    }

    /// <summary>
    /// No document, or a document that is not a song, gives zero rows.
    /// </summary>
    int IVirtualListProvider.GetItemCount()
    {
        if (_visibleItems == null)
            return 0;

        return _visibleItems.Count;
    }

    /// <summary>
    /// Reuses a retired NoteView when one is available; SetNote binds it to the note's cached
    /// layout.
    /// </summary>
    View IVirtualListProvider.GetItemView(int index)
    {
        var view = _virtualList.GetReusableView<NoteView>() ?? new NoteView(this);
        view.SetNote(_visibleItems[index]);
        return view;
    }

    /// <summary>
    /// themeData is what UpdateText needs, so a document passed to SetDocument earlier is bound
    /// only now.
    /// </summary>
    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        themeData = Theme.GetClass<NoteView.ThemeData>(StringDecoder.GetString2(1409924215));

        if (_pendingDocument != null)
        {
            SetDocument(_pendingDocument);
            _pendingDocument = null;
        }
    }

    /// <summary>
    /// Fixed-pitch text has no maximum width, so it never wraps and can be wider than the row;
    /// variable-pitch text wraps at textWidth.
    /// </summary>
    Size GetFixedItemSize(ShowNote item, double textWidth)
    {
        var container = GetOrCreateItemContainer(item);
        if (item.FixedPitch)
            container.textBlock.MaxWidth = null;
        else
            container.textBlock.MaxWidth = (float)textWidth;

        return new Size(container.textBlock.MeasuredWidth, container.textBlock.MeasuredHeight);
    }

    /// <summary>
    /// The bitmap's point size is multiplied by the note's image scale, the two DpiContent terms
    /// cancelling numerically; if that is wider than textWidth it is shrunk to fit, keeping the
    /// aspect ratio. Example: 800x400 at scale 1 with textWidth 500 gives 500x250. No image gives
    /// Size.Empty.
    /// </summary>
    Size GetImageItemSize(ShowNote item, double textWidth)
    {
        var container = GetOrCreateItemContainer(item);
        var bitmap = container.GetBitmap();
        if (bitmap == null)
            return Size.Empty;

        var size = bitmap.PointSize * (double)((ScaleFactor)1.0 / DpiContent) * item.GetImageScale() * (double)DpiContent;

        if (size.Width < textWidth)
            return size;
        return new Size(textWidth, size.Height * textWidth / size.Width);
    }

    /// <summary>
    /// Row height is the taller of text and image plus 20 padding. Example: visible width 536
    /// leaves 536 - 20 - 16 = 500 for layout; text 60 high and image 250 high give a row 270 high.
    /// </summary>
    Size IVirtualListProvider.GetItemSize(int index)
    {
        var item = _visibleItems[index];
        var height1 = GetFixedItemSize(item, VisibleBounds.Width - 20 - GetSpace()).Height;
        var height2 = GetImageItemSize(item, VisibleBounds.Width - 20 - GetSpace()).Height;
        return new Size(0, Math.Max(height1, height2) + 20);
    }

    bool IVirtualListProvider.IsHeaderItem(int index)
    {
        return false;
    }

    string IVirtualListProvider.GetItemAutomationText(int index)
    {
        return null;
    }

    /// <summary>
    /// Toggles the saved ShowHiddenItems, which rebuilds the visible list.
    /// </summary>
    [Topten.GuiKit.Command("view.showHiddenItems")]
    private void ShowHiddenItems_Execute()
    {
        ShowHiddenItems = !ShowHiddenItems;
    }

    [Topten.GuiKit.CommandState("view.showHiddenItems")]
    private Topten.GuiKit.CommandState ShowHiddenItems_Query()
    {
        return ShowHiddenItems ? Topten.GuiKit.CommandState.Checked : Topten.GuiKit.CommandState.Unchecked;
    }

    [Topten.GuiKit.CommandState("edit.copy")]
    [Topten.GuiKit.CommandState("edit.duplicate")]
    private CommandState SelectionToDataBundle_EnabledQuery()
    {
        // Copy and duplicate need at least one selected note.
        return GetSelectedNotes().Any() ? CommandState.Default : CommandState.Disabled;
    }

    [Topten.GuiKit.CommandState("edit.cut")]
    private CommandState CutToDataBundle_EnabledQuery()
    {
        return GetSelectedNotes().Any() ? CommandState.Default : CommandState.Disabled;
    }

    [Topten.GuiKit.CommandState("edit.paste")]
    private CommandState PasteFromDataBundle_EnabledQuery()
    {
        return CanPaste() ? CommandState.Default : CommandState.Disabled;
    }

    [Topten.GuiKit.CommandState("edit.delete")]
    [Topten.GuiKit.CommandState("edit.deleteKeepConnections")]
    private CommandState Cut_EnabledQuery()
    {
        return GetSelectedNotes().Any() ? CommandState.Default : CommandState.Disabled;
    }

    [Topten.GuiKit.CommandState("edit.moveUp")]
    private CommandState MoveUp_EnabledQuery()
    {
        return CanMoveUp() ? CommandState.Default : CommandState.Disabled;
    }

    [Topten.GuiKit.CommandState("edit.moveDown")]
    private CommandState MoveDown_EnabledQuery()
    {
        return CanMoveDown() ? CommandState.Default : CommandState.Disabled;
    }

    /// <summary>
    /// Copies the selection to the clipboard, then deletes it inside Delete_Execute's undo group.
    /// </summary>
    [Command("edit.cut")]
    private void CutToDataBundle_Execute()
    {
        CopyToDataBundle_Execute();
        Delete_Execute();
    }

    /// <summary>
    /// Returns null for a row past the end of the visible list; GetSelectedNotes filters these out.
    /// </summary>
    public ShowNote GetNoteAt(int visibleIndex)
    {
        if (visibleIndex >= _visibleItems.Count)
            return null;
        return _visibleItems[visibleIndex];
    }

    /// <summary>
    /// Lazily evaluated: each enumeration reads the current selection and visible list again.
    /// </summary>
    public IEnumerable<ShowNote> GetSelectedNotes()
    {
        return _virtualList.SelectedItems.Select(x => GetNoteAt(x)).Where(x => x != null);
    }

    /// <summary>
    /// Counts the whole selection, so two or more selected notes give null.
    /// </summary>
    public ShowNote GetSingleSelectedNote()
    {
        var selected = GetSelectedNotes();
        if (selected.Count() == 1)
            return selected.First();
        return null;
    }

    /// <summary>
    /// Needs a bound note list and the notes clipboard format.
    /// </summary>
    public bool CanPaste()
    {
        return _itemList != null && DataBundle.QueryClipboardFormat(StringDecoder.GetString2(1409924237));
    }

    /// <summary>
    /// Converts the current row to a note-list index; no current row, or one past the visible list,
    /// appends. Example with hidden notes filtered: A, B (hidden), C with current row 1 (C) gives
    /// list index 2.
    /// </summary>
    public int GetInsertIndex()
    {
        var idx = _virtualList.CurrentItem;
        if (idx == -1)
        {
            return _itemList.Count;
        }

        if (idx >= _visibleItems.Count)
        {
            return _itemList.Count;
        }

        if (_showHiddenItems)
        {
            return idx;
        }
        else
        {
            return _itemList.IndexOf(_visibleItems[idx]);
        }
    }

    /// <summary>
    /// Inserts after the highest selected row, mapped to its note-list position; an empty selection
    /// appends.
    /// </summary>
    public int GetInsertIndexAfterSelection()
    {
        if (!_virtualList.SelectedItems.Any())
            return _itemList.Count;

        var idx = _virtualList.SelectedItems.Max();

        if (!_showHiddenItems)
        {
            idx = _itemList.IndexOf(_visibleItems[idx]);
        }

        return idx + 1;
    }

    /// <summary>
    /// Writes the selected notes as JSON under the same clipboard format that CanPaste and paste
    /// check.
    /// </summary>
    [Command("edit.copy")]
    private void CopyToDataBundle_Execute()
    {
        // Get the json
        var items = GetSelectedNotes().ToList();
        var bundle = new DataBundle();
        bundle.Add(StringDecoder.GetString2(1409924237), Json.Format(items));
        bundle.SetClipboard();
    }

    /// <summary>
    /// UniqueId is set to 0 on each incoming note, then the notes go in one after another from a
    /// single computed index, so their order is kept.
    /// </summary>
    private void InsertClonedItems(List<ShowNote> items, bool belowSelection)
    {
        // Clear old IDs
        foreach (var i in items)
            i.UniqueId = 0;

        // Insert items at current selection
        int ins = belowSelection ? GetInsertIndexAfterSelection() : GetInsertIndex();
        for (int j = 0; j < items.Count; j++)
        {
            _itemList.InsertItem(ins + j, items[j]);
        }
    }

    /// <summary>
    /// The copies are inserted after the selection in one undo group; an empty selection does
    /// nothing.
    /// </summary>
    [Command("edit.duplicate")]
    private void DuplicateSelection_Execute()
    {
        // Get the json
        var items = Json.Clone(GetSelectedNotes().ToList()).ToList();
        if (items.Count == 0)
            return;

        _itemList.CommandHistory().BeginGroup(Localizer.Localize(StringDecoder.GetString2(1409924267), null));

        InsertClonedItems(items, true);

        _itemList.CommandHistory().EndGroup();

        MainWindow2.Instance.Activate();
    }

    /// <summary>
    /// Pasted notes go at the current row, not after the selection; a payload that parses to null
    /// does nothing.
    /// </summary>
    [Command("edit.paste")]
    private void PasteFromDataBundle_Execute()
    {
        var bundle = DataBundle.FromClipboard();
        if (bundle.QueryFormat(StringDecoder.GetString2(1409924237)))
        {
            // Decode json
            var items = Json.Parse<List<ShowNote>>(bundle.GetData<string>(StringDecoder.GetString2(1409924237)));
            if (items == null)
                return;

            _itemList.CommandHistory().BeginGroup(Localizer.Localize(StringDecoder.GetString2(1410044907), null));

            InsertClonedItems(items, false);

            _itemList.CommandHistory().EndGroup();

            MainWindow2.Instance.Activate();
        }
    }

    [Command("edit.delete")]
    [Command("edit.deleteKeepConnections")]
    private void Delete_Execute()
    {
        _itemList.CommandHistory().BeginGroup(Localizer.Localize(StringDecoder.GetString2(1410044919), null));

        // Copied to a list first, because each removal changes _visibleItems, which the lazy
        // selection reads.
        foreach (var i in GetSelectedNotes().ToList())
            _itemList.RemoveItem(i);

        _itemList.CommandHistory().EndGroup();
    }

    /// <summary>
    /// With fake true this only tests whether the single selected note can move by delta rows.
    /// Otherwise it moves; with hidden notes filtered the target is the list position of the note
    /// now in the target row. Example: A, B (hidden), C with C selected, moving up: row 1 to row 0,
    /// newIn 0, so C moves ahead of both A and B.
    /// </summary>
    private bool Move(int delta, bool fake)
    {
        var item = GetSingleSelectedNote();
        if (item == null)
            return false;

        var visIndex = _visibleItems.IndexOf(item);
        var newIndex = visIndex + delta;
        if (newIndex >= 0 && newIndex < _visibleItems.Count)
        {
            if (!fake)
            {
                if (_showHiddenItems)
                {
                    _itemList.MoveItem(visIndex, visIndex + delta);
                }
                else
                {
                    int oldIn = _itemList.IndexOf(item);
                    int newIn;
                    if (newIndex == 0)
                        newIn = 0;
                    else if (newIndex == _visibleItems.Count)
                        newIn = _itemList.Count;
                    else
                        newIn = _itemList.IndexOf(_visibleItems[newIndex]);
                    _itemList.MoveItem(oldIn, newIn);
                }
            }
            return true;
        }
        return false;
    }

    private bool CanMoveUp()
    {
        return Move(-1, true);
    }

    private bool CanMoveDown()
    {
        return Move(1, true);
    }

    [Command("edit.moveUp")]
    private void MoveUp_Execute()
    {
        Move(-1, false);
    }

    [Command("edit.moveDown")]
    private void MoveDown_Execute()
    {
        Move(1, false);
    }


    /// <summary>
    /// Opens a modal editor only when exactly one note is selected.
    /// </summary>
    [Command("edit.showEditor")]
    private void ShowEditors()
    {
        var item = GetSingleSelectedNote();
        if (item == null)
            return;

        var dlg = new NoteEditorWindow(_itemList, item);
        dlg.DoModal();
    }

    /// <summary>
    /// The undo group's text depends on whether more than one note is passed; notes already in the
    /// requested state are not passed to ModifyItem.
    /// </summary>
    private void Hide(IEnumerable<ShowNote> items, bool hidden)
    {
        string sText;
        if (hidden)
        {
            if (items.Count() > 1)
                sText = Localizer.Localize(StringDecoder.GetString2(1409924294), null);
            else
                sText = Localizer.Localize(StringDecoder.GetString2(1409924312), null);
        }
        else
        {
            if (items.Count() > 1)
                sText = Localizer.Localize(StringDecoder.GetString2(1409924339), null);
            else
                sText = Localizer.Localize(StringDecoder.GetString2(1409924875), null);
        }

        _itemList.CommandHistory().BeginGroup(sText);
        // Materialised first, because changing Hidden changes _visibleItems, which a lazy
        // selection reads.
        foreach (var i in items.ToList())
        {
            if (i.Hidden != hidden)
            {
                _itemList.ModifyItem(i, () =>
                {
                    i.Hidden = hidden;
                });
            }
        }
        _itemList.CommandHistory().EndGroup();
    }

    /// <summary>
    /// Hide is offered only when a visible note is selected and Show only when a hidden one is;
    /// background and text color submenus are inserted after the second item when anything is
    /// selected.
    /// </summary>
    protected override void OnContextMenu(PointerKind kind, View ctxView, Vector? pos)
    {
        // selected is lazy, so the click handlers act on the selection at click time, not at menu
        // creation.
        var selected = GetSelectedNotes();

        bool hasHidden, hasVisible;

        hasHidden = selected.Any(x => x.Hidden);
        hasVisible = selected.Any(x => !x.Hidden);

        var contextMenu = new Menu(null)
        {
            InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1409924892), null), StringDecoder.GetString2(1409991087)),
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1409924910), null), StringDecoder.GetString2(1410055626)),
                new MenuSeparator(),
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1409924924), null), null)
                {
                    Clicked = ctx =>
                    {
                        Hide(selected, true);
                    },
                    Hidden = !hasVisible
                },
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1409924937), null), null)
                {
                    Clicked = ctx =>
                    {
                        Hide(selected, false);
                    },
                    Hidden = !hasHidden
                },
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1409924948), null), null)
                {
                    Clicked = ctx =>
                    {
                        HideInAllStates(selected);
                    },
                },
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1409924981), null), null)
                {
                    Clicked = ctx =>
                    {
                        ShowInAllStates(selected);
                    },
                },
                new MenuSeparator(),
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1409925004), null), StringDecoder.GetString2(1409925028)),
                new MenuSeparator(),
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1410019652), null), StringDecoder.GetString2(1409991045)),
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1410019669), null), StringDecoder.GetString2(1409991067)),
                new MenuSeparator(),
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1410044418), null), StringDecoder.GetString2(1410057347)),
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1410044424), null), StringDecoder.GetString2(1410057368)),
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1410044907), null), StringDecoder.GetString2(1410059400)),
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1410044919), null), StringDecoder.GetString2(1410057402)),
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1410044437), null), StringDecoder.GetString2(1410057439)),
            }
        };

        // Add color menu items
        if (selected.Any())
        {
            contextMenu.Items.Insert(2, new MenuSeparator());
            contextMenu.Items.Insert(3, new ColorMenu(new BackgroundColorEditor(_itemList, GetSelectedNotes()), Localizer.Localize(StringDecoder.GetString2(1409925057), null), false, null));
            contextMenu.Items.Insert(4, new ColorMenu(new TextColorEditor(_itemList, GetSelectedNotes()), Localizer.Localize(StringDecoder.GetString2(1409925082), null), false, null));
        }

        // Position menu
        if (!pos.HasValue && _virtualList.CurrentItem != -1)
        {
            var rc = _virtualList.GetItemRect(_virtualList.CurrentItem);
            pos = new Vector(120, _virtualList.ConvertCoordsTo(this, rc.Center).Y);
        }

        TrackPopupMenu(contextMenu, pos ?? new Vector(5, 5), kind);
    }

    bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> indices)
    {
        return true;
    }

    bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> indices, ref int insertPos)
    {
        return true;
    }

    /// <summary>
    /// Rows past the visible list are dropped. The insert row is mapped to a list index, then the
    /// notes move in order. A note coming from before the insert point shifts it down by one, so
    /// newIn is decremented; a note from at or after it advances insertPos so the next one lands
    /// after it. Example: A, B, C, D moving A and B to 4: A 0 to 3 gives B C D A, then B 0 to 3
    /// gives C D A B.
    /// </summary>
    void IVirtualListProviderWithMoveSupport.Move(IEnumerable<int> indices, int insertPos)
    {
        var items = indices
                        .Where(x => x < _visibleItems.Count)
                        .Select(GetItemFromIndex)
                        .ToList();

        // using closes the group when the method ends, so all moves form one undo step.
        using var undo = _document.GetUndoStack().BeginGroup(Localizer.Localize(StringDecoder.GetString2(1409925097), null));

        // Get the insert position
        if (!_showHiddenItems)
        {
            if (insertPos == 0)
                insertPos = 0;
            else if (insertPos >= _visibleItems.Count)
                insertPos = _itemList.Count;
            else
                insertPos = _itemList.IndexOf(_visibleItems[insertPos]);
        }

        foreach (var item in items)
        {
            // Move
            int oldIn = _itemList.IndexOf(item);
            int newIn = insertPos;
            if (newIn > oldIn)
                newIn--;
            _itemList.MoveItem(oldIn, newIn);

            // Check next insert position
            if (oldIn >= insertPos)
                insertPos++;
        }
    }

    bool IBooleanState.IsReady()
    {
        return false;
    }

    /// <summary>
    /// The single selected note, or null.
    /// </summary>
    object IBooleanState.GetState()
    {
        return GetSingleSelectedNote();
    }

    private void HideInAllStates(IEnumerable<ShowNote> items)
    {
        try
        {
            // stateIds is a lazy query, evaluated again for each note's ReplaceRange.
            var stateIds = GetDocument().GetStateList().Select(x => x.GetId());
            foreach (var item in items)
            {
                // Hidden is set true while ReplaceRange records it into the states, then cleared, so the note
                // is hidden in every saved state but visible now. These changes bypass the undo
                // stack.
                item.Hidden = true;
                item.GetStateManager().ReplaceRange(stateIds, Enumerable.Repeat(1L, 1));
                item.Hidden = false;
            }
        }
        catch (Exception x)
        {
            // A failure stops at the failing note; notes handled before it keep their changes.
            MessageBox.Error(Localizer.Localize(StringDecoder.GetString2(1409924611), null), x);
        }
    }

    /// <summary>
    /// Unlike HideInAllStates, Hidden stays false, so the note shows now and in every saved state;
    /// these changes are also made directly, not through ModifyItem.
    /// </summary>
    private void ShowInAllStates(IEnumerable<ShowNote> items)
    {
        try
        {
            var stateIds = GetDocument().GetStateList().Select(x => x.GetId());
            foreach (var item in items)
            {
                item.Hidden = false;
                item.GetStateManager().ReplaceRange(stateIds, Enumerable.Repeat(1L, 1));
            }
        }
        catch (Exception x)
        {
            MessageBox.Error(Localizer.Localize(StringDecoder.GetString2(1409924611), null), x);
        }
    }

    private ShowNote GetItemFromIndex(int index)
    {
        return _visibleItems[index];
    }

    /// <summary>
    /// Acts on the application's current song, not the panel's bound document, and ignores requests
    /// to replace it; the workspace is the enclosing SplitRackView.
    /// </summary>
    private sealed class NoteCommandTarget : FileCommandHandler
    {
        NoteListPanel owner;

        public NoteCommandTarget(NoteListPanel owner)
            : base(owner)
        {
            this.owner = owner;
        }

        protected override RackDocument GetDocument()
        {
            return AppHost.GetInstance().GetCurrentSong();
        }

        protected override void SetDocument(RackDocument document)
        {
        }

        protected override SplitRackView GetWorkspace()
        {
            return owner.SuperviewOfType<SplitRackView>();
        }
    }

    /// <summary>
    /// Reports the notes' shared text color, or Default when they differ; setting applies one color
    /// to all notes inside one undo group.
    /// </summary>
    private sealed class TextColorEditor : IColored
    {
        IEnumerable<ShowNote> notes;
        INoteList noteList;

        public TextColorEditor(INoteList noteList, IEnumerable<ShowNote> notes)
        {
            this.notes = notes;
            this.noteList = noteList;
        }

        public BasicColor Color
        {
            get
            {
                ShowNote first = null;
                foreach (var note in notes)
                {
                    if (first == null)
                        first = note;
                    else if (first.TextColor != note.TextColor)
                        return BasicColor.Default;
                }
                return first.TextColor;
            }
            set
            {
                noteList.CommandHistory().BeginGroup(Localizer.Localize(StringDecoder.GetString2(1409924394), null));
                // Materialised first, because notes may be the lazy selection, which changes as
                // each note is modified.
                foreach (var note in notes.ToList())
                {
                    noteList.ModifyItem(note, () =>
                    {
                        note.TextColor = value;
                    });
                }
                noteList.CommandHistory().EndGroup();
            }
        }
    }

    /// <summary>
    /// Same pattern as TextColorEditor, for the background color.
    /// </summary>
    private sealed class BackgroundColorEditor : IColored
    {
        IEnumerable<ShowNote> notes;
        INoteList noteList;

        public BackgroundColorEditor(INoteList noteList, IEnumerable<ShowNote> notes)
        {
            this.notes = notes;
            this.noteList = noteList;
        }

        BasicColor IColored.Color
        {
            get
            {
                ShowNote first = null;
                foreach (var note in notes)
                {
                    if (first == null)
                        first = note;
                    else if (first.BackgroundColor != note.BackgroundColor)
                        return BasicColor.Default;
                }
                return first.BackgroundColor;
            }
            set
            {
                noteList.CommandHistory().BeginGroup(Localizer.Localize(StringDecoder.GetString2(1409924365), null));
                foreach (var note in notes.ToList())
                {
                    noteList.ModifyItem(note, () =>
                    {
                        note.BackgroundColor = value;
                    });
                }
                noteList.CommandHistory().EndGroup();
            }
        }
    }

    /// <summary>
    /// Draws one note: the faded background color, the centred image, then the text block. It binds
    /// to the note's cached layout and unbinds on retire, so the layout never points at a recycled
    /// view.
    /// </summary>
    private sealed class NoteView : View
    {
        NoteListPanel owner;
        NoteLayout _container;
        ThemeData themeData;

        public NoteView(NoteListPanel owner)
        {
            this.owner = owner;
            RenderMode = Topten.GuiKit.RenderMode.Direct;
            ThemeClass = StringDecoder.GetString2(1409924413);
        }

        protected override void OnRetireView()
        {
            if (_container != null)
            {
                _container.view = null;
                _container = null;
            }

            base.OnRetireView();
        }


        public void SetNote(ShowNote item)
        {
            _container = owner.GetOrCreateItemContainer(item);
            _container.view = this;

            // Hidden notes only appear when hidden items are shown, and are drawn inactive.
            StateInactive = _container.note.Hidden;
        }

        protected override void OnDraw(DrawingContext dc)
        {
            if (_container.note.BackgroundColor != BasicColor.Default)
            {
                dc.FillRectangle(VisibleBounds, ColorScheme.fadedColors[(int)_container.note.BackgroundColor]);
            }

            // The image is centred in the row and drawn at half opacity for hidden notes.
            var img = _container.GetBitmap();
            if (img != null)
            {
                var imageSize = owner.GetImageItemSize(_container.note, VisibleBounds.Width - 20);
                if (imageSize.Width > 0 && imageSize.Height > 0)
                {
                    dc.DrawBitmap(img, VisibleBounds.ApplyGravity(imageSize, Gravity.Center), _container.note.Hidden ? 0.5f : 1f);
                }
            }

            // Wrapped text is aligned by the text block itself; fixed-pitch blocks are
            // left-aligned and unwrapped, so their x is worked out here. Example: row 0 to 600,
            // text 200 wide: Right gives 390 and Center gives 200.
            double x = 10;

            if (_container.note.FixedPitch)
            {
                switch (_container.note.TextAlignment)
                {
                    case ShowNoteAlignment.Left:
                        x = 10;
                        break;
                    case ShowNoteAlignment.Right:
                        x = VisibleBounds.Right - 10 - _container.textBlock.MeasuredWidth;
                        break;
                    case ShowNoteAlignment.Center:
                        x = (VisibleBounds.Width - _container.textBlock.MeasuredWidth) / 2;
                        break;
                }
            }

            _container.textBlock.Paint(dc.Canvas, new SkiaSharp.SKPoint((float)x, 10), null);

            base.OnDraw(dc);
        }

        protected override void OnTouch(Touch touch)
        {
            base.OnTouch(touch);
        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            themeData = GetThemeClass<ThemeData>();
            Background = themeData.Overlay;
        }

        /// <summary>
        /// Fonts and text color read by NoteLayout.UpdateText; the field initialisers give the
        /// system fonts and red text.
        /// </summary>
        public class ThemeData
        {
            public IDrawable Overlay;
            public Color TextColor = Color.Red;
            public string FixedPitchFaceName = SystemMetrics.DefaultFixedFont.FamilyName;
            public string VariablePitchFaceName = SystemMetrics.DefaultFont.FamilyName;
        }
    }
}
