/*
 * Edits a CcToNoteFilter through a vertical form: a channel picker, a four-column grid of labelled
 * fields for controllers, notes, velocity and release mode, and a checkbox. Every control's change
 * callback goes to the base class's SafeApply. UpdateView copies model values into the controls
 * and ApplyChanges copies them back, so CreateView must run first to assign the fields both
 * methods use. The nested VelocityField keeps the velocity text within 0 to 127.
 */
using Topten.GuiKit;

public sealed class MidiEventEditor : ViewUpdater
{
    TextField _txtControllers;
    TextField _txtNotes;
    VelocityField _txtVelocity;
    ComboBox<CcToNoteFilter.ReleaseModeKind> _cmbReleaseMode;
    CheckBox _suppressOriginal;
    CcToNoteFilter _model;
    ChannelMaskPicker _selector;

    public MidiEventEditor(FilterItemBase model) : base(model)
    {
        // The cast throws InvalidCastException if the model is any other filter type.
        _model = (CcToNoteFilter)model;
    }
    public override View CreateView()
    {
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
                {
                    new Label(Localizer.Translate(StringDecoder.GetString(1410020171), null)),
                    _selector = new ChannelMaskPicker()
                    {
                        ChangedCallback = SafeApply,
                    },
                    new GridLayout
                    {
                        MarginTop = 10,
                        Columns = GridMetrics.Repeat(4, AutoSize.WrapContent),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        InitSubViews = new View[]
                        {
                            new Label(Localizer.Translate(StringDecoder.GetString(1410020727), null)),

                            _txtControllers = new TextField() { TextChanged = SafeApply, Width = AutoSize.FillParent },

                            new Label(Localizer.Translate(StringDecoder.GetString(1410020747), null)),

                            _txtNotes = new TextField() { TextChanged = SafeApply },

                            new Label(Localizer.Translate(StringDecoder.GetString(1410020757), null)),

                            _txtVelocity = new VelocityField() { TextChanged = SafeApply, Width = AutoSize.FillParent },

                            new Label(Localizer.Translate(StringDecoder.GetString(1410020772), null)),

                            _cmbReleaseMode = new ComboBox<CcToNoteFilter.ReleaseModeKind>()
                                {
                                    FormatItem = (v)=>
                                    {
                                        // Only the three listed kinds get translated labels; any
                                        // other value falls to the default and shows an
                                        // untranslated decoded string.
                                        switch (v)
                                        {
                                            case CcToNoteFilter.ReleaseModeKind.CCValue0:
                                                return Localizer.Translate(StringDecoder.GetString(1410020654), null);

                                            case CcToNoteFilter.ReleaseModeKind.Never:
                                                return Localizer.Translate(StringDecoder.GetString(1410020672), null);

                                            case CcToNoteFilter.ReleaseModeKind.Immediate:
                                                return Localizer.Translate(StringDecoder.GetString(1410020684), null);

                                            default:
                                                return StringDecoder.GetString(1410034335);
                                        }
                                    },
                                    SelectionChanged = SafeApply,
                                    LoadItems = new[]{ CcToNoteFilter.ReleaseModeKind.CCValue0, CcToNoteFilter.ReleaseModeKind.Immediate, CcToNoteFilter.ReleaseModeKind.Never },
                                },

                        }
                    },
                    _suppressOriginal = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410020799), null))
                    {
                        Click = SafeApply
                    }
                }
        };
    }

    protected override void UpdateView()
    {
        _selector.SetChannelMask(_model.ChannelMask);
        _txtControllers.Text = _model.Controllers;
        _txtNotes.Text = _model.Notes;
        // A velocity of 0 or below is shown as a translated word rather than a number.
        _txtVelocity.SetValue(_model.Velocity);
        _cmbReleaseMode.SelectedItem = _model.ReleaseMode;
        _suppressOriginal.Checked = _model.SuppressOriginalEvent;
    }

    protected override void ApplyChanges()
    {
        _model.ChannelMask = _selector.GetChannelMask();
        _model.Controllers = _txtControllers.Text;
        _model.Notes = _txtNotes.Text;
        // ParseValue reads any non-integer text, including the word SetValue shows for zero, back
        // as 0.
        _model.Velocity = _txtVelocity.ParseValue();
        _model.ReleaseMode = _cmbReleaseMode.SelectedItem;
        _model.SuppressOriginalEvent = _suppressOriginal.Checked;
    }

    /// <summary>
    /// Text field with a spinner that holds a MIDI velocity, clamping what it reads and what it
    /// writes to the range 0 to 127.
    /// </summary>
    public sealed class VelocityField : TextField
    {
        public VelocityField()
        {
            Width = 60;
            HasSpinner = true;
        }

        protected override void OnSpinner(int delta)
        {
            // The spinner steps from the parsed value, so clamping happens on both sides: text
            // "126" with delta +3 gives 129, which SetValue caps at 127; text "1" with delta -1
            // gives 0, which shows the zero word.
            SetValue(ParseValue() + delta);
        }

        public int ParseValue()
        {
            int value;
            // Unparseable text counts as 0 before the range checks, so "abc" yields 0 and "300"
            // yields 127.
            if (!int.TryParse(Text, out value))
                value = 0;
            if (value < 0)
                value = 0;
            if (value > 127)
                value = 127;
            return value;
        }

        public void SetValue(int value)
        {
            // Zero and negatives are not written as digits; the translated word is shown instead
            // and parses back to 0.
            if (value <= 0)
            {
                Text = Localizer.Translate(StringDecoder.GetString(1410020706), null);
                return;
            }
            if (value > 127)
                value = 127;
            Text = value.ToString();
        }

        protected override void OnFocusPresenceChanged()
        {
            // When the active focus presence returns to its default value, the text is rewritten
            // in normal form, so "200" becomes "127" and "abc" becomes the zero word.
            if (ActiveFocusPresence == default(Presence))
            {
                SetValue(ParseValue());
            }
            base.OnFocusPresenceChanged();
        }
    }
}
