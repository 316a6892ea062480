/*
 * Provides the editor panel for a MIDI filter item that suppresses events by channel, by kind, and
 * by listed notes or controllers. CreateLayout builds every control and stores each one in a
 * field, so it must run before OnUpdateDisplay, OnApplyEdits or OnMidiData, which all dereference
 * those fields. OnUpdateDisplay copies the item's state into the controls, and OnApplyEdits copies
 * the controls back into the same item. Every control reports edits through the inherited
 * OnChanged handler. OnMidiData lets a played note or controller be appended to whichever list
 * field has focus.
 */
using System;
using Topten.GuiKit;
using Cantabile.Utils;
using Cantabile.Core;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class SuppressEvents : MidiFilterPanel
    {
        public SuppressEvents(MidiFilterItem item) : base(item)
        {
            // The cast ties the panel to the suppress-events item type; passing any other
            // MidiFilterItem subclass throws InvalidCastException here.
            _item = (MidiFilterItemSuppressEvents)item;
        }

        public override View CreateLayout()
        {
            // The fields are assigned inside the initializer as each view is created, so after
            // this returns every control field is non-null. The controller-kind lambdas in the
            // other panels rely on the same rule.
            var layout = new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    // Suppression channels
                    new Label(Translation.T("A&pply to Channel:")),
                    _channelMask = new MidiChannelBar
                    {
                        Changed = OnChanged,
                    },

                    // Other stuff
                    new GridLayout
                    {
                        Columns = GridMetrics.Repeat(3, AutoSize),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = AutoSize,
                        MarginTop = 5,

                        InitSubViews = new View[]
                        {
                            _allowNotes = new ComboBox<NotesMode>
                            {
                                FormatItem = x =>
                                {
                                    // The six loaded items are every pairing of allow (false,
                                    // true) with the three modes. Each pairing gets its own label,
                                    // and allow=true selects the "Except:" wording, so one combo
                                    // sets both item properties at once.
                                    switch (x.mode)
                                    {
                                        case SuppressNotesMode.Notes:
                                            return x.allow ? Translation.T("Suppress Notes Except:") : Translation.T("Suppress Notes:");

                                        case SuppressNotesMode.AfterTouch:
                                            return x.allow ? Translation.T("Suppress After Touch Except:") : Translation.T("Suppress After Touch:");

                                        case SuppressNotesMode.NotesAndAfterTouch:
                                            return x.allow ? Translation.T("Suppress Notes & AT Except:") : Translation.T("Suppress Notes & AT:");

                                        // None of the six loaded items reaches this branch; it
                                        // throws only if a mode value other than the three listed
                                        // is formatted.
                                        default:
                                            throw new ArgumentOutOfRangeException(nameof(x));
                                    }
                                },
                                LoadItems = new NotesMode[]
                                {
                                    new NotesMode(false, SuppressNotesMode.NotesAndAfterTouch),
                                    new NotesMode(false, SuppressNotesMode.Notes),
                                    new NotesMode(false, SuppressNotesMode.AfterTouch),
                                    new NotesMode(true, SuppressNotesMode.NotesAndAfterTouch),
                                    new NotesMode(true, SuppressNotesMode.Notes),
                                    new NotesMode(true, SuppressNotesMode.AfterTouch),
                                },
                                SelectionChanged=OnChanged,
                                Width=190,
                            },
                            _notes = new TextField
                            {
                                TextChanged=OnChanged, 
                                PlaceholderText = Translation.T("(none)")
                            },
                            new TextView(Translation.T("eg: A0,C2-C4")) { GravityOverride = Gravity.CenterVertical},
                            
                            _allowControllers = new ComboBox<bool>
                            {
                                FormatItem = x => x ? Translation.T("Suppress Controllers Except:") : Translation.T("Suppress Controllers:"),
                                LoadItems = new[] { false, true },
                                SelectionChanged = OnChanged,
                                Width=190,
                            },
                            _controllers = new TextField
                            {
                                TextChanged=OnChanged, 
                                PlaceholderText = Translation.T("(none)")
                            },
                            new TextView(Translation.T("eg: 1,2,3-30,45")) { GravityOverride = Gravity.CenterVertical},
                        }
                    },

                    // Event kind
                    new GridLayout
                    {
                        Rows = GridMetrics.Repeat(2, AutoSize),
                        ColumnSpacing = 10,
                        LayoutDirection = GridLayoutDirection.ColumnsThenRows,
                        InitSubViews = new View[]
                        {
                            _allNotes = new CheckBox(Translation.T("All &Notes"))
                            {
                                Click = OnChanged
                            },
                            _allAfterTouch = new CheckBox(Translation.T("All After &Touch"))
                            {
                                Click = OnChanged
                            },
                            _programChange = new CheckBox(Translation.T("P&rogram Change"))
                            {
                                Click = OnChanged
                            },
                            _channelPressure = new CheckBox(Translation.T("C&hannel Pressure"))
                            {
                                Click = OnChanged
                            },
                            _pitchBend = new CheckBox(Translation.T("Pitch &Bend"))
                            {
                                Click = OnChanged
                            },
                            _midiClock = new CheckBox(Translation.T("MIDI Cloc&k"))
                            {
                                Click = OnChanged
                            },
                        }
                    },
                }
            };

            // The layout holds, in order, the channel bar, a three-column grid of combo, list
            // field and example text for notes and controllers, and a two-row grid of six
            // event-kind checkboxes.
            return layout;
        }

        /// <summary>
        /// Each of the five EventKinds flags is tested on its own with HasFlag, so a mask of Notes
        /// | PitchBend checks exactly those two boxes and clears the other three.
        /// </summary>
        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _allNotes.Checked = _item.EventMask.HasFlag(MidiFilterItemSuppressEvents.EventKinds.Notes);
            _allAfterTouch.Checked = _item.EventMask.HasFlag(MidiFilterItemSuppressEvents.EventKinds.AfterTouch);
            _programChange.Checked = _item.EventMask.HasFlag(MidiFilterItemSuppressEvents.EventKinds.ProgramChange);
            _channelPressure.Checked = _item.EventMask.HasFlag(MidiFilterItemSuppressEvents.EventKinds.ChannelPressure);
            _pitchBend.Checked = _item.EventMask.HasFlag(MidiFilterItemSuppressEvents.EventKinds.PitchBend);
            // MIDI clock is not part of EventMask; it has its own boolean property on the item.
            _midiClock.Checked = _item.SuppressMidiClockEvents;
            _allowControllers.SelectedItem = _item.AllowControllers;
            // The selection is rebuilt as a new NotesMode from the item's two properties. Because
            // NotesMode is a struct without an Equals override, its default equality compares both
            // fields, so it equals the loaded item with the same allow and mode.
            _allowNotes.SelectedItem = new NotesMode(_item.AllowNotes, _item.SuppressNotesMode);
            _controllers.Text = _item.Controllers;
            _notes.Text = _item.Notes;
        }

        /// <summary>
        /// This is the inverse of OnUpdateDisplay: every value shown is written back to the item,
        /// and the item is the only state the panel keeps.
        /// </summary>
        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            // The mask is rebuilt from nothing rather than edited. Each unchecked box contributes
            // 0, so any flag the item held beyond these five checkboxes is cleared. For example,
            // checking only Notes and Pitch Bend stores Notes | PitchBend.
            _item.EventMask =
                (_allNotes.Checked ? MidiFilterItemSuppressEvents.EventKinds.Notes : 0) |
                (_allAfterTouch.Checked ? MidiFilterItemSuppressEvents.EventKinds.AfterTouch : 0) |
                (_programChange.Checked ? MidiFilterItemSuppressEvents.EventKinds.ProgramChange : 0) |
                (_channelPressure.Checked ? MidiFilterItemSuppressEvents.EventKinds.ChannelPressure : 0) |
                (_pitchBend.Checked ? MidiFilterItemSuppressEvents.EventKinds.PitchBend : 0);
            _item.SuppressMidiClockEvents = _midiClock.Checked;
            _item.AllowControllers = _allowControllers.SelectedItem;
            // The combo's selected pair is split back into the item's two separate properties,
            // AllowNotes and SuppressNotesMode.
            _item.AllowNotes = _allowNotes.SelectedItem.allow;
            _item.SuppressNotesMode = _allowNotes.SelectedItem.mode;
            _item.Controllers = _controllers.Text;
            _item.Notes = _notes.Text;
        }

        /// <summary>
        /// Only the field that has focus is changed, and each event type feeds only its matching
        /// field, so a controller message never alters the notes list.
        /// </summary>
        public override void OnMidiData(View focus, MidiEvent midi)
        {
            // A note counts on its note-off message, not its note-on.
            if (midi.IsNoteOff && focus == _notes)
            {
                var ranges = new IntRanges();
                // The existing text is parsed first so that the new number is merged into the
                // current ranges instead of replacing them. The flag is true here, where the
                // example text uses note names, and false for controllers, whose example uses
                // plain numbers.
                ranges.Parse(_notes.Text, true);
                ranges.Add(midi.NoteNumber);
                // Formatting with the same flag used for parsing writes the merged ranges back in
                // the field's own notation.
                _notes.Text = ranges.Format(true);
            }

            if (midi.IsController && focus == _controllers)
            {
                var ranges = new IntRanges();
                ranges.Parse(_controllers.Text, false);
                ranges.Add(midi.ControllerNumber);
                _controllers.Text = ranges.Format(false);
            }
        }


        // Controls
        MidiChannelBar _channelMask;
        CheckBox _allNotes;
        CheckBox _allAfterTouch;
        CheckBox _programChange;
        CheckBox _channelPressure;
        CheckBox _pitchBend;
        CheckBox _midiClock;
        TextField _controllers;
        TextField _notes;

        ComboBox<bool> _allowControllers;

        /// <summary>
        /// Pairs the "except" flag with the note mode so that one combo item carries both of the
        /// item's note settings.
        /// </summary>
        struct NotesMode
        {
            public NotesMode(bool allow, SuppressNotesMode mode)
            {
                this.allow = allow;
                this.mode = mode;
            }
            public bool allow;
            public SuppressNotesMode mode;
        }
        ComboBox<NotesMode> _allowNotes;

        // Item
        MidiFilterItemSuppressEvents _item;
    }
}
