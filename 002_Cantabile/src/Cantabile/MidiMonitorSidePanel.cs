/*
 * Keeps a sorted, live table of the latest non-note MIDI channel messages and higher-level
 * controller events, and shows it as a virtual list with one heading per channel group.
 * OnMidiEvent and OnControllerEvent each build a search key in the shared _tempStateEntry and
 * binary search _entries with it. On a miss they insert a new entry and make sure a group heading
 * exists; on a hit they update that entry in place and redraw its row. _entries and the
 * VirtualList rows must stay index-aligned, so every insertion goes through InsertEntry. The
 * context menu passes the selected entry's last event and count to the content view's
 * SelectEventsMatching.
 */
using Cantabile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using static Cantabile.Translation;

namespace Cantabile
{
    public class MidiMonitorSidePanel : LinearLayout, IVirtualListProvider
    {
        /// <summary>
        /// Holds the rows in ascending (SortGroup, SortKind, SortSubKind) order, which every
        /// BinarySearch here relies on.
        /// </summary>
        VirtualList _list;
        /// <summary>
        /// One reusable key that is both the probe value and the IComparer for every search; each
        /// search re-inits it, so calls must not overlap.
        /// </summary>
        MidiStateEntryTemp _tempStateEntry = new MidiStateEntryTemp();
        List<MidiStateEntry> _entries = new List<MidiStateEntry>();

        public MidiMonitorSidePanel() : base(Orientation.Vertical)
        {
            Id = "SidePanel";
            ThemeClass = ".SidePanel";
            MinHeight = 20;

            // _list is assigned inside this initializer, so it can only be wired to the provider
            // after this statement.
            InitSubViews = 
            [
                new ScrollView
                {
                    ThemeClass = null,
                    ContentView = _list = new VirtualList()
                    {
                        Width = -1,
                        Height = -1,
                        MultiSelect = false,
                    },
                }
            ];

            // The cast assumes the list's default layout is vertical; with a fixed row height of
            // 22, rows are laid out without asking each item for its size.
            _list.Provider = this;
            ((VirtualListVerticalLayout)_list.ListLayout).FixedItemHeight = 22;
        }

        public void Reset()
        {
            // Headings are cleared too; they are recreated as events arrive for each group.
            _entries.Clear();
            _list.ReloadData();
        }

        public void OnMidiEvent(MidiEvent me)
        {
            // Ignore sys-ex events
            if ((me.b1 & 0xf0) == 0xf0)
                return;

            // Notes, poly pressure and system messages are dropped, so only controller, program
            // change, channel pressure and pitch bend style messages reach the table.
            if (me.IsNoteOn || me.IsNoteOff)
                return;

            if ((int)me.EventKind == 0xA0) // Poly Pressure
                return;

            // Create a dummy entry, we'll use this for searching
            _tempStateEntry.Init(me.Channel, (int)me.EventKind, me.IsController ? me.ControllerNumber : 0);

            // Find existing entry
            var pos = _entries.BinarySearch(_tempStateEntry, _tempStateEntry);
            // A miss returns the bitwise complement of the insertion index. For example, with
            // [heading 0, CC 7 on channel 0], a search for CC 10 on channel 0 returns ~2, and
            // ~(~2) = 2 appends it after CC 7.
            if (pos < 0)
            {
                // Insert new entry
                InsertEntry(~pos, new MidiStateEntryMidi(me));

                // Make sure we have a heading
                EnsureGroupHeading(me.Channel, $"Channel {me.Channel + 1}");
            }
            else
            {
                // Update existing entry
                ((MidiStateEntryMidi)_entries[pos]).Update(me);

                // Notify list
                _list.ReloadItem(pos);
            }
        }

        /// <summary>
        /// Groups controller events: per-channel kinds share the channel's group with plain MIDI
        /// rows. Master volume and balance go to 1000 + channel, so they sort after the channel
        /// groups. For example, MasterVolume on channel 3 gives 1003. Any other kind gives -1,
        /// which OnControllerEvent drops.
        /// </summary>
        static int SortGroupFromControllerEvent(MidiControllerEvent ev)
        {
            switch (ev.Kind)
            {
                case MidiControllerEventKind.ControllerFine:
                case MidiControllerEventKind.ProgramBank:
                case MidiControllerEventKind.RPNCoarse:
                case MidiControllerEventKind.RPNFine:
                case MidiControllerEventKind.NRPNCoarse:
                case MidiControllerEventKind.NRPNFine:
                    return ev.Channel;

                case MidiControllerEventKind.MasterVolume:
                case MidiControllerEventKind.MasterBalance:
                    return 1000 + ev.Channel;
            }

            return -1;
        }

