/*
 * Edits a CC-to-note MIDI filter item: its channels, controller and note lists as text, a
 * velocity, a release mode and whether the original event is suppressed. CreateLayout builds and
 * stores the controls, OnUpdateDisplay fills them from the item, and OnApplyEdits writes them
 * back, with every control reporting edits through OnChanged. The nested VelocityField keeps a
 * velocity from 0 to 127 and shows the "Use CC Value" text for zero.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class CCToNote : MidiFilterPanel
    {
        public CCToNote(Cantabile.Core.MidiFilterItem item) : base(item)
        {
            // Throws InvalidCastException if the item is not a CC-to-note item.
            _item = (Cantabile.Core.MidiFilterItemCCToNote)item;
        }

        TextField _controllers;
        TextField _notes;
        VelocityField _velocityField;
        ComboBox<Cantabile.Core.MidiFilterItemCCToNote.ReleaseModeKind> _releaseMode;
        CheckBox _suppressOriginalEvent;
        private Cantabile.Core.MidiFilterItemCCToNote _item;
        MidiChannelBar _channelMask;

        public override View CreateLayout()
        {
            // The four-column grid holds two label-and-field pairs per row: controllers and notes
            // first, then velocity and release mode. The suppress checkbox sits below the grid.
            // The release combo lists its items in the order AfterZero, Immediately, Never.
            var root = new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[] 
                    { 
                        new Label(Translation.T("A&pply to Channel:")),
                        _channelMask = new MidiChannelBar{ Changed=OnChanged },

                        new GridLayout
                        {
                            MarginTop=10,
                            Columns = GridMetrics.Repeat(4, GridSizing.Auto),
                            ColumnSpacing = 5,
                            RowSpacing = 5,
                            InitSubViews = new View[] 
                            { 
                                new Label(Translation.T("&Controllers:")),
                                _controllers = new TextField { Width=-1 }.WithAction ( ( x ) => x.TextChanged =OnChanged ),

                                new Label(Translation.T("&Notes:")),
                                _notes = new TextField {}.WithAction ( ( x ) => x.TextChanged =OnChanged ),

                                new Label(Translation.T("&Velocity:")),
                                _velocityField = new VelocityField { TextChanged=OnChanged, Width=-1},

                                new Label(Translation.T("&Release Mode:")),
                                _releaseMode = new ComboBox<Cantabile.Core.MidiFilterItemCCToNote.ReleaseModeKind>()
                                {
                                    FormatItem = (x) => 
                                    {
                                        // Gives each of the three listed release modes a
                                        // translated caption. Any other value shows the fixed text
                                        // "N/A".
                                        switch (x) 
                                        {
                                            case Cantabile.Core.MidiFilterItemCCToNote.ReleaseModeKind.AfterZero:
                                                return Translation.T("When CC Value 0");
                                            case Cantabile.Core.MidiFilterItemCCToNote.ReleaseModeKind.Never:
                                                return Translation.T("Never");
                                            case Cantabile.Core.MidiFilterItemCCToNote.ReleaseModeKind.Immediately:
                                                return Translation.T("Immediately");
                                            default:
                                                return "N/A";
                                        }
                                    },
                                    SelectionChanged=OnChanged,
                                    LoadItems = new Cantabile.Core.MidiFilterItemCCToNote.ReleaseModeKind[] 
                                    {
                                        Cantabile.Core.MidiFilterItemCCToNote.ReleaseModeKind.AfterZero,
                                        Cantabile.Core.MidiFilterItemCCToNote.ReleaseModeKind.Immediately,
                                        Cantabile.Core.MidiFilterItemCCToNote.ReleaseModeKind.Never,
                                    }
                                },
                            }
                        },
                        _suppressOriginalEvent = new CheckBox(Translation.T("&Suppress Original Event")){ Click=OnChanged },
                    } 
            };

            return root;
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _controllers.Text = _item.Controllers;
            _notes.Text = _item.Notes;
            // A stored velocity of 0 or less appears as the "Use CC Value" caption instead of a
            // number.
            _velocityField.Value = _item.Velocity;
            _releaseMode.SelectedItem = _item.ReleaseMode;
            _suppressOriginalEvent.Checked = _item.SuppressOriginalEvent;
        }

        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.Controllers = _controllers.Text;
            _item.Notes = _notes.Text;
            _item.Velocity = _velocityField.Value;
            _item.ReleaseMode = _releaseMode.SelectedItem;
            _item.SuppressOriginalEvent = _suppressOriginalEvent.Checked;
        }

        /// <summary>
        /// A text field with a spinner whose Value is an integer kept between 0 and 127, where 0 is
        /// shown as the "Use CC Value" caption.
        /// </summary>
        public class VelocityField : TextField
        {
            public VelocityField()
            {
                Width = 60;
                HasSpinner = true;
            }
            protected override void OnSpinner(int delta)
            {
                // Reads, adds and writes back through Value, so the result is clamped and
                // reformatted. For example, the caption reads as 0, and a step of +1 shows "1". A
                // step of -1 from 1 shows the caption again, and +1 at 127 stays 127.
                Value += delta;
            }

            public int Value
            {
                get
                {
                    int v;
                    // Any text that is not an integer, including the "Use CC Value" caption
                    // itself, reads as 0.
                    if (!int.TryParse(Text, out v))
                        v = 0;

                    // Clamps the parsed number, so "-5" reads as 0 and "200" reads as 127.
                    if (v < 0)
                        v = 0;
                    if (v > 127)
                        v = 127;
                    return v;
                }

                set
                {
                    // Zero and negatives become the caption, which reads back as 0, so the value
                    // round-trips.
                    if (value <= 0)
                        Text = Translation.T("Use CC Value");
                    else
                    {
                        if (value < 0)
                            value = 0;
                        // Caps large values, so assigning 300 shows "127".
                        if (value > 127)
                            value = 127;
                        Text = value.ToString();
                    }
                }
            }

            protected override void OnFocusPresenceChanged()
            {
                // When focus leaves, assigning Value to itself rewrites the text in its normal
                // form. For example, "abc" becomes the caption and "500" becomes "127".
                if (ActiveFocusPresence == Presence.Absent)
                    Value = Value;

                base.OnFocusPresenceChanged();
            }
        }
    }
}
