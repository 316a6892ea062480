/*
 * An editor view for a velocity scaling filter: a channel picker, key range minimum and maximum,
 * velocity scale minimum and maximum, and two adjust-notes checkboxes. UpdateView copies the
 * filter's settings into the controls, and ApplyChanges copies them back. Every control's change
 * or click event is routed to SafeApply. Scale values are stored as fractions but edited as
 * percentages.
 */
using Topten.GuiKit;

public sealed class VelocityScaleEditor : ViewUpdater
{
    private PitchedVelocityRampFilter _item;
    private ChannelMaskPicker _channelPicker;
    private IntegerSpinnerField2 _keyRangeMin;
    private IntegerSpinnerField2 _keyRangeMax;
    private DoubleField _velocityScaleMin;
    private DoubleField _velocityScaleMax;
    private CheckBox _adjustAboveCheckBox;
    private CheckBox _adjustBelowCheckBox;

    /// <summary>
    /// The base receives the general filter item; the cast requires a PitchedVelocityRampFilter and
    /// throws InvalidCastException for any other type.
    /// </summary>
    public VelocityScaleEditor(FilterItemBase item) : base(item)
    {
        _item = (PitchedVelocityRampFilter)item;
    }

    /// <summary>
    /// The control fields are assigned only here, so CreateView must run before UpdateView or
    /// ApplyChanges uses them.
    /// </summary>
    public override View CreateView()
    {
        // The grid has four auto-sized columns, so label and field pairs fill two per row: key
        // range, then velocity scale, then the last label with the checkbox row spanning the
        // remaining three columns.
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(StringDecoder.GetString(1410020171), null)),
                _channelPicker = new ChannelMaskPicker()
                {
                    ChangedCallback = SafeApply,
                },
                new GridLayout()
                {
                    Columns = GridMetrics.Repeat(4, AutoSize.WrapContent),
                    ColumnSpacing = 10,
                    RowSpacing = 5,
                    MarginTop = 10,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410021321), null)),
                        _keyRangeMin = new IntegerSpinnerField2()
                        {
                            Width = 80,
                            TextChanged = SafeApply,
                        },
                        new Label(Localizer.Translate(StringDecoder.GetString(1410020068), null)),
                        _keyRangeMax = new IntegerSpinnerField2()
                        {
                            Width = 80,
                            TextChanged = SafeApply,
                        },
                        new Label(Localizer.Translate(StringDecoder.GetString(1410017996), null)),
                        _velocityScaleMin = new DoubleField()
                        {
                            Width = 80,
                            MinValue = 0,
                            TextChanged = SafeApply,
                        },
                        new Label(Localizer.Translate(StringDecoder.GetString(1410018025), null)),
                        _velocityScaleMax = new DoubleField()
                        {
                            Width = 80,
                            DefaultValue = 100,
                            MinValue = 0,
                            TextChanged = SafeApply,
                        },
                        new Label(Localizer.Translate(StringDecoder.GetString(1410018039), null)),
                        new LinearLayout(Orientation.Horizontal)
                        {
                            ColumnSpan = 3,
                            Spacing = 8,
                            GravityOverride = Gravity.LeftOrFill,
                            InitSubViews = new View[]
                            {
                                _adjustBelowCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410018571), null))
                                {
                                    // Checkbox clicks go through the same SafeApply path as text
                                    // changes in the fields.
                                    Click = SafeApply,
                                },
                                _adjustAboveCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410018582), null))
                                {
                                    Click = SafeApply,
                                },
                            },
                        },
                    },
                },
            },
        };
    }

    protected override void UpdateView()
    {
        _channelPicker.SetChannelMask(_item.ChannelMask);
        _keyRangeMin.SetIntValue(_item.KeyRangeMin);
        _keyRangeMax.SetIntValue(_item.KeyRangeMax);
        // Fractions are shown as percentages; e.g. a stored 0.75 displays as 75, and the max
        // field's default of 100 corresponds to 1.0.
        _velocityScaleMin.Value = _item.VelocityScaleMin * 100;
        _velocityScaleMax.Value = _item.VelocityScaleMax * 100;
        _adjustAboveCheckBox.Checked = _item.AdjustNotesAbove;
        _adjustBelowCheckBox.Checked = _item.AdjustNotesBelow;
    }

    protected override void ApplyChanges()
    {
        // This reverses UpdateView; e.g. typing 150 in the max field stores 1.5. The key range
        // values come from ParseValue on each field's text.
        _item.ChannelMask = _channelPicker.GetChannelMask();
        _item.KeyRangeMin = _keyRangeMin.ParseValue();
        _item.KeyRangeMax = _keyRangeMax.ParseValue();
        _item.VelocityScaleMin = _velocityScaleMin.Value / 100;
        _item.VelocityScaleMax = _velocityScaleMax.Value / 100;
        _item.AdjustNotesAbove = _adjustAboveCheckBox.Checked;
        _item.AdjustNotesBelow = _adjustBelowCheckBox.Checked;
    }
}