        /// <summary>
        /// Only these kinds use the event's Controller as the sub-key; the rest use 0, so master
        /// volume and balance get one row per group.
        /// </summary>
        static bool DoesControllerEventHaveControllerNumber(MidiControllerEvent ev)
        {
            switch (ev.Kind)
            {
                case MidiControllerEventKind.ControllerFine:
                case MidiControllerEventKind.ProgramBank:
                case MidiControllerEventKind.RPNCoarse:
                case MidiControllerEventKind.RPNFine:
                case MidiControllerEventKind.NRPNCoarse:
                case MidiControllerEventKind.NRPNFine:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Picks the kinds whose group heading reads "Sys-Ex Channel" and sits in the 1000-based
        /// group.
        /// </summary>
        static bool DoesControllerEventHaveSysExChannel(MidiControllerEvent ev)
        {
            switch (ev.Kind)
            {
                case MidiControllerEventKind.MasterBalance:
                case MidiControllerEventKind.MasterVolume:
                    return true;

                default:
                    return false;
            }
        }

        public void OnControllerEvent(MidiControllerEvent ev)
        {
            // Work out channel sorting index
            int sortGroup = SortGroupFromControllerEvent(ev);
            if (sortGroup == -1)
                return;

            // Create a dummy entry, we'll use this for searching
            _tempStateEntry.Init(sortGroup, 1000 + (int)ev.Kind, DoesControllerEventHaveControllerNumber(ev) ? ev.Controller : 0);

            // Find existing entry
            var pos = _entries.BinarySearch(_tempStateEntry, _tempStateEntry);
            if (pos < 0)
            {
                // Insert new entry
                InsertEntry(~pos, new MidiStateEntryController(ev));

                // Make sure we have a heading
                if (DoesControllerEventHaveSysExChannel(ev))
                {
                    // The group number must equal the entry's SortGroup (1000 + channel) so the
                    // heading lands in the same group as the entry.
                    EnsureGroupHeading(1000 + ev.Channel, $"Sys-Ex Channel {ev.Channel}");
                }
                else
                {
                    EnsureGroupHeading(ev.Channel, $"Channel {ev.Channel + 1}");
                }
            }
            else
            {
                // Update existing entry
                ((MidiStateEntryController)_entries[pos]).Update(ev);

                // Notify list
                _list.ReloadItem(pos);
            }
        }

        /// <summary>
        /// Inserts into the backing list and the view at the same index, so row indexes used by
        /// ReloadItem and GetItemView stay valid.
        /// </summary>
        void InsertEntry(int pos, MidiStateEntry entry)
        {
            _entries.Insert(pos, entry);
            _list.InsertItem(pos);
        }

        void EnsureGroupHeading(int sortGroup, string title)
        {
            // Create a dummy entry, we'll use this for searching
            _tempStateEntry.Init(sortGroup, -1, -1);

            // Find existing entry
            var pos = _entries.BinarySearch(_tempStateEntry, _tempStateEntry);
            if (pos >= 0)
                return;

            // ~pos is the sorted slot for the new heading, normally just before the group's first
            // entry.
            InsertEntry(~pos, new MidiStateEntryHeading(sortGroup, title));
        }

        #region IVirtualListProvider

        void IVirtualListProvider.SetList(VirtualList list)
        {
        }

        int IVirtualListProvider.GetItemCount()
        {
            return _entries.Count;
        }

        /// <summary>
        /// Rows recycle views of the matching class when the list offers one and create a new view
        /// otherwise. Each view is re-initialised from the entry at that index.
        /// </summary>
        Topten.GuiKit.View IVirtualListProvider.GetItemView(int item)
        {
            var entry = _entries[item];
            if (entry is MidiStateEntryHeading)
            {
                var hv = _list.GetReusableView<HeadingView>() ?? new HeadingView();
                hv.Init(entry as MidiStateEntryHeading);
                return hv;
            }
            else
            {
                var iv = _list.GetReusableView<ItemView>() ?? new ItemView();
                iv.Init(entry);
                return iv;
            }
        }

        Size IVirtualListProvider.GetItemSize(int item)
        {
            throw new NotSupportedException();
        }

        bool IVirtualListProvider.IsHeaderItem(int index)
        {
            return false;
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return "";
        }

        #endregion

        /// <summary>
        /// The custom menu appears only when exactly one row is selected and that row is an event
        /// entry; a heading, or zero or several selected rows, falls through to the base menu.
        /// </summary>
        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // Handle Midi events
            if (_list.SelectedCount == 1)
            {
                var index = _list.SelectedItems.First();
                var item = _entries[index];
                if (item is MidiStateEntryMidi || item is MidiStateEntryController)
                {
                    var menu = new Menu(null)
                    {
                        InitItems =
                        [
                            new MenuItem(T("Select Events"))
                            {
                                // The lambda captures the entry object, not its index, so it uses
                                // that entry's event and count as they stand when the menu item is
                                // clicked.
                                Clicked = (mi) =>
                                {
                                    var midiEntry = item as MidiStateEntryMidi;
                                    if (midiEntry != null)
                                    {
                                        ContentView.SelectEventsMatching(midiEntry.Event, midiEntry.RefCount);
                                    }
                                    var controllerEntry = item as MidiStateEntryController;
                                    if (controllerEntry != null)
                                    {
                                        ContentView.SelectEventsMatching(controllerEntry.Event, controllerEntry.RefCount);
                                    }
                                }
                            }
                        ]
                    };

                    // For a keyboard request, show the menu bellow the selected item
                    pt ??= _list.ConvertCoordsTo(this, _list.GetItemRect(index).Center);

                    // Show it
                    TrackPopupMenu(menu, pt.Value, pointerKind);
                    // The return stops the base context menu from also being shown.
                    return;
                }
            }

            // Base
            base.OnContextMenu(pointerKind, subView, pt);
        }

        #region Actions

        private MidiMonitorContentView ContentView
        {
            get
            {
                // Relies on the panel being hosted somewhere inside a MidiMonitorWindow.
                return SuperviewOfType<MidiMonitorWindow>().ContentView;
            }
        }

        #endregion

        #region Midi State Entry

        class MyTextView : TextView
        {
            protected override void OnLoadTheme()
            {
                base.OnLoadTheme();
            }
        }

        /// <summary>
        /// One event row: the name label stretches to fill the width, and the value sits in a fixed
        /// 100-wide column on the right.
        /// </summary>
        class ItemView : LinearLayout
        {
            MidiStateEntry _entry;
            TextView _labelName;
            TextView _labelValue;

            public ItemView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".ControllerRow";
                Gravity = Gravity.Left | Gravity.CenterV;

                InitSubViews =
                [
                    _labelName = new MyTextView
                    {
                        ThemeClass = ".Text",
                        Text = "",
                        Width = -1,
                        Height = TextView.AutoSize,
                        MaxLines = 1,
                        MinWidth = 0,
                    },

                    _labelValue = new TextView
                    {
                        Width = 100,
                        ThemeClass = ".Value",
                        MarginRight = 5,
                        MaxLines = 1,
                    },
                ];
            }

            public void Init(MidiStateEntry e)
            {
                // The entry is kept so that UpdateValue can refresh only the value text later.
                _entry = e;
                _labelName.Text = _entry.Title;
                _labelValue.Text = _entry.DisplayValue;
            }

            public void UpdateValue()
            {
                _labelValue.Text = _entry.DisplayValue;
            }

            protected override void OnLoadTheme()
            {
                base.OnLoadTheme();
                // The row background comes from the ".ControllerRow" theme class's Background
                // value.
                Background = GetThemeClass<ThemeData>().Background;
            }

            class ThemeData
            {
                public IDrawable Background;
            }
        }

