/*
 * Shows the active recording set's entries as rows in a virtual list. The panel is the list's own
 * item provider and routes commands through a dispatcher built on itself. It listens for the
 * host's recording-set change and resubscribes to the new set's add, remove, move, update and
 * reload notifications, turning each into the matching list operation. Row views are created
 * through the list and bound to entries when they are needed. Commands for delete, rename, move,
 * open-in-shell and clearing act on the selection. They map list indices to entries by position in
 * the set's recordings, so list order and set order must stay the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

public sealed partial class RecordingListPanel : LinearLayout, IVirtualListProvider, IProvideCommandTarget
{
    /// <summary>
    /// Loaded from the "Recordings" theme class in OnLoadTheme; only its selection drawable is
    /// used.
    /// </summary>
    ThemeData theme;
    RecordingSettings recordingSettings;
    /// <summary>
    /// The set currently displayed, or null when none is active. Every list index in this class is
    /// a position in this set's recordings.
    /// </summary>
    RecordingSet recordingSet;
    DropdownRow headerRow;
    VirtualList list;
    CommandDispatcher dispatcher;

    public RecordingListPanel() : base(Orientation.Vertical)
    {
        Id = "Recordings";
        ThemeClass = "Recordings";

        Width = AutoSize.FillParent;
        Height = AutoSize.FillParent;

        // GetCommandTarget hands out this one dispatcher whatever sub-target is asked for.
        dispatcher = new CommandDispatcher(this);

        recordingSettings = AppHost.GetInstance().GetRecordingSettings();

        var link = new LinkPanel();
        link.SetMessage(Localizer.Translate("HELP_RECORDINGSONG", null));
        link.SetMask(8u);
        link.SetUrl(StringDecoder.GetString(1409913531));

        headerRow = new DropdownRow();
        headerRow.SetDropdownAction(showPanelMenu);
        headerRow.SetDropdownTooltip(new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409913586), null), Localizer.Translate(StringDecoder.GetString(1409914116), null)));

        // Stacked vertically: help link on top, then the header with its dropdown, then the
        // scrolling list filling the rest of the panel.
        InitSubViews = [
            link,

            headerRow,

            new ScrollView()
            {
                ThemeClass = null,
                ContentView = list = new VirtualList()
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    MultiSelect = true,
                    ListLayout = new VirtualListVerticalLayout()
                    {
                        FixedItemHeight = 28,
                    }
                }
            }
        ];

        // From here on the list pulls its row count and row views from the IVirtualListProvider
        // members below.
        list.Provider = this;

        // The header text depends on the active set, the current song and the auto-record setting,
        // so it is refreshed on song load and on MIDI route change as well as on set change.
        AppHost.GetInstance().recordingSetChanged.AddHandler(recordingSet_Changed, 0);
        AppHost.GetInstance().songLoadedEvent.AddAction(updateHeaderText, 0);
        MainWindow2.Instance.MidiRouteChanged.AddAction(updateHeaderText, 0);

        // Runs the change handler once by hand, so the set active at construction is subscribed to
        // and loaded. The argument is never read.
        recordingSet_Changed(null);
        updateHeaderText();
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        theme = Theme.GetClass<ThemeData>("Recordings");
        // The theme's selection drawable is painted over the combined selection of the list.
        list.CombinedSelectionPostDrawable = theme.Selection;
    }

    [Command("view.panelMenu")]
    void command_PanelMenu()
    {
        showPanelMenu();
    }

    /// <summary>
    /// Ignores prev and reads the active set from the host again, so calling it with null is enough
    /// to resynchronise.
    /// </summary>
    void recordingSet_Changed(RecordingSet prev)
    {
        // The old set drops its handlers before the field moves on, so it must be handled while the
        // field still points at it.
        if (recordingSet != null)
        {
            recordingSet.UnsubscribeItemAdded(recordingSet_ItemAdded);
            recordingSet.UnsubscribeItemRemoved(recordingSet_ItemRemoved);
            recordingSet.UnsubscribeItemMoved(recordingSet_ItemMoved);
            recordingSet.UnsubscribeItemUpdated(recordingSet_ItemUpdated);
            recordingSet.UnsubscribeChanged(recordingSet_Reloaded);
        }

        // Update current recording set
        recordingSet = AppHost.GetInstance().GetActiveRecordingSet();

        if (recordingSet != null)
        {
            // The five subscriptions mirror the five unsubscriptions above; a handler added
            // without its removal would keep feeding an old set's events into this list.
            recordingSet.SubscribeItemAdded(recordingSet_ItemAdded);
            recordingSet.SubscribeItemRemoved(recordingSet_ItemRemoved);
            recordingSet.SubscribeItemMoved(recordingSet_ItemMoved);
            recordingSet.SubscribeItemUpdated(recordingSet_ItemUpdated);
            recordingSet.SubscribeChanged(recordingSet_Reloaded);
        }

        // Reload
        recordingSet_Reloaded();
        // The header shows the file stem of the new set, or one of the fallback messages when it
        // is null.
        updateHeaderText();
    }

    /// <summary>
    /// Picks one of three labels. With a set loaded it shows the set's file stem. With no set,
    /// auto-record on and a current song whose name is empty, it shows the no-song message.
    /// Otherwise it shows the no-set warning.
    /// </summary>
    void updateHeaderText()
    {
        // Update header text
        if (recordingSet != null)
            headerRow.SetLabelText(recordingSet.GetFileStem());
        else if (AppHost.GetInstance().IsAutoRecordSongs() && AppHost.GetInstance().GetCurrentSong() != null && String.IsNullOrEmpty(AppHost.GetInstance().GetCurrentSong().GetName()))
            headerRow.SetLabelText(Localizer.Translate("NOSONGERROR_RECORDINGSET", null));
        else
            headerRow.SetLabelText(Localizer.Translate("NORECORDINGSETWARNING", null));
    }

    protected override void OnPreviewKey(Key key)
    {
        if (key.IsPress)
        {
            // Enter toggles the pinned state of the selection
            if (key.KeyCode == KeyCode.Return)
            {
                // The first selected row decides the new state, and every selected row gets it.
                // For example, with rows 2 and 5 selected and row 2 pinned, pin becomes false and
                // both end up unpinned.
                bool? pin = null;
                foreach (int index in list.SelectedItems)
                {
                    if (!pin.HasValue)
                        pin = !recordingSet.GetRecordings()[index].Pinned;
                    recordingSet.SetPinned(recordingSet.GetRecordings()[index], pin.Value);
                }
                // Returning here keeps Enter from reaching the base handler.
                return;
            }

            // Ctrl+A selects all
            if (key.CharCode == 'A' && Keyboard.IsKeyPressed(KeyCode.Control) && recordingSet != null && recordingSet.GetRecordings().Count > 0)
            {
                // Replaces the selection with row 0, then extends it to the last row. With 10
                // recordings, rows 0 to 9 end up selected. The view then scrolls back to the top.
                list.MoveCurrentItem(0, SelectMode.Replace, true, true);
                list.MoveCurrentItem(recordingSet.GetRecordings().Count - 1, SelectMode.Extend, true, true);
                list.EnsureItemVisible(0, 0);
                return;
            }
        }

        // Keys not handled above go on to the base class.
        base.OnPreviewKey(key);
    }

    void showPanelMenu()
    {
        var m = new Menu();
        m.InitItems = [
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409972479), null), StringDecoder.GetString(1410003928)),
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049823), null), StringDecoder.GetString(1410054869)),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409925267), null), StringDecoder.GetString(1410054898)),
            new Menu(Localizer.Translate(StringDecoder.GetString(1409914229), null))
            {
                // Runs each time the submenu opens, so the recent-set list is rebuilt fresh.
                // KeepEvenIfEmpty keeps the submenu shown when there are no recent files.
                MenuOpening = opening =>
                {
                    // The handler is set on the submenu, so the item opening is that menu
                    var menu = (Menu)opening;
                    // Each recent entry opens its file through the main window when chosen.
                    MenuExtensions.AddRecentFileItems(MainWindow2.Instance.GetRecentRecordingSets(), menu, null, x => MainWindow2.Instance.OpenFile(x, null));
                    // While the recording settings are busy, every added entry is disabled. This
                    // matches the rule that disables the new and open recording-set commands.
                    if (AppHost.GetInstance().GetRecordingSettings().IsBusy())
                    {
                        foreach (var item in menu.Items)
                        {
                            if (item is MenuItem menuItem)
                                menuItem.Enabled = false;
                        }
                    }
                },
                KeepEvenIfEmpty = true,
            },
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976597), null), StringDecoder.GetString(1410055438)),
        ];

        TakeFocus(true);
        // The menu drops below the header's dropdown button. The same method serves the header
        // dropdown and the view.panelMenu command.
        headerRow.GetDropdownButton().TrackPopupMenu(m, Gravity.Bottom, PointerKind.Mouse);
    }

    void recordingSet_ItemAdded(int index, RecentFileEntry item)
    {
        // Set events carry set indices. Passing them straight to the list works because rows and
        // recordings share positions.
        list.InsertItem(index);
    }

    void recordingSet_ItemRemoved(int index, RecentFileEntry item)
    {
        list.DeleteItem(index);
    }

    void recordingSet_ItemMoved(int fromIndex, int toIndex)
    {
        list.MoveItem(fromIndex, toIndex);
        // After a move, the moved row becomes the only selection. A later move up or down then
        // acts on the same entry again.
        list.MoveCurrentItem(toIndex, SelectMode.Replace, true, true);
    }

    void recordingSet_ItemUpdated(int index, RecentFileEntry item)
    {
        // Returns null when that row has no live view, such as when it is scrolled out. It then
        // gets bound fresh in GetItemView when shown.
        var entry = list.FindActiveItem<RecordingRowView>(index);
        if (entry != null)
        {
            entry.RefreshDisplay(item);
        }
    }

    void recordingSet_Reloaded()
    {
        // Used for the set's whole-set change notification and after switching sets. The list asks
        // again for the count and the rows.
        list.ReloadData();
    }

    void togglePinned(RecentFileEntry entry)
    {
        recordingSet.SetPinned(entry, !entry.Pinned);
    }

    void IVirtualListProvider.SetList(VirtualList list)
    {
    }

    int IVirtualListProvider.GetItemCount()
    {
        // With no set loaded the list is empty, so none of the index-based members are reached
        // with a null set through the list.
        if (recordingSet == null)
            return 0;

        return recordingSet.GetRecordings().Count;
    }

    bool IVirtualListProvider.IsHeaderItem(int item)
    {
        return false;
    }

    View IVirtualListProvider.GetItemView(int item)
    {
        // Reuses a retired row view when one is available, then binds it to the entry at that
        // position.
        var v = list.CreateReusableView<RecordingRowView>();
        v.BindRecording(recordingSet.GetRecordings()[item]);
        return v;
    }

    Size IVirtualListProvider.GetItemSize(int item)
    {
        throw new NotSupportedException();
    }

    string IVirtualListProvider.GetItemAutomationText(int item)
    {
        return null;
    }

    public ICommandTarget GetCommandTarget(string subTarget)
    {
        // The sub-target name is not used; every request gets the same dispatcher.
        return dispatcher;
    }

    [CommandState("edit.delete")]
    [CommandState("edit.deleteKeepConnections")]
    [CommandState("edit.rename")]
    CommandState commandState_SelectedOrOnlyOne()
    {
        // Delete and rename are enabled by any selection. Rename still does nothing unless exactly
        // one in-range row is selected.
        if (!list.SelectedItems.Any())
            return CommandState.IsDisabled;
        return CommandState.Default;
    }

    IEnumerable<RecentFileEntry> getSelectedRecordings()
    {
        if (recordingSet == null)
            return Enumerable.Empty<RecentFileEntry>();

        // Indices at or past the current count are dropped, so a selection left over from a
        // shrunken set yields no entry. The query is lazy and is evaluated again against the set
        // each time it is enumerated.
        return list.SelectedItems
            .Where(f => f < recordingSet.GetRecordings().Count)
            .Select(f => recordingSet.GetRecordings()[f]);
    }

    [Command("edit.delete")]
    [Command("edit.deleteKeepConnections")]
    void command_Delete()
    {
        // The selection is copied before deleting. The lazy query reads list.SelectedItems, and
        // removals change the list as they happen.
        var selectedItems = getSelectedRecordings().ToList();
        if (selectedItems.Count == 0)
            return;

        // Pinned entries?
        if (selectedItems.Count(e => e.Pinned) > 0)
        {
            if (!MessageBox.PromptYesNo("PROMPT_DELETEPINNED"))
                return;
        }

        foreach (var e in selectedItems)
        {
            recordingSet.DeleteRecording(e);
        }
    }

    [CommandState("view.openInShell")]
    CommandState commandState_OpenInShell()
    {
        if (!getSelectedRecordings().Any())
            return CommandState.IsDisabled;

        return CommandState.Enabled;
    }

    [Command("view.openInShell")]
    void command_OpenInShell()
    {
        var selectedItems = getSelectedRecordings().ToList();
        if (selectedItems.Count == 0)
            return;

        // Any files for the selected items?
        var files = selectedItems.Select(x => x.FindPrimaryFile())
                                 .Concat(selectedItems.Select(x => x.FindFallbackFile()))
                                 .Where(x => x != null);
        if (files.Any())
        {
            Platform.SelectFilesInShell(files);
            return;
        }

        // Otherwise show the recording set folder
        if (recordingSet != null)
        {
            Platform.OpenFolderInShell(recordingSet.GetEffectiveFolder());
        }
    }

    int getSingleSelection()
    {
        // Returns the index only when exactly one row is selected and it lies inside the set;
        // otherwise it returns -1.
        if (list.SelectedItems.Count() != 1)
            return -1;

        var rc = list.SelectedItems.First();
        if (rc >= recordingSet.GetRecordings().Count)
            return -1;

        return rc;
    }

    [CommandState("edit.moveUp")]
    CommandState commandState_MoveUp()
    {
        // Disabled for -1 (no valid single selection) and for 0, the top row, which cannot move
        // up.
        if (getSingleSelection() <= 0)
            return CommandState.IsDisabled;

        return CommandState.Default;
    }

    [CommandState("edit.moveDown")]
    CommandState commandState_MoveDown()
    {
        int sel = getSingleSelection();
        // With 5 recordings, a selection at 4 gives 4 + 1 >= 5, so the command is disabled; 3 is
        // still allowed.
        if (sel < 0 || sel + 1 >= recordingSet.GetRecordings().Count)
            return CommandState.IsDisabled;

        return CommandState.Default;
    }

    [Command("edit.moveUp")]
    void command_MoveUp()
    {
        int sel = getSingleSelection();
        if (sel > 0)
            recordingSet.MoveRecording(sel, sel - 1);
    }

    [Command("edit.moveDown")]
    void command_MoveDown()
    {
        int sel = getSingleSelection();
        if (sel < 0)
            return;

        if (sel + 1 < recordingSet.GetRecordings().Count)
            recordingSet.MoveRecording(sel, sel + 1);
    }

    [Command("edit.rename")]
    void command_Rename()
    {
        int sel = getSingleSelection();
        if (sel < 0)
            return;

        var recording = recordingSet.GetRecordings()[sel];
        // The dialog's check rejects a name already used by a different entry. The entry being
        // renamed may keep its own name.
        var dlg = new TextInputDialog4(Localizer.Translate("RENAMERecording", null), recording.GetDisplayPath(), name =>
        {
            var existing = recordingSet.FindRecording(name);
            if (existing != null && existing != recording)
                throw new InvalidOperationException(Localizer.Translate("ERROR_RECEIXTS", null));
        });
        if (!dlg.DoModal())
            return;
        try
        {
            // Failures from the set are shown as an error naming the rejected text; the dialog is
            // not reopened.
            recordingSet.RenameRecording(recording, dlg.GetResultText());
        }
        catch (Exception ex)
        {
            MessageBox.Error(string.Format(Localizer.Translate("Failed to rename recording to '{0}'", null), dlg.GetResultText()), ex);
        }
    }

    [CommandState("recordings|edit.deleteUnpinned")]
    CommandState commandState_DeleteUnpinned()
    {
        // Enabled only if a set is loaded and at least one of its entries is unpinned.
        if (recordingSet != null && recordingSet.GetRecordings().Any(x => !x.Pinned))
            return CommandState.Enabled;

        return CommandState.IsDisabled;
    }

    [Command("recordings|edit.deleteUnpinned")]
    void command_DeleteUnpinned()
    {
        // ToList snapshots the matches first, because DeleteRecording changes the collection being
        // filtered.
        foreach (var e in recordingSet.GetRecordings().Where(x => !x.Pinned).ToList())
        {
            recordingSet.DeleteRecording(e);
        }
    }

    [CommandState("recordings|edit.clearList")]
    CommandState commandState_ClearList()
    {
        if (recordingSet != null && recordingSet.GetRecordings().Count > 0)
            return CommandState.Enabled;

        return CommandState.IsDisabled;
    }

    [Command("recordings|edit.clearList")]
    void command_ClearList()
    {
        recordingSet.ClearRecordings();
        // The list is reloaded explicitly after clearing.
        list.ReloadData();
    }

    sealed class ThemeData
    {
        public IDrawable Selection;
    }

    sealed class RecordingRowView : LinearLayout
    {
        TextView name;
        TextView time;
        Button pinned;
        /// <summary>
        /// The bound entry. The pin button and the length text both read it, and it is cleared when
        /// the view is retired.
        /// </summary>
        RecentFileEntry recording;

        public RecordingRowView() : base(Orientation.Horizontal)
        {
            ThemeClass = "RecordingsEntry";
            Gravity = Gravity.Top;
            Spacing = 2;

            InitSubViews =
            [
                pinned = new Button("")
                {
                    ThemeClass = "Pin",
                    Width = 24,
                    Height = AutoSize.FillParent,
                    TakesFocus = false,
                    Click = () =>
                    {
                        // The click goes up to the owning panel, which flips the pinned flag
                        // through the set.
                        SuperviewOfType<RecordingListPanel>().togglePinned(recording);
                    }
                },
                name = new TextView()
                {
                    ThemeClass = "RecordingsEntryName",
                    Text = "",
                    Width = AutoSize.FillParent,
                    Height = AutoSize.WrapContent,
                    MaxLines = 1
                },
                time = new TextView()
                {
                    ThemeClass = "RecordingsEntryLength",
                    Text = "",
                    Width = AutoSize.WrapContent,
                    Height = AutoSize.WrapContent,
                    MaxLines = 1,
                    MarginRight = 10,
                },
            ];

        }

        protected override void OnRetireView()
        {
            // Dropping the entry means a retired view holds no recording until BindRecording gives
            // it a new one.
            recording = null;
            base.OnRetireView();
        }

        public void BindRecording(RecentFileEntry entry)
        {
            recording = entry;
            RefreshDisplay(entry);
        }

        public void RefreshDisplay(RecentFileEntry entry)
        {
            name.Text = entry.GetDisplayPath();
            pinned.StateChecked = entry.Pinned;
            // The length is rounded to the nearest whole second, then shown as minutes and
            // two-digit seconds. For example, 125.6 becomes 126, shown as 2:06. It reads the bound
            // field rather than the argument.
            time.Text = $"{(int)(recording.Length + 0.5) / 60}:{((int)(recording.Length + 0.5) % 60):00}";
        }

        protected override void OnDraw(DrawingContext dc)
        {
            base.OnDraw(dc);
        }
    }
}
