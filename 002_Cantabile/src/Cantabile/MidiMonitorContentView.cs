/*
 * Shows incoming MIDI and controller events as a virtual table in the MIDI monitor window, keeping
 * every event received and a filtered subset that the table actually shows. Each new event is
 * appended to the full list and then passed through AddEventInternal, which updates held-note
 * tracking, applies the current settings filter and links the event's PrevTime to the event shown
 * before it. The table reads rows only from the filtered list, so Refilter rebuilds that list from
 * the full list whenever the settings change. Selection helpers, clipboard copy commands and a
 * context menu work on row indexes into the filtered list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using Cantabile.Core;
using Cantabile.Dialogs;
using Cantabile.Utils;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.GuiKit.DataTransfer;
using static Cantabile.Translation;

namespace Cantabile
{
    /// <summary>
    /// The content view for the MIDI monitor window
    /// </summary>
    public class MidiMonitorContentView : TableViewUngrouped, IProvideCommandTarget
    {
        /// <summary>
        /// Routes command ids to this view's [Command] methods; GetCommandTarget hands out this
        /// same dispatcher for every id.
        /// </summary>
        private CommandDispatcher _dispatcher;
        /// <summary>
        /// Receives the status text built by UpdateEventCountMessage. It is invoked without a null
        /// check, so it must be assigned before any event is added, refiltered or cleared.
        /// </summary>
        public Action<string>     EventCountMessage;

        /// <summary>
        /// Time in milliseconds taken when the view is constructed. All times shown are relative to
        /// it, and it also serves as the PrevTime of the first shown event.
        /// </summary>
        private uint _baseTime;
        private MidiMonitorSettings _settings;
        /// <summary>
        /// The note-on event that is currently sounding for each channel and note pair, keyed by
        /// KeyOfNoteEvent. This tracking runs even for events that the filter hides.
        /// </summary>
        private Dictionary<int, MidiMonitorEvent> _heldNotes = new Dictionary<int, MidiMonitorEvent>();
        /// <summary>
        /// Every event received since the last Clear, in arrival order, whether or not it passes
        /// the filter. Refilter and onCopyAll read from this list.
        /// </summary>
        private List<MidiMonitorEventBase> _allEvents = new List<MidiMonitorEventBase>();
        /// <summary>
        /// The events that passed the filter. A row index in the table is an index into this list.
        /// </summary>
        private List<MidiMonitorEventBase> _events = new List<MidiMonitorEventBase>();

        /// <summary>
        /// Defines a single row in the table...
        /// </summary>
        class RowView : TableRow
        {
            ValueField _timeLabel;
            ValueField _channelLabel;
            ValueField _eventLabel;
            ValueField _dataLabel;

            MidiMonitorEventBase _monitorEvent;

            public RowView() : base("TableRow_TopLevelItem")
            {
                InitSubViews = new View[]
                {
                    _timeLabel = new ValueField(),
                    _channelLabel = new ValueField(),
                    _eventLabel = new ValueField(),
                    _dataLabel = new ValueField(),
                };
            }

            public override string OnGetClassName()
            {
                return "MidiEvent";
            }

            /// <summary>
            /// Fills the row's four fields from the event. Rows are reused, so Init is called again
            /// whenever an event's Held state changes, which makes its "(Held)" label appear or go
            /// away.
            /// </summary>
            public void Init(MidiMonitorEventBase monitorEvent, uint baseTime)
            {
                // Get event
                _monitorEvent = monitorEvent;
                _channelLabel.Text = _monitorEvent.ChannelString;
                _eventLabel.Text = _monitorEvent.EventString;
                _dataLabel.Text = _monitorEvent.DataString;

                // Controller events are drawn dimmed so that they stand apart from raw MIDI
                // events.
                var dim = monitorEvent is MidiMonitorControllerEvent;
                _timeLabel.SetDim(dim);
                _channelLabel.SetDim(dim);
                _eventLabel.SetDim(dim);
                _dataLabel.SetDim(dim);

                _timeLabel.Text = _monitorEvent.TimeString(baseTime);
            }
        }

        /// <summary>
        /// A single value field...
        /// </summary>
        class ValueField : TextView
        {
            public ValueField() : base("X")
            {
                // Width -1 matches the size the content view gives itself. Each cell shows a
                // single line.
                Width = -1;
                Height = 24;
                MaxLines = 1;
            }

            public void SetDim(bool dim)
            {
                StateInactive = dim;
            }
        }

        /// <summary>
        /// Create the table header
        /// </summary>
        /// <returns>The table header info</returns>
        static Column[] CreateColumnDefinitions()
        {
            // The column order must match the order of the fields in RowView's InitSubViews: time,
            // channel, event, data.
            return new Column[] 
            {
                new Column()
                { 
                    Key = "time",
                    Title = T("Time (secs)"),
                    Width = 100
                },
                new Column()
                { 
                    Key = "channel",
                    Title = T("Channel"),
                    Width = 60, 
                },
                new Column()
                { 
                    Key = "event",
                    Title = T("Event"),
                    Width = 220, 
                },
                new Column()
                { 
                    Key = "data",
                    Title = T("Data"),
                    Width = 150, 
                },
            };
        }

        public MidiMonitorContentView()
            : base(CreateColumnDefinitions())
        {
            Id = "ContentPanel";
            Width = -1;
            Height = -1;
            // Timestamps shown later are measured from this moment.
            _baseTime = CoreEngine.SystemBaseTimeMS;

            _dispatcher = new CommandDispatcher(this);

            VirtualList.HighlightSingleSelection = true;
        }

        #region IProvideCommandTarget Members
        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            return _dispatcher;
        }
        #endregion

        /// <summary>
        /// Builds the status line. For example, 0 events gives "No events.", 5 of 5 gives "Showing
        /// all 5 events.", and 3 of 1200 gives "Showing 3 of 1,200 events." The {0:N0} format adds
        /// digit grouping according to the current culture.
        /// </summary>
        private void UpdateEventCountMessage()
        {
            int showing = _events.Count;
            int total = _allEvents.Count;
            if (total == 0)
            {
                EventCountMessage(T("No events."));
            }
            else if (showing == total)
            {

                EventCountMessage(string.Format(T("Showing all {0:N0} {1}."), total, total == 1 ? T("event") : T("events")));
            }
            else
            {
                EventCountMessage(string.Format(T("Showing {0:N0} of {1:N0} {2}."), showing, total, total == 1 ? T("event") : T("events")));
            }
        }

        /// <summary>
        /// Packs channel and note number into one dictionary key. For example, channel 2 and note
        /// 60 give (2 &lt;&lt; 16) | 60 = 131132, so a note number never collides with the channel
        /// bits.
        /// </summary>
        int KeyOfNoteEvent(MidiEvent ev)
        {
            return ev.Channel << 16 | ev.NoteNumber;
        }

        /// <summary>
        /// Marks every held note as released and redraws any of those rows that are currently on
        /// screen, so no row is left showing "(Held)".
        /// </summary>
        public void OnAllSoundsOff()
        {
            // All sounds off so all held note must be off
            foreach (var kvp in _heldNotes)
            {
                kvp.Value.Held = false;

                var item = VirtualList.FindActiveItem<RowView>(_events.IndexOf(kvp.Value));
                if (item != null)
                {
                    item.Init(kvp.Value, _baseTime);
                }
            }

            // Clearing after the loop avoids changing the dictionary while it is being enumerated.
            _heldNotes.Clear();
        }

        public void SetSettings(MidiMonitorSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Runs one event through held-note tracking and the filter, and appends it to _events if
        /// it passes. It returns whether it was appended. Held state is updated before the filter
        /// check, so a note-off that is filtered out still releases its note-on.
        /// </summary>
        bool AddEventInternal(MidiMonitorEventBase ev)
        {
            MidiMonitorEvent mev = ev as MidiMonitorEvent;
            if (mev!=null)
            {
                var me = mev.MidiEvent;
                if (me.IsNoteOn)
                {
                    mev.Held = true;

                    // A second note-on for the same channel and note replaces the earlier one. The
                    // earlier one loses its held mark and its visible row is redrawn.
                    var key = KeyOfNoteEvent(me);
                    MidiMonitorEvent prev;
                    if (_heldNotes.TryGetValue(key, out prev) && prev != mev)
                    {
                        prev.Held = false;

                        var item = VirtualList.FindActiveItem<RowView>(_events.IndexOf(prev));
                        if (item != null)
                        {
                            item.Init(prev, _baseTime);
                        }
                    }

                    _heldNotes[key] = mev;
                }
                else if (me.IsNoteOff)
                {
                    var key = KeyOfNoteEvent(me);
                    MidiMonitorEvent prev;
                    if (_heldNotes.TryGetValue(key, out prev))
                    {
                        prev.Held = false;

                        var item = VirtualList.FindActiveItem<RowView>(_events.IndexOf(prev));
                        if (item != null)
                        {
                            item.Init(prev, _baseTime);
                        }

                    }
                    _heldNotes.Remove(key);
                }

                // Any event that is neither a MidiMonitorEvent nor a MidiMonitorControllerEvent
                // skips filtering altogether and is always appended.
                if (!_settings.DoesMatch(mev.MidiEvent))
                {
                    return false;
                }
            }
            else
            {
                MidiMonitorControllerEvent cev = ev as MidiMonitorControllerEvent;
                if (cev != null)
                {
                    if (!_settings.DoesMatch(cev.MidiControllerEvent))
                    {
                        return false;
                    }
                }
            }

            // PrevTime records the timestamp of the previous shown event, which gives the "+delta"
            // in the time column. The first shown event uses _baseTime, so its delta equals its
            // absolute time.
            if (_events.Count == 0)
            {
                ev.PrevTime = _baseTime;
            }
            else
            {
                ev.PrevTime = _events[_events.Count-1].TimeStamp;
            }

            _events.Add(ev);
            return true;
        }

        /// <summary>
        /// Rebuilds the shown list from all events using the current settings, reloads the table,
        /// and selects the newest row so that the view follows the end of the log.
        /// </summary>
        public void Refilter()
        {
            _events.Clear();
            foreach (var a in _allEvents)
            {
                AddEventInternal(a);
            }
            VirtualList.ReloadItems();
            if (_events.Count > 0)
            {
                VirtualList.MoveCurrentItem(_events.Count - 1, SelectMode.Single, true);
            }
            UpdateEventCountMessage();
        }

        /// <summary>
        /// Appends one event. The new row is selected automatically only when the table is empty or
        /// every selected row is the last one. For example, with 10 shown events and row 9
        /// selected, the new row 10 becomes selected; with row 3 selected, the selection is left
        /// alone so the user's place is kept.
        /// </summary>
        public void AddEvent(MidiMonitorEventBase ev)
        {
            bool autoSelectNew = true;
            if (_events.Count != 0)
            {
                foreach (var item in VirtualList.SelectedItems)
                {
                    if (item != _events.Count - 1)
                    {
                        autoSelectNew = false;
                    }
                }
            }

            // The event always goes into the full list, even when it is filtered out, so a later
            // Refilter can show it.
            _allEvents.Add(ev);
            if (AddEventInternal(ev))
            {
                // The event was just appended, so its row index is Count - 1.
                VirtualList.InsertItem(_events.Count-1);

                if (autoSelectNew)
                {
                    VirtualList.MoveCurrentItem(_events.Count - 1, SelectMode.Single, true);
                }
            }
            UpdateEventCountMessage();
        }

        /// <summary>
        /// Adds a batch with a single table reload instead of inserting rows one at a time. The
        /// sequence is enumerated twice, once by AddRange and once by the loop.
        /// </summary>
        public void AddEvents(IEnumerable<MidiMonitorEventBase> events)
        {
            _allEvents.AddRange(events);
            foreach (var a in events)
            {
                AddEventInternal(a);
            }
            VirtualList.ReloadItems();
            if (_events.Count > 0)
            {
                VirtualList.MoveCurrentItem(_events.Count - 1, SelectMode.Single, true);
            }
            UpdateEventCountMessage();
        }

        /// <summary>
        /// Empties both event lists and the table. Held-note tracking is kept.
        /// </summary>
        public void Clear()
        {
            _allEvents.Clear();
            _events.Clear();
            VirtualList.ReloadData();
            UpdateEventCountMessage();
        }

        public override Size GetItemSize(int row)
        {
            // Every row has a fixed height of 18. The width of 0 is passed for all rows.
            return new Size(0, 18);
        }

        public override int GetItemCount()
        {
            return _events.Count;
        }

        public override View GetItemView(int row)
        {
            // Reuses an off-screen RowView when the table has one and creates a new one otherwise.
            var rv = VirtualList.GetReusableView<RowView>() ?? new RowView();
            rv.Init(_events[row], _baseTime);
            return rv;
        }

        /// <summary>
        /// Puts the events on the clipboard as plain text, one left-aligned line each with widths
        /// 20, 10 and 40 for time, channel and event. Deltas are measured between consecutive
        /// copied events rather than from the stored PrevTime. The first line passes 0 as its
        /// previous time, so it shows only absolute time.
        /// </summary>
        void CopyEvents(IEnumerable<MidiMonitorEventBase> events)
        {
            uint SecondTime = 0;
            var sw = new StringWriter();
            foreach (var i in events)
            {
                sw.WriteLine(string.Format("{0,-20} {1,-10} {2,-40} {3}", 
                    MidiMonitorEventBase.FormatTimeString(i.TimeStamp, SecondTime, _baseTime),
                    i.ChannelString,
                    i.EventString,
                    i.DataString));
                SecondTime = i.TimeStamp;
            }

            var db = new DataBundle();
            db.Add(DataFormats.Text, sw.ToString());
            db.SetClipboard();
        }

        [Command("midiMonitorWindow.copy")]
        void onCopy()
        {
            // Selected indexes are sorted so the copied text keeps the list order, whatever order
            // the selection was made in.
            CopyEvents(from i in VirtualList.SelectedItems
                       orderby i
                       select _events[i]);
        }

        [Command("midiMonitorWindow.copyAll")]
        void onCopyAll()
        {
            // Copies every received event, including those the filter currently hides.
            CopyEvents(_allEvents);
        }

        [Command("midiMonitorWindow.selectAll")]
        void onSelectAll()
        {
            if (_events.Count > 0)
            {
                // Replaces the selection with the first row, then extends it to the last row.
                VirtualList.MoveCurrentItem(0, SelectMode.Replace);
                VirtualList.MoveCurrentItem(_events.Count - 1, SelectMode.Extend, true);
            }
        }

        /// <summary>
        /// Select all events matching a condition
        /// </summary>
        /// <param name="condition">The condition to select</param>
        /// <param name="expectedCount">The expected number of matching events</param>
        public void SelectEventsMatching(Func<MidiMonitorEventBase, bool> condition, int expectedCount)
        {
            // Build list of matching rows
            List<int> rows = (from i in Enumerable.Range(0, _events.Count) where condition(_events[i]) select i).ToList();

            // Select them
            VirtualList.SelectedItems = rows;

            // A negative expectedCount, as the context menu passes, means this prompt never
            // appears.
            VirtualList.TakeFocus(false);
            if (rows.Count < expectedCount)
            {
                // The prompt is offered only when filtering is on and something is shown. After it
                // is accepted, the list is refiltered and the selection is tried again. The retry
                // can prompt again only if filtering is still enabled.
                if (((_settings.Flags & MidiMonitorFlags.EnableFiltering) != 0) &&
                    _events.Count != 0 &&
                    MessageBox.PromptYesNo("Not all matching events could be selected.\n\nThis might be due to filtering of log view. Would you like to disable filtering to show these events?"))
                {
                    // Disable filtering
                    _settings.Flags &= (MidiMonitorFlags)0x7FFFFFFF;
                    Refilter();

                    // Try again
                    SelectEventsMatching(condition, expectedCount);
                }
            }
        }

        /// <summary>
        /// Select all MIDI events matching a given event
        /// </summary>
        /// <param name="me">The events to match against</param>
        /// <param name="expectedCount">The expected number of matching events</param>
        public void SelectEventsMatching(MidiEvent me, int expectedCount)
        {
            // Uses the event-level DoesMatch, which is false by default, so only MidiMonitorEvent
            // rows can match.
            SelectEventsMatching(x => x.DoesMatch(me), expectedCount);
        }

        /// <summary>
        /// Select all controller events matching a given event
        /// </summary>
        /// <param name="ce">The controller event to match against</param>
        /// <param name="expectedCount">The expected number of matching events</param>
        public void SelectEventsMatching(MidiControllerEvent ce, int expectedCount)
        {
            // Only MidiMonitorControllerEvent rows can match, since the base DoesMatch returns
            // false.
            SelectEventsMatching(x => x.DoesMatch(ce), expectedCount);
        }

        /// <summary>
        /// Select related MIDI events
        /// </summary>
        /// <param name="itemIndex">The event to select from</param>
        /// <param name="ev">The event selected from</param>
        public void SelectRelatedEvents(int itemIndex, MidiEvent ev)
        {
            // Selects the events of one note's life that share its channel and note number. From a
            // note-on or after-touch it scans forward, collecting note-offs and after-touch until
            // the next note-on. From a note-off or after-touch it scans backward until the
            // previous note-off. For example, starting at an after-touch row, both scans run.
            List<int> rows = new List<int>();

            // Add starting row
            rows.Add(itemIndex);

            if (ev.IsNoteOn || ev.EventKind == MidiEventKind.AfterTouch)
            {
                // Select remaining notes on this channel
                for (var i = itemIndex + 1; i < _events.Count; i++)
                {
                    var mei = _events[i] as MidiMonitorEvent;
                    if (mei == null)
                        continue;

                    var me = mei.MidiEvent;
                    if (me.IsNoteOn || me.IsNoteOff || me.EventKind == MidiEventKind.AfterTouch)
                    {
                        if (me.Channel == ev.Channel && me.NoteNumber == ev.NoteNumber)
                        {
                            // The next note-on starts a new note, so the forward scan stops here
                            // without adding it.
                            if (me.IsNoteOn)
                                break;
                            rows.Add(i);
                        }
                    }
                }
            }

            if (ev.IsNoteOff || ev.EventKind == MidiEventKind.AfterTouch)
            {
                // Select remaining notes on this channel
                for (var i = itemIndex - 1; i >= 0; i--)
                {
                    var mei = _events[i] as MidiMonitorEvent;
                    if (mei == null)
                        continue;

                    var me = mei.MidiEvent;

                    if (me.IsNoteOn || me.IsNoteOff || me.EventKind == MidiEventKind.AfterTouch)
                    {
                        if (me.Channel == ev.Channel && me.NoteNumber == ev.NoteNumber)
                        {
                            // The previous note-off ends an earlier note, so the backward scan
                            // stops here without adding it. The note-on that started this note is
                            // added, and the scan keeps going back.
                            if (me.IsNoteOff)
                                break;
                            rows.Add(i);
                        }
                    }
                }
            }

            VirtualList.SelectedItems = rows;
        }

        /// <summary>
        /// Builds a custom menu only when exactly one row is selected. Otherwise the base table
        /// menu is used.
        /// </summary>
        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // Single selection?
            if (VirtualList.SelectedCount == 1)
            {
                int itemIndex = VirtualList.SelectedItems.First();
                var me = _events[itemIndex];

                Menu m = new Menu();
                var mei = me as MidiMonitorEvent;
                // Note and after-touch rows get "Select Related Events". Every other row gets
                // "Select Similar Events", which uses the DoesMatch rules of that event type.
                if (mei != null && (
                    mei.MidiEvent.IsNoteOff || mei.MidiEvent.IsNoteOn || mei.MidiEvent.EventKind == MidiEventKind.AfterTouch
                    ))
                {
                    // Select related events
                    m.Items.Add(new MenuItem(T("Select Related Events"))
                    {
                        Clicked = (c) => SelectRelatedEvents(itemIndex, mei.MidiEvent)
                    });
                }
                else
                {
                    // Select similar events
                    m.Items.Add(new MenuItem(T("Select Similar Events"))
                    {
                        Clicked = (c) =>
                        {
                            if (mei != null)
                            {
                                SelectEventsMatching(mei.MidiEvent, -1);
                            }
                            else if (me is MidiMonitorControllerEvent)
                            {
                                SelectEventsMatching(((MidiMonitorControllerEvent)me).MidiControllerEvent, -1);
                            }
                        }
                    });
                }


                if (mei != null)
                {
                    // View raw data...
                    m.Items.Add(new MenuItem("View &Raw Data...")
                    {
                        Clicked = (c) =>
                        {
                            var dlg = new RawMidiDialog(mei.MidiEvent);
                            dlg.DoModal();
                        }
                    });
                }

                // With no pointer position, the menu opens at the centre of the selected row,
                // converted from the list's coordinates into this view's coordinates.
                if (!pt.HasValue)
                {
                    pt = VirtualList.ConvertCoordsTo(this, VirtualList.GetItemRect(itemIndex).Center);
                }

                TrackPopupMenu(m, pt.Value, pointerKind);
                return;
            }

            base.OnContextMenu(pointerKind, subView, pt);
        }
    }
}