        class HeadingView : TextView
        {
            MidiStateEntry _entry;

            public HeadingView()
            {
                ThemeClass = ".ChannelHeader";
                Width = -1;
                Height = TextView.AutoSize;
                MaxLines = 1;
            }

            public void Init(MidiStateEntryHeading e)
            {
                _entry = e;
                Text = _entry.Title;
            }

            public void UpdateValue()
            {
                Text = _entry.DisplayValue;
            }
        }

        /// <summary>
        /// The three sort properties form the ordering key used by the comparer in
        /// MidiStateEntryTemp; Title and DisplayValue supply the row's text.
        /// </summary>
        abstract class MidiStateEntry
        {
            public abstract int SortGroup { get; }
            public abstract int SortKind { get; }
            public abstract int SortSubKind { get; }
            public abstract string Title { get; }
            public abstract string DisplayValue { get; }

        }

        /// <summary>
        /// Wraps the most recent channel message of one kind/controller on one channel, together
        /// with how many matching messages have arrived.
        /// </summary>
        class MidiStateEntryMidi : MidiStateEntry
        {
            public MidiStateEntryMidi(MidiEvent me)
            {
                _me = me;
            }

            MidiEvent _me;
            /// <summary>
            /// Starts at 1 for the message that created the entry, and goes up by one on each
            /// update.
            /// </summary>
            int _refCount = 1;

