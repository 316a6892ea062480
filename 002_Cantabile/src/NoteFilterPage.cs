/*
 * Binds a settings view to a VelocityGateFilterItem. CreateView builds the controls and keeps them
 * in fields, UpdateView copies the payload's eight values into those controls, and ApplyChanges
 * reads all eight back at once. Each control's change callback is the base class's SafeApply.
 * ApplyViewState lets incoming MIDI fill the velocity range fields.
 */
using Topten.GuiKit;

/// <summary>
/// Settings page that edits a VelocityGateFilterItem's channel mask, velocity range, velocity delta,
/// target channel and event flags. Every control writes straight back to the payload when it
/// changes.
/// </summary>
public sealed class NoteFilterPage
    : ViewUpdater
{
    /// <summary>
    /// The cast gives this page a typed reference to the same object that the base class gets as
    /// item.
    /// </summary>
    public NoteFilterPage(FilterItemBase item)
        : base(item)
    {
        // The item must be a VelocityGateFilterItem, or this cast throws.
        _payload = (VelocityGateFilterItem)item;
    }

    /// <summary>
    /// Builds the whole view tree and assigns every control field. UpdateView and ApplyChanges
    /// dereference those fields, so CreateView must run before either of them, or they throw
    /// NullReferenceException.
    /// </summary>
    public override View CreateView()
    {
        // Built before the layout so it can be configured first. The minimum of -127 lets the
        // delta lower velocities as well as raise them. The same instance is placed in the grid
        // below.
        _velocityDelta = new ControllerValueField();
        _velocityDelta.SetMinValue(-127);
        _velocityDelta.TextChanged = SafeApply;

        // Layout from top to bottom: the channel mask, a four-column grid of label and field pairs
        // (minimum, maximum, delta, new channel), then a row of three check boxes.
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(StringDecoder.GetString(1410020171), null)),
                _channelMask = new ChannelMaskPicker
                {
                    ChangedCallback = SafeApply,
                },
                new GridLayout
                {
                    Columns = GridMetrics.Repeat(4, AutoSize.WrapContent),
                    ColumnSpacing = 10.0,
                    RowSpacing = 5,
                    MarginTop = 10,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410015575), null)),
                        _velocityMin = new ValueSpinnerField
                        {
                            TextChanged = SafeApply,
                        },
                        new Label(Localizer.Translate(StringDecoder.GetString(1410020068), null)),
                        _velocityMax = new ValueSpinnerField()
                        {
                            TextChanged = SafeApply,
                        },
                        new Label(Localizer.Translate(StringDecoder.GetString(1410015592), null)),
                        _velocityDelta,
                        new Label(Localizer.Translate(StringDecoder.GetString(1410020394), null)),
                        _newChannel = new ChannelComboBox
                        {
                            SelectionChanged = SafeApply,
                        },
                    }
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Spacing = 8,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[]
                    {
                        _NotesOnly = new CheckBox(Localizer.Translate("Note Events Only", null))
                        {
                            Click = SafeApply,
                        },
                        _SuppressOutOfRangeNotes = new CheckBox(Localizer.Translate("Suppress Out of Range Notes", null))
                        {
                            Click = SafeApply,
                        },
                        _PassthroughOriginalEvent = new CheckBox(Localizer.Translate("Passthrough Original Event", null))
                        {
                            Click = SafeApply,
                        },
                    }
                }
            }
        };
    }

    /// <summary>
    /// Pushes the payload into the controls; this is the reverse of ApplyChanges, field for field.
    /// </summary>
    protected override void UpdateView()
    {
        _channelMask.SetChannelMask(_payload.ChannelMask);
        _velocityMin.WriteValue(_payload.VelocityMin);
        _velocityMax.WriteValue(_payload.VelocityMax);
        _velocityDelta.DisplayValue(_payload.VelocityDelta);
        _newChannel.SelectedItem = _payload.NewChannel;
        _NotesOnly.Checked = _payload.NotesOnly;
        _SuppressOutOfRangeNotes.Checked = _payload.SuppressOutOfRangeNotes;
        _PassthroughOriginalEvent.Checked = _payload.PassthroughOriginalEvent;
    }

    /// <summary>
    /// Copies every control into the payload, not just the one that changed, so the payload always
    /// matches the whole form.
    /// </summary>
    protected override void ApplyChanges()
    {
        _payload.ChannelMask = _channelMask.GetChannelMask();
        _payload.VelocityMin = _velocityMin.ReadValue();
        _payload.VelocityMax = _velocityMax.ReadValue();
        _payload.VelocityDelta = _velocityDelta.ParseValue();
        _payload.NewChannel = _newChannel.SelectedItem;
        _payload.NotesOnly = _NotesOnly.Checked;
        _payload.SuppressOutOfRangeNotes = _SuppressOutOfRangeNotes.Checked;
        _payload.PassthroughOriginalEvent = _PassthroughOriginalEvent.Checked;
    }

    /// <summary>
    /// Lets an incoming MIDI message drive the field that is being edited.
    /// </summary>
    public override void ApplyViewState(View view, MidiMessage message)
    {
        // For the two range fields, a note-on writes its second data byte, which is the velocity
        // under the MIDI standard, into the field. For example, a note-on with velocity 100 sets
        // the field to 100. The base handling then still runs.
        if (view == _velocityMin || view == _velocityMax)
        {
            if (message.IsNoteOn())
            {
                ((ValueSpinnerField)view).WriteValue(message.GetData2Value());
            }
        }
        // The delta field returns before the base call, so incoming MIDI never changes it.
        if (view == _velocityDelta)
        {
            return;
        }

        base.ApplyViewState(view, message);
    }

    readonly VelocityGateFilterItem _payload;

    /// <summary>
    /// The control fields stay null until CreateView assigns them.
    /// </summary>
    ChannelMaskPicker _channelMask;
    ValueSpinnerField _velocityMin;
    ValueSpinnerField _velocityMax;
    ChannelComboBox _newChannel;
    ControllerValueField _velocityDelta;
    CheckBox _NotesOnly;
    CheckBox _SuppressOutOfRangeNotes;
    CheckBox _PassthroughOriginalEvent;
}
