/*
 * Keeps a sorted, deduplicated summary of incoming MIDI traffic: one row per distinct channel
 * message or composite event key, grouped under a header row per channel or master value.
 * HandleMidiEvent and HandleCompositeEvent build a (group, kind, tie breaker) key in the shared
 * _filter and binary search _filteredEvents with it. A match has its count bumped and its row
 * reloaded; otherwise a new row is inserted at the search's insertion point, followed by the group
 * header if it is missing. The panel is its own list provider, binding headers to HeaderView and
 * all other rows to EventRowView. A context menu on a single selected event row passes that row's
 * event and count to the monitor view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Core;
using Topten.GuiKit;

public sealed class VirtualListPanel : LinearLayout, IVirtualListProvider
{
    /// <summary>
    /// The list view whose items mirror _filteredEvents index for index; every insert into the list
    /// is paired with InsertItem on this view so the two stay aligned.
    /// </summary>
    VirtualList _eventList;
    /// <summary>
    /// One reusable search key that also serves as the comparer; every SetKey call overwrites the
    /// previous key, so a key is only valid until the next handler or header lookup runs.
    /// </summary>
    SortKeyComparer _filter = new SortKeyComparer();
    /// <summary>
    /// Must stay sorted by the SortKeyComparer order (group, kind, tie breaker), because
    /// BinarySearch results are only meaningful on a list ordered by the same comparer.
    /// </summary>
    List<ListRow> _filteredEvents = new List<ListRow>();

    public VirtualListPanel() : base(Orientation.Vertical)
    {
        _eventList = new VirtualList
        {
            Width = AutoSize.FillParent,
            Height = AutoSize.FillParent,
            MultiSelect = false
        };

        Id = "midi_view";
        ThemeClass = "midi_view";
        MinHeight = 20;

        InitSubViews = new View[] {
            new ScrollView
            {
                ThemeClass = null,
                ContentView = _eventList,
            },
        };

        // The cast assumes the list's layout is a VirtualListVerticalLayout and throws
        // InvalidCastException otherwise; every row, header or not, gets the 22 unit height.
        _eventList.Provider = this;
        ((VirtualListVerticalLayout)_eventList.ListLayout).FixedItemHeight = 22;
    }

    /// <summary>
    /// Empties the rows and reloads the list so the view shows no items; counts start again from 1
    /// for each key seen afterwards.
    /// </summary>
    public void Reset()
    {
        _filteredEvents.Clear();
        _eventList.ReloadData();
    }

    public void HandleMidiEvent(MidiMessage ev)
    {
        // Ignore system messages
        if ((ev.Status & 0xF0) == 0xF0)
            return;

        // Ignore notes and poly aftertouch
        if (ev.IsNoteOn() || ev.IsNoteOff() || ev.GetStatusKind() == MidiStatus.PolyAftertouch)
            return;

        // The key must equal what EventRow reports for the same message (channel, status kind as a
        // byte, controller number or 0), or the search misses and a duplicate row is added.
        _filter.SetKey(ev.GetChannel(), (byte)ev.GetStatusKind(), ev.IsControlChange() ? ev.RequireControllerNumber() : 0);

        // BinarySearch returns the index of an equal key, or the bitwise complement of the
        // insertion point when none is found. Example: with a header (0,-1,-1) and a row (0,K,7),
        // a message keyed (0,K,10) returns ~2, so the row goes in at 2.
        int index = _filteredEvents.BinarySearch(_filter, _filter);
        if (index >= 0)
        {
            // Update the entry
            ((EventRow)_filteredEvents[index]).Update(ev);
            // The row's key is unchanged by Update, so its place in the sorted list stays valid
            // and only the item needs redrawing.
            _eventList.ReloadItem(index);
        }
        else
        {
            // Add a new entry
            LogEvent(~index, new EventRow(ev));
            // Runs after the row insert and resets _filter to the header key; the header then
            // lands in front of the row, since its kind of -1 sorts below any status byte.
            LogEvent(ev.GetChannel(), string.Format(StringDecoder.GetString(1409999556), ev.GetChannel() + 1));
        }
    }

    static int ConvertMidiCompositeEventKindToInt(MidiCompositeEvent2 ev)
    {
        switch (ev.Kind)
        {
            case MidiCompositeEventKind.FineController:
            case MidiCompositeEventKind.BankedProgramChange:
            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
                return ev.Channel;

            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
                return 1000 + ev.Value;

            default:
                return -1;
        }
    }

    static bool IsControllerEvent(MidiCompositeEvent2 ev)
    {
        switch (ev.Kind)
        {
            case MidiCompositeEventKind.Controller:
            case MidiCompositeEventKind.FineController:
                return true;

            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
                return true;
        }

        return false;
    }

    static bool IsMasterEvent(MidiCompositeEvent2 ev)
    {
        switch (ev.Kind)
        {
            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Only kinds that ConvertMidiCompositeEventKindToInt maps to a group are shown: fine
    /// controller, banked program change, RPN and NRPN are grouped by channel, and master volume
    /// and balance by 1000 + Value. Plain Controller and every other kind return -1 and are
    /// dropped.
    /// </summary>
    public void HandleCompositeEvent(MidiCompositeEvent2 ev)
    {
        // Find the filter channel/number
        var channel = ConvertMidiCompositeEventKindToInt(ev);
        if (channel == -1)
            return;

        // Kind is offset by 1000 and the tie breaker is Value only for controller-type kinds; this
        // must match what CompositeEventRow reports for GetKind and GetTieBreaker.
        _filter.SetKey(channel, 1000 + (int)ev.Kind, IsControllerEvent(ev) ? ev.Value : 0);

        int index = _filteredEvents.BinarySearch(_filter, _filter);
        if (index >= 0)
        {
            // Update the entry
            ((CompositeEventRow)_filteredEvents[index]).Update(ev);
            _eventList.ReloadItem(index);
        }
        else
        {
            // Add a new entry
            LogEvent(~index, new CompositeEventRow(ev));

            // Master rows were grouped under 1000 + Value, so their header uses that same group
            // with a Value-based label; all other rows get the one-based channel header.
            if (IsMasterEvent(ev))
                LogEvent(1000 + ev.Value, string.Format(StringDecoder.GetString(1409972516), ev.Value));
            else
                LogEvent(ev.Channel, string.Format(StringDecoder.GetString(1409999556), ev.Channel + 1));
        }
    }

    /// <summary>
    /// Inserts the row into the backing list and tells the view about the same index; both steps
    /// are needed, or later indices would point at the wrong rows.
    /// </summary>
    void LogEvent(int listIndex, ListRow ev)
    {
        _filteredEvents.Insert(listIndex, ev);
        _eventList.InsertItem(listIndex);
    }

    // Log a header entry
    void LogEvent(int channel, string display)
    {
        // Kind and tie breaker of -1 make the header key sort ahead of rows with a non-negative
        // kind in the same group; a header that already exists is left alone, so each group gets
        // at most one.
        _filter.SetKey(channel, -1, -1);

        int index = _filteredEvents.BinarySearch(_filter, _filter);
        if (index >= 0)
            return;

        LogEvent(~index, new HeaderRow(channel, display));
    }

    void IVirtualListProvider.SetList(VirtualList list)
    {
    }

    int IVirtualListProvider.GetItemCount()
    {
        return _filteredEvents.Count;
    }
    
    /// <summary>
    /// Rows are typed by class: HeaderRow binds to a HeaderView, and anything else binds to an
    /// EventRowView. A reusable view of the right type is taken from the list when one is
    /// available.
    /// </summary>
    View IVirtualListProvider.GetItemView(int index)
    {
        var ev = _filteredEvents[index];

        // Header item?
        if (ev is HeaderRow headerRow)
        {
            var header = _eventList.GetReusableView<HeaderView>() ?? new HeaderView();
            header.Bind(headerRow);
            return header;
        }

        var view = _eventList.GetReusableView<EventRowView>() ?? new EventRowView();
        view.Bind(ev);
        return view;
    }

    /// <summary>
    /// Throws on any call; this provider supplies no per-item size.
    /// </summary>
    Size IVirtualListProvider.GetItemSize(int index)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Reports false for every index, including header rows.
    /// </summary>
    bool IVirtualListProvider.IsHeaderItem(int index)
    {
        return false;
    }

    string IVirtualListProvider.GetItemAutomationText(int index)
    {
        return string.Empty;
    }

    // Context menu to locate the selected event in the monitor
    protected override void OnContextMenu(PointerKind kind, View clickedView, Vector? point)
    {
        // The menu appears only for exactly one selected EventRow or CompositeEventRow; header
        // rows and other selections fall through to the base handler.
        if (_eventList.SelectedCount == 1)
        {
            var selectedItem = _eventList.SelectedItems.First();
            var selected = _filteredEvents[selectedItem];
            if (selected is EventRow || selected is CompositeEventRow)
            {
                var menu = new Menu
                {
                    InitItems = new MenuItem[]
                    {
                        new MenuItem(Localizer.Translate("EventViewer.ContextMenu.CopyToClipboard", null), null)
                        {
                            // The click handler works on the row captured when the menu was built,
                            // passing its stored event and running count to the monitor view.
                            Clicked = (m) =>
                            {
                                if (selected is EventRow eventRow)
                                {
                                    GetMidiMonitorView().SelectMatchingEvent(eventRow.GetEvent(), eventRow.GetCount());
                                }

                                if (selected is CompositeEventRow compositeEvent)
                                {
                                    GetMidiMonitorView().SelectMatchingCriteria(compositeEvent.GetEvent(), compositeEvent.GetCount());
                                }
                            }
                        }
                    }
                };
                // With no pointer location, the menu is placed at the centre of the selected
                // item's rectangle, converted from list coordinates into this panel's coordinates.
                TrackPopupMenu(menu, point ?? _eventList.ConvertCoordsTo(this, _eventList.GetItemRect(selectedItem).Center), kind);
                return;
            }
        }

        base.OnContextMenu(kind, clickedView, point);
    }

    MidiMonitorView GetMidiMonitorView()
    {
        // Walks up to the enclosing ApplicationView; this throws if the panel is not inside one,
        // since the result is used without a null check.
        return SuperviewOfType<ApplicationView>().GetActivityPanel();
    }

    sealed class LabelView : TextView
    {
        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
        }
    }

    // Header entry for a channel or master group
    sealed class HeaderRow : ListRow
    {
        /// <summary>
        /// Group value shared with the rows it heads: a channel number or 1000 + master value.
        /// </summary>
        int _group;
        string _label;

        public HeaderRow(int group, string label)
        {
            _group = group;
            _label = label;
        }

        public override int GetGroup() => _group;
        /// <summary>
        /// Kind and tie breaker of -1 keep the header ahead of its group's event rows in the sort
        /// order.
        /// </summary>
        public override int GetKind() => -1;
        public override int GetTieBreaker() => -1;
        public override string GetLabel() => _label;
        public override string GetDetail() => string.Empty;
    }

    // Sortable entry: ordered by group, then kind, then tie breaker
    abstract class ListRow
    {
        /// <summary>
        /// Sort keys used by SortKeyComparer; rows with all three equal are treated as the same
        /// entry.
        /// </summary>
        public abstract int GetGroup();
        public abstract int GetKind();
        public abstract int GetTieBreaker();
        public abstract string GetLabel();
        public abstract string GetDetail();
    }

    // Search key and comparer for the sorted list
    sealed class SortKeyComparer : ListRow, IComparer<ListRow>
    {
        /// <summary>
        /// Implements ListRow so it can be passed as the item to List.BinarySearch alongside itself
        /// as comparer.
        /// </summary>
        int _group;
        int _kind;
        int _tieBreaker;

        public override int GetGroup() => _group;
        public override int GetKind() => _kind;
        public override int GetTieBreaker() => _tieBreaker;

        public void SetKey(int group, int kind, int tieBreaker)
        {
            _group = group;
            _kind = kind;
            _tieBreaker = tieBreaker;
        }

        int IComparer<ListRow>.Compare(ListRow a, ListRow b)
        {
            // Compares group first, then kind, then tie breaker, each by subtraction; e.g. (3,5,0)
            // against (3,2,9) gives 0 then 3, so the first sorts after.
            int result = a.GetGroup() - b.GetGroup();
            if (result == 0)
            {
                result = a.GetKind() - b.GetKind();
                if (result == 0)
                {
                    result = a.GetTieBreaker() - b.GetTieBreaker();
                }
            }
            return result;
        }

        public override string GetLabel() => string.Empty;
        public override string GetDetail() => string.Empty;
    }

    // Entry for raw midi messages
    sealed class EventRow : ListRow
    {
        /// <summary>
        /// Latest raw message for this key; it is replaced on each update while the key stays the
        /// same.
        /// </summary>
        MidiMessage _event;
        /// <summary>
        /// Starts at 1, so the first raw message counts itself, as in CompositeEventRow.
        /// </summary>
        int _count = 1;

        public EventRow(MidiMessage ev)
        {
            _event = ev;
        }

        public MidiMessage GetEvent() => _event;
        public int GetCount() => _count;

        public override int GetGroup() => _event.GetChannel();
        public override int GetKind() => (byte)_event.GetStatusKind();

        /// <summary>
        /// Controller number for control changes and 0 otherwise, mirroring the key built in
        /// HandleMidiEvent.
        /// </summary>
        public override int GetTieBreaker()
        {
            if (!_event.IsControlChange())
                return 0;
            return _event.RequireControllerNumber();
        }

        public override string GetLabel()
        {
            switch (_event.GetStatusKind())
            {
                case MidiStatus.ControlChange:
                    string name = MidiMessage.GetControllerName(_event.RequireControllerNumber());
                    // Controllers without a known name are shown by number alone; named ones show
                    // number and name.
                    if (string.IsNullOrEmpty(name))
                        return string.Format(Localizer.Translate(StringDecoder.GetString(1409959199), null), _event.RequireControllerNumber());
                    return string.Format(Localizer.Translate(StringDecoder.GetString(1409959218), null), _event.RequireControllerNumber(), name);

                case MidiStatus.ProgramChange:
                    return Localizer.Translate(StringDecoder.GetString(1410025742), null);

                case MidiStatus.ChannelPressure:
                    return Localizer.Translate(StringDecoder.GetString(1410029926), null);

                case MidiStatus.PitchBend:
                    return Localizer.Translate(StringDecoder.GetString(1410029951), null);

                default:
                    return string.Empty;
            }
        }

        public override string GetDetail()
        {
            switch (_event.GetStatusKind())
            {
                case MidiStatus.ControlChange:
                    return _event.GetControllerValue().ToString();

                case MidiStatus.ProgramChange:
                    return _event.GetProgramNumber().ToString();

                case MidiStatus.ChannelPressure:
                    // Channel pressure shows its first data byte as the detail.
                    return _event.Data1.ToString();

                case MidiStatus.PitchBend:
                    return _event.GetPitchBendValue().ToString();

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Replaces the stored message and increments the count; the key fields must not change
        /// here, or the list order would break.
        /// </summary>
        public void Update(MidiMessage ev)
        {
            _event = ev;
            _count++;
        }
    }

    // Entry for composite midi events
    sealed class CompositeEventRow : ListRow
    {
        MidiCompositeEvent2 _event;
        int _count = 1;

        public CompositeEventRow(MidiCompositeEvent2 ev)
        {
            _event = ev;
        }

        public MidiCompositeEvent2 GetEvent() => _event;
        public int GetCount() => _count;

        /// <summary>
        /// Uses the same group mapping as HandleCompositeEvent so lookups find this row.
        /// </summary>
        public override int GetGroup() => ConvertMidiCompositeEventKindToInt(_event);
        public override int GetKind() => 1000 + (int)_event.Kind;

        /// <summary>
        /// Value serves as tie breaker only for controller-type kinds, matching the key built in
        /// HandleCompositeEvent.
        /// </summary>
        public override int GetTieBreaker()
        {
            if (!IsControllerEvent(_event))
                return 0;
            return _event.Value;
        }

        public override string GetLabel()
        {
            switch (_event.Kind)
            {
                case MidiCompositeEventKind.FineController:
                    return string.Format(Localizer.Translate(StringDecoder.GetString(1409959571), null), _event.Value);

                case MidiCompositeEventKind.BankedProgramChange:
                    return Localizer.Translate(StringDecoder.GetString(1410025928), null);

                case MidiCompositeEventKind.RpnCoarse:
                    return string.Format(Localizer.Translate(StringDecoder.GetString(1409959599), null), _event.Value);

                case MidiCompositeEventKind.RpnFine:
                    return string.Format(Localizer.Translate(StringDecoder.GetString(1409959616), null), _event.Value);

                case MidiCompositeEventKind.NRpnCoarse:
                    return string.Format(Localizer.Translate(StringDecoder.GetString(1409959643), null), _event.Value);

                case MidiCompositeEventKind.NRpnFine:
                    return string.Format(Localizer.Translate(StringDecoder.GetString(1409959667), null), _event.Value);

                case MidiCompositeEventKind.MasterVolume:
                    return Localizer.Translate(StringDecoder.GetString(1410025520), null);

                case MidiCompositeEventKind.MasterBalance:
                    return Localizer.Translate(StringDecoder.GetString(1410025540), null);

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Detail is the event's Parameter as text, for every kind.
        /// </summary>
        public override string GetDetail()
        {
            return _event.Parameter.ToString();
        }

        /// <summary>
        /// Keeps the key unchanged while replacing the event and counting one more occurrence.
        /// </summary>
        public void Update(MidiCompositeEvent2 ev)
        {
            _event = ev;
            _count++;
        }
    }

    sealed class HeaderView : TextView
    {
        private ListRow _row;

        public HeaderView()
        {
            ThemeClass = "msgFilter";
            Width = AutoSize.FillParent;
            Height = AutoSize.WrapContent;
            MaxLines = 1;
        }

        /// <summary>
        /// Must be called before RefreshDetail, which reads _row without a null check.
        /// </summary>
        public void Bind(HeaderRow row)
        {
            _row = row;
            Text = _row.GetLabel();
        }

        /// <summary>
        /// Replaces the text with the row's detail, which for a HeaderRow is an empty string.
        /// </summary>
        public void RefreshDetail()
        {
            Text = _row.GetDetail();
        }
    }

    sealed class EventRowView : LinearLayout
    {
        ListRow _row;
        TextView _label;
        TextView _detail;

        public EventRowView() : base(Orientation.Horizontal)
        {
            ThemeClass = "msgRow";
            Gravity = Gravity.Left | Gravity.CenterV;

            // The label fills the remaining width and may shrink to zero, while the detail keeps a
            // fixed 100-unit column on the right.
            InitSubViews = new View[]
            {
                _label = new LabelView
                {
                    ThemeClass = "msgEvent",
                    Text = "",
                    Width = AutoSize.FillParent,
                    Height = AutoSize.WrapContent,
                    MaxLines = 1,
                    MinWidth = 0,
                },
                _detail = new TextView
                {
                    Width = 100,
                    ThemeClass = "msgLabel",
                    MarginRight = 5,
                    MaxLines = 1,
                },
            };
        }

        /// <summary>
        /// Sets both texts from the row each time a view is bound, so a reused view shows no
        /// leftover text.
        /// </summary>
        public void Bind(ListRow row)
        {
            _row = row;
            _label.Text = _row.GetLabel();
            _detail.Text = _row.GetDetail();
        }

        /// <summary>
        /// Updates only the detail text; the label keeps the value set by Bind.
        /// </summary>
        public void RefreshDetail()
        {
            _detail.Text = _row.GetDetail();
        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            // Reads the Background drawable from this view's theme class data each time the theme
            // loads.
            Background = GetThemeClass<ThemeData>().Background;
        }

        class ThemeData
        {
            public IDrawable Background;
        }
    }
}