            public MidiEvent Event { get { return _me; } }
            public int RefCount { get { return _refCount; } }

            public override int SortGroup
            {
                get
                {
                    return _me.Channel;
                }
            }

            public override int SortKind
            {
                get { return (int)_me.EventKind; }
            }

            public override int SortSubKind
            {
                get { return _me.IsController ? _me.ControllerNumber : 0; }
            }

            public override string Title
            {
                get
                {
                    switch (_me.EventKind)
                    {
                        case MidiEventKind.Controller:
                            {
                                // A null or empty CC name gives the plain "Controller N" title;
                                // otherwise the name is appended, as in "Controller 7 - name".
                                var ccName = MidiEvent.NameOfCC(_me.ControllerNumber);
                                if (string.IsNullOrEmpty(ccName))
                                {
                                    return string.Format(T("Controller {0}"), _me.ControllerNumber);
                                }
                                else
                                {
                                    return string.Format(T("Controller {0} - {1}"), _me.ControllerNumber, ccName);
                                }
                            }

                        case MidiEventKind.ProgramChange:
                            {
                                return T("Program Change");
                            }

                        case MidiEventKind.ChannelPressure:
                            {
                                return T("Channel Pressure");
                            }

                        case MidiEventKind.PitchBend:
                            {
                                return T("Pitch Bend");
                            }

                        default:
                            throw new NotSupportedException();
                    }
                }
            }

            public override string DisplayValue
            {
                get
                {
                    switch (_me.EventKind)
                    {
                        case MidiEventKind.Controller:
                            {
                                return _me.ControllerValue.ToString();
                            }
                        case MidiEventKind.ProgramChange:
                            {
                                return _me.ProgramNumber.ToString();
                            }
                        case MidiEventKind.ChannelPressure:
                            {
                                // Channel pressure shows the message's second byte as is.
                                return _me.b2.ToString();
                            }
                        case MidiEventKind.PitchBend:
                            {
                                return _me.PitchBend.ToString();
                            }
                        default:
                            throw new NotSupportedException();
                    }
                }
            }

            /// <summary>
            /// Replaces the stored message with the newest one, so DisplayValue shows the latest
            /// value, and counts it.
            /// </summary>
            public void Update(MidiEvent me)
            {
                _me = me;
                _refCount++;
            }
        }

        class MidiStateEntryController : MidiStateEntry
        {
            public MidiStateEntryController(MidiControllerEvent me)
            {
                _me = me;
            }

            MidiControllerEvent _me;
            /// <summary>
            /// Starts at 1, like MidiStateEntryMidi, and is passed as is to SelectEventsMatching.
            /// </summary>
            int _refCount = 1;

            public MidiControllerEvent Event { get { return _me; } }
            public int RefCount { get { return _refCount; } }

            public override int SortGroup
            {
                get
                {
                    // Uses the same grouping as the search key, so master kinds report 1000 +
                    // channel here too.
                    return SortGroupFromControllerEvent(_me);
                }
            }

            public override int SortKind
            {
                get { return 1000 + (int)_me.Kind; }
            }

