/*
 * Shows a scrolling, filterable list of MIDI monitor items in a virtual list. Every added item
 * goes into _messages. TestAndAddFilteredItem then updates note pairing and, if the item passes
 * the current MidiMonitorFilter, appends it to _filtered, the only list the virtual list reads
 * through GetItemCount and GetItemView. _activeNotes remembers the latest note-on per channel and
 * note, so that a later note-on or note-off can clear its paired state and rebind its visible row.
 * StatusReported must be assigned, and SetFilter called, before MidiEventKey or EventMatch items
 * arrive, since both are used without a null check. Commands, the context menu and the Select
 * methods all work on indices into _filtered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cantabile;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.GuiKit.DataTransfer;

public sealed class MidiMonitorView : VirtualListHost, IProvideCommandTarget
{
    private CommandDispatcher _commandDispatcher;
    public Action<string> StatusReported = null!;
    /// <summary>
    /// Set from the clock once, at construction, in this code. It is the start time of the first
    /// filtered item and the reference time passed to every row Bind and to the copy formatting.
    /// </summary>
    private uint _lastMessageTimestamp;
    private MidiMonitorFilter _filter = null!;
    /// <summary>
    /// Keyed by GetNoteKey. Each value is the note-on item currently marked paired for that channel
    /// and note.
    /// </summary>
    private Dictionary<int, MidiEventKey> _activeNotes = new();
    private List<TimeRangeItem> _messages = new();
    private List<TimeRangeItem> _filtered = new();

    public MidiMonitorView() : base(MakeColumns())
    {
        Id = StringDecoder.GetString(1409958706);
        Width = AutoSize.FillParent;
        Height = AutoSize.FillParent;

        _lastMessageTimestamp = Clock.GetTickCount();
        _commandDispatcher = new CommandDispatcher(this);
        GetVirtualList().HighlightSingleSelection = true;
    }

    ICommandTarget? IProvideCommandTarget.GetCommandTarget(string path) => _commandDispatcher;

    // Update status line
    private void UpdateStatus()
    {
        int display = _filtered.Count;
        int all = _messages.Count;

        // Reports one of three messages: nothing received, all shown, or shown-of-total when the
        // filter hides some (for example 3 of 10). The singular or plural word is chosen by
        // whether the total is exactly 1.
        if (all == 0)
        {
            StatusReported(Localizer.Translate(StringDecoder.GetString(1409958727), null));
        }
        else if (display == all)
        {
            StatusReported(string.Format(Localizer.Translate(StringDecoder.GetString(1409958742), null), all, all == 1 ? Localizer.Translate(StringDecoder.GetString(1410070418), null) : Localizer.Translate(StringDecoder.GetString(1409958768), null)));
        }
        else
        {
            StatusReported(string.Format(Localizer.Translate(StringDecoder.GetString(1409958787), null), display, all, all == 1 ? Localizer.Translate(StringDecoder.GetString(1410070418), null) : Localizer.Translate(StringDecoder.GetString(1409958768), null)));
        }
    }

    private int GetNoteKey(MidiMessage message)
    {
        // Shifts the channel above bit 16 and ORs in the first data value, so each channel and
        // note pair gets its own key. Channel 2, note 60 gives 2 << 16 | 60 = 131132.
        return message.GetChannel() << 16 | message.GetData1Value();
    }

    /// <summary>
    /// Marks every tracked note-on as unpaired, rebinds its row if one is realized, and then
    /// forgets them all, so later note-offs find no match.
    /// </summary>
    public void RefreshActiveNotes()
    {
        foreach (var i in _activeNotes)
        {
            i.Value.SetPaired(false);
            GetVirtualList().FindActiveItem<MidiMonitorRow>(_filtered.IndexOf(i.Value))?.Bind(i.Value, _lastMessageTimestamp);
        }
        _activeNotes.Clear();
    }

    public void SetFilter(MidiMonitorFilter filter)
    {
        _filter = filter;
    }

    /// <summary>
    /// Note tracking runs for every MidiEventKey before the filter test, so pairing follows the
    /// full stream even for notes the filter hides. A note-on unpairs and replaces any earlier
    /// note-on with the same key. A note-off unpairs that note-on and drops the key. Items that are
    /// neither MidiEventKey nor EventMatch always pass.
    /// </summary>
    private bool TestAndAddFilteredItem(TimeRangeItem item)
    {
        if (item is MidiEventKey key)
        {
            var message = key.GetMessage();
            if (message.IsNoteOn())
            {
                // The new note-on shows as paired until a note-off or a newer note-on with the
                // same key arrives, or until RefreshActiveNotes runs.
                key.SetPaired(true);
                int noteKey = GetNoteKey(message);
                if (_activeNotes.TryGetValue(noteKey, out var previous) && previous != key)
                {
                    previous.SetPaired(false);
                    GetVirtualList().FindActiveItem<MidiMonitorRow>(_filtered.IndexOf(previous))?.Bind(previous, _lastMessageTimestamp);
                }
                _activeNotes[noteKey] = key;
            }
            else if (message.IsNoteOff())
            {
                int noteKey = GetNoteKey(message);
                if (_activeNotes.TryGetValue(noteKey, out var previous))
                {
                    previous.SetPaired(false);
                    GetVirtualList().FindActiveItem<MidiMonitorRow>(_filtered.IndexOf(previous))?.Bind(previous, _lastMessageTimestamp);
                }
                _activeNotes.Remove(noteKey);
            }

            if (!_filter.PassesFilter(key.GetMessage()))
                return false;
        }
        else if (item is EventMatch match && !_filter.PassesFilter(match.GetTemplate()))
        {
            return false;
        }

        // The first filtered item starts at _lastMessageTimestamp and each later one at the
        // current time of the item filtered before it. StartTime therefore depends on which items
        // the filter lets through.
        if (_filtered.Count == 0)
            item.StartTime = _lastMessageTimestamp;
        else
            item.StartTime = _filtered[_filtered.Count - 1].GetCurrentTime();

        _filtered.Add(item);
        return true;
    }

    /// <summary>
    /// SetFilter only stores the filter, so this is what rebuilds _filtered over all messages. It
    /// then reloads the list and moves the current item to the last row.
    /// </summary>
    public void ApplyFilter()
    {
        _filtered.Clear();
        foreach (var m in _messages)
        {
            TestAndAddFilteredItem(m);
        }
        GetVirtualList().ReloadItems();

        // Scroll to bottom
        if (_filtered.Count > 0)
        {
            GetVirtualList().MoveCurrentItem(_filtered.Count - 1, SelectMode.Default, true, true);
        }

        UpdateStatus();
    }

    public void AddItem(TimeRangeItem item)
    {
        // Check if we're scrolled to the bottom
        bool scrolledToBottom = true;
        // With an empty list, or with no selection at all, scrolledToBottom stays true. It turns
        // false as soon as any selected index is not the last row; for example, a selection of {3,
        // 9} with 10 rows.
        if (_filtered.Count != 0)
        {
            foreach (var s in GetVirtualList().SelectedItems)
            {
                if (s != _filtered.Count - 1)
                    scrolledToBottom = false;
            }
        }

        // Add new item
        _messages.Add(item);
        // The item stays in _messages whether or not it passes, so a later ApplyFilter can show
        // it. Only a passing item is inserted, as the new last row, and the view follows it only
        // if it was already at the bottom.
        if (TestAndAddFilteredItem(item))
        {
            GetVirtualList().InsertItem(_filtered.Count - 1);
            if (scrolledToBottom)
            {
                GetVirtualList().MoveCurrentItem(_filtered.Count - 1, SelectMode.Default, true, true);
            }
        }

        UpdateStatus();
    }

    /// <summary>
    /// Appends all items, filters them one by one, and then reloads the whole list rather than
    /// inserting rows. Unlike AddItem, it always moves to the last row.
    /// </summary>
    public void AddItems(IEnumerable<TimeRangeItem> messages)
    {
        _messages.AddRange(messages);
        foreach (var m in messages)
        {
            TestAndAddFilteredItem(m);
        }
        GetVirtualList().ReloadItems();

        // Scroll to bottom
        if (_filtered.Count > 0)
        {
            GetVirtualList().MoveCurrentItem(_filtered.Count - 1, SelectMode.Default, true, true);
        }

        UpdateStatus();
    }

    /// <summary>
    /// Empties both item lists and reloads. _activeNotes is not touched here.
    /// </summary>
    public void ClearItems()
    {
        _messages.Clear();
        _filtered.Clear();
        GetVirtualList().ReloadData();
        UpdateStatus();
    }

    public override Size GetItemSize(int idx)
    {
        return new(0, 18);
    }

    public override int GetItemCount()
    {
        return _filtered.Count;
    }

    /// <summary>
    /// Rows are recycled: a reusable MidiMonitorRow is rebound when the list has one, otherwise a
    /// new row is created.
    /// </summary>
    public override View GetItemView(int idx)
    {
        var v = GetVirtualList().GetReusableView<MidiMonitorRow>() ?? new MidiMonitorRow();
        v.Bind(_filtered[idx], _lastMessageTimestamp);

        return v;
    }

    /// <summary>
    /// Builds four columns with widths 100, 60, 220 and 150. Keys and titles come from
    /// StringDecoder.GetString, and the titles are localized.
    /// </summary>
    private static Column[] MakeColumns()
    {
        return
        [
            new Column { Key = StringDecoder.GetString(1409958823), Title = Localizer.Translate(StringDecoder.GetString(1409958828), null), Width = 100 },
            new Column { Key = StringDecoder.GetString(1410070383), Title = Localizer.Translate(StringDecoder.GetString(1410016242), null), Width = 60 },
            new Column { Key = StringDecoder.GetString(1410070418), Title = Localizer.Translate(StringDecoder.GetString(1409958850), null), Width = 220 },
            new Column { Key = StringDecoder.GetString(1410058457), Title = Localizer.Translate(StringDecoder.GetString(1410026162), null), Width = 150 },
        ];
    }

    /// <summary>
    /// Writes one line per item: a time range against the previous item's time (0 for the first),
    /// then label, description and long description. The first three fields are left-aligned and
    /// padded to 20, 10 and 40 characters, and every field is joined by the same separator string.
    /// The result goes to the clipboard as DataFormats.Text.
    /// </summary>
    private void CopyHelper(IEnumerable<TimeRangeItem> items)
    {
        uint prevTimestamp = 0;

        var b = new StringWriter();
        foreach (var i in items)
        {
            b.WriteLine($"{TimeRangeItem.FormatTimeRange(i.GetCurrentTime(), prevTimestamp, _lastMessageTimestamp),-20}{StringDecoder.GetString(1410068699)}{i.GetLabel(),-10}{StringDecoder.GetString(1410068699)}{i.GetDescription(),-40}{StringDecoder.GetString(1410068699)}{i.GetLongDescription()}");
            prevTimestamp = i.GetCurrentTime();
        }

        var x = new DataBundle();
        x.Add(DataFormats.Text, b.ToString());
        x.SetClipboard();
    }

    // Copy selected items to the clipboard
    [Command("midiMonitorWindow.copy")]
    void CopyCommand()
    {
        // Selected indices are sorted, so the clipboard follows list order rather than selection
        // order, and are then mapped to items in _filtered.
        CopyHelper(GetVirtualList().SelectedItems.OrderBy(stupid_cs => stupid_cs).Select(stupid_cs => _filtered[stupid_cs]));
    }

    [Command("midiMonitorWindow.copyAll")]
    void CopyAllCommand()
    {
        // Copies every received message, including those the filter hides.
        CopyHelper(_messages);
    }

    [Command("midiMonitorWindow.selectAll")]
    void SelectAllCommand()
    {
        // Moves to row 0 without selecting, then extends the selection to the last row, so every
        // filtered row ends up selected.
        if (_filtered.Count > 0)
        {
            GetVirtualList().MoveCurrentItem(0, SelectMode.MoveOnly, false, true);
            GetVirtualList().MoveCurrentItem(_filtered.Count - 1, SelectMode.Extend, true, true);
        }
    }

    /// <summary>
    /// If fewer matches are visible than originalMessageCount, filtering is on, the list is not
    /// empty and the user agrees, then EnableFiltering is cleared, the list is refiltered and the
    /// search runs again. The second run cannot prompt, because the flag is now clear. Passing -1
    /// never prompts, since a count is never below -1.
    /// </summary>
    public void SelectMatching(Func<TimeRangeItem, bool> match, int originalMessageCount)
    {
        var newSelection = Enumerable.Range(0, _filtered.Count).Where(i => match(_filtered[i])).ToList();
        GetVirtualList().SelectedItems = newSelection;
        GetVirtualList().TakeFocus(false);

        // Check for hidden items and prompt to change filter
        if (newSelection.Count < originalMessageCount && (_filter.Flags & MidiMonitorFlags.EnableFiltering) != 0 && _filtered.Count != 0 && MessageBox.PromptYesNo(StringDecoder.GetString(1409958862)))
        {
            _filter.Flags &= ~MidiMonitorFlags.EnableFiltering;
            ApplyFilter();
            SelectMatching(match, originalMessageCount);
        }
    }

    public void SelectMatchingEvent(MidiMessage to, int originalMessageCount)
    {
        SelectMatching(x => x.Accepts(to), originalMessageCount);
    }

    public void SelectMatchingCriteria(MidiCompositeEvent2 criteria, int originalMessageCount)
    {
        SelectMatching(x => x.Accepts(criteria), originalMessageCount);
    }

    /// <summary>
    /// Starting from idx, selects other events with the same channel and note number. From a
    /// note-on or PolyKeyPressure it scans forward, collecting note-offs and PolyKeyPressure until
    /// the next note-on. From a note-off or PolyKeyPressure it scans backward, collecting note-ons
    /// and PolyKeyPressure until the previous note-off. For example, rows [on 60, pressure 60, off
    /// 60, on 60] with idx 0 select rows 0, 1 and 2.
    /// </summary>
    public void SelectRelatedItems(int idx, MidiMessage to)
    {
        var sel = new List<int>();
        sel.Add(idx);

        // Scan forward for synchronized notes
        if (to.IsNoteOn() || to.GetStatusKind() == MidiStatus.PolyKeyPressure)
        {
            for (int i = idx + 1; i < _filtered.Count; i++)
            {
                if (_filtered[i] is not MidiEventKey key)
                    continue;

                var m = key.GetMessage();
                if (!m.IsNoteOn() && !m.IsNoteOff() && m.GetStatusKind() != MidiStatus.PolyKeyPressure)
                    continue;

                if (m.GetChannel() == to.GetChannel() && m.GetData1Value() == to.GetData1Value())
                {
                    if (m.IsNoteOn())
                        break;
                    sel.Add(i);
                }
            }
        }

        // Scan backward for synchronized notes
        if (to.IsNoteOff() || to.GetStatusKind() == MidiStatus.PolyKeyPressure)
        {
            for (int i = idx - 1; i >= 0; i--)
            {
                if (_filtered[i] is not MidiEventKey key)
                    continue;

                var m = key.GetMessage();
                if (!m.IsNoteOn() && !m.IsNoteOff() && m.GetStatusKind() != MidiStatus.PolyKeyPressure)
                    continue;

                if (m.GetChannel() == to.GetChannel() && m.GetData1Value() == to.GetData1Value())
                {
                    if (m.IsNoteOff())
                        break;
                    sel.Add(i);
                }
            }
        }

        GetVirtualList().SelectedItems = sel;
    }

    /// <summary>
    /// Builds its own menu only when exactly one row is selected; otherwise the base class handles
    /// the event. Note and PolyKeyPressure events offer related-item selection. Other items offer
    /// matching selection with -1, so no filter prompt appears. Any MidiEventKey also gets a hex
    /// dump entry.
    /// </summary>
    protected override void OnContextMenu(PointerKind kind, View? target, Vector? location)
    {
        if (GetVirtualList().SelectedCount == 1)
        {
            var idx = GetVirtualList().SelectedItems.First();
            var item = _filtered[idx];

            var menu = new Menu(null);
            var key = item as MidiEventKey;
            if (key != null && (key.GetMessage().IsNoteOff() || key.GetMessage().IsNoteOn() || key.GetMessage().GetStatusKind() == MidiStatus.PolyKeyPressure))
            {
                menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1409958502), null), null) { Clicked = _ => SelectRelatedItems(idx, key.GetMessage()) });
            }
            else
            {
                menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1409958530), null), null)
                {
                    Clicked = _ =>
                    {
                        if (key != null)
                        {
                            SelectMatchingEvent(key.GetMessage(), -1);
                            return;
                        }
                        if (item is EventMatch match)
                            SelectMatchingCriteria(match.GetTemplate(), -1);
                    }
                });
            }
            if (key != null)
                menu.Items.Add(new MenuItem(StringDecoder.GetString(1409958558), null) { Clicked = _ => new HexDumpDialog(key.GetMessage()).DoModal() });

            // Without a pointer location, the menu opens at the centre of the selected row,
            // converted from list coordinates to this view's.
            location ??= GetVirtualList().ConvertCoordsTo(this, GetVirtualList().GetItemRect(idx).Center);
            TrackPopupMenu(menu, location.Value, kind);
        }
        else
        {
            base.OnContextMenu(kind, target, location);
        }
    }

    /// <summary>
    /// One list row of four text cells. Bind fills them from a TimeRangeItem and marks all four
    /// inactive when the item is an EventMatch.
    /// </summary>
    private sealed class MidiMonitorRow : ThemedControl
    {
        private MidiMonitorCell _timeCell;
        private MidiMonitorCell _labelCell;
        private MidiMonitorCell _descriptionCell;
        private MidiMonitorCell _detailCell;
        private TimeRangeItem? _item;

        public MidiMonitorRow() : base(StringDecoder.GetString(1410057566))
        {
            InitSubViews = new View[]
            {
                _timeCell = new MidiMonitorCell(),
                _labelCell = new MidiMonitorCell(),
                _descriptionCell = new MidiMonitorCell(),
                _detailCell = new MidiMonitorCell(),
            };
        }

        public override string OnGetClassName()
        {
            return StringDecoder.GetString(1409958690);
        }

        public void Bind(TimeRangeItem item, uint startTime)
        {
            _item = item;
            _labelCell.Text = _item.GetLabel();
            _descriptionCell.Text = _item.GetDescription();
            _detailCell.Text = _item.GetLongDescription();

            bool inactive = item is EventMatch;
            _timeCell.SetInactive(inactive);
            _labelCell.SetInactive(inactive);
            _descriptionCell.SetInactive(inactive);
            _detailCell.SetInactive(inactive);

            // The time text is the item's elapsed time measured against startTime, which this view
            // passes as _lastMessageTimestamp.
            _timeCell.Text = _item.FormatElapsed(startTime);
        }
    }

    /// <summary>
    /// A single-line text cell that fills its row's width. SetInactive only sets StateInactive.
    /// </summary>
    private sealed class MidiMonitorCell : TextView
    {
        public MidiMonitorCell() : base(StringDecoder.GetString(1410052408))
        {
            Width = AutoSize.FillParent;
            Height = 24;
            MaxLines = 1;
        }

        public void SetInactive(bool inactive)
        {
            StateInactive = inactive;
        }
    }
}