            public override int SortSubKind
            {
                get { return DoesControllerEventHaveControllerNumber(_me) ? _me.Controller : 0; }
            }

            public override string Title
            {
                get
                {
                    switch (_me.Kind)
                    {
                        case MidiControllerEventKind.ControllerFine:
                            return string.Format(T("Controller {0} (Fine)"), _me.Controller);

                        case MidiControllerEventKind.ProgramBank:
                            return T("Program Change (Banked)");

                        case MidiControllerEventKind.RPNCoarse:
                            return string.Format(T("RPN {0} (Coarse)"), _me.Controller);

                        case MidiControllerEventKind.RPNFine:
                            return string.Format(T("RPN {0} (Fine)"), _me.Controller);

                        case MidiControllerEventKind.NRPNCoarse:
                            return string.Format(T("NRPN {0} (Coarse)"), _me.Controller);

                        case MidiControllerEventKind.NRPNFine:
                            return string.Format(T("NRPN {0} (Fine)"), _me.Controller);

                        case MidiControllerEventKind.MasterVolume:
                            return T("Master Volume");

                        case MidiControllerEventKind.MasterBalance:
                            return T("Master Balance");

                        default:
                            throw new NotSupportedException();
                    }
                }
            }

            public override string DisplayValue
            {
                get
                {
                    // Every controller kind shows the event's Value, whatever its Kind.
                    return _me.Value.ToString();
                }
            }

            /// <summary>
            /// Same pattern as MidiStateEntryMidi.Update: keep the newest event and bump the count.
            /// </summary>
            public void Update(MidiControllerEvent me)
            {
                _me = me;
                _refCount++;
            }
        }

        /// <summary>
        /// A probe-only entry whose sort values are set by Init, so no real entry is built for each
        /// search. It also supplies the comparer for _entries.
        /// </summary>
        class MidiStateEntryTemp : MidiStateEntry, IComparer<MidiStateEntry>
        {
            int _sortGroup;
            int _sortKind;
            int _sortSubKind;
            public MidiStateEntryTemp()
            {
            }

            public override int SortGroup
            {
                get { return _sortGroup; }
            }

            public override int SortKind
            {
                get { return _sortKind; }
            }

            public override int SortSubKind
            {
                get { return _sortSubKind; }
            }

            /// <summary>
            /// Must be called before each BinarySearch; the last Init decides what the search looks
            /// for.
            /// </summary>
            public void Init(int sortGroup, int sortKind, int sortSubKind)
            {
                _sortGroup = sortGroup;
                _sortKind = sortKind;
                _sortSubKind = sortSubKind;
            }

            /// <summary>
            /// Compares group first, then kind, then sub-kind, and returns the first non-zero
            /// difference. For example, (0, -1, -1) against (0, Controller, 7) differs at the kind,
            /// so the heading orders first when the controller kind is non-negative.
            /// </summary>
            int IComparer<MidiStateEntry>.Compare(MidiStateEntry x, MidiStateEntry y)
            {
                var diff = x.SortGroup - y.SortGroup;
                if (diff == 0)
                {
                    diff = x.SortKind - y.SortKind;

                    if (diff == 0)
                    {
                        diff = x.SortSubKind - y.SortSubKind;
                    }
                }
                return diff;
            }

            public override string Title
            {
                get
                {
                    // The probe is never shown as a row, so it has no text.
                    throw new NotSupportedException();
                }
            }

            public override string DisplayValue
            {
                get
                {
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// A group title row; its -1 kind and sub-kind place it at the head of its group and give
        /// it a key unique to that group.
        /// </summary>
        class MidiStateEntryHeading : MidiStateEntry
        {
            int _sortGroup;
            string _title;
            public MidiStateEntryHeading(int sortGroup, string title)
            {
                _sortGroup = sortGroup;
                _title = title;
            }

            public override int SortGroup
            {
                get
                {
                    return _sortGroup;
                }
            }

            public override int SortKind
            {
                get { return -1; }
            }

            public override int SortSubKind
            {
                get { return -1; }
            }

            public override string Title
            {
                get { return _title; }
            }

            public override string DisplayValue
            {
                get
                {
                    throw new NotSupportedException();
                }
            }
        }

        #endregion
    }

}
