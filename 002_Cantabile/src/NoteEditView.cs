/*
 * Builds the editor controls for a note-to-controller filter and moves values between them and the
 * filter. CreateView must run first, since it assigns every control field that UpdateLabels,
 * UpdateView and ApplyChanges read. UpdateView copies the filter's settings into the controls, and
 * ApplyChanges copies them back. Each control's change callback calls SafeApply from the base
 * class. Changing the mode relabels the two value fields, and ApplyViewState hands only some views
 * on to the base handling.
 */
using Topten.GuiKit;

/// <summary>
/// Editor view for a note to controller filter
/// </summary>
public sealed class NoteEditView : ViewUpdater
{
    public NoteEditView(FilterItemBase filter)
        : base(filter)
    {
        // The cast throws InvalidCastException if any other filter type is passed; the same object
        // is also handed to the base constructor.
        _filter = (NoteToControllerFilter)filter;
    }

    public override View CreateView()
    {
        // Unlike the other controls, this field is created before the layout initializer, so it
        // can be placed in the grid as a plain reference.
        _modifierController = new ControllerValueField();
        _modifierController.SetAllowNoValue(true);
        _modifierController.TextChanged = SafeApply;

        // The grid has six columns, and the mode combo spans three cells, so the controls fall
        // into three rows. The first row holds the mode label, the combo and the modifier pair
        // (1+3+2 cells). The second holds the note minimum, note maximum and low value pairs. The
        // third holds the target controller, target channel and high value pairs.
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(StringDecoder.GetString(1410020171), null)),

                (_channelMask = new ChannelMaskPicker()
                {
                    ChangedCallback = SafeApply,
                }),

                new GridLayout()
                {
                    Columns = GridMetrics.Repeat(6, AutoSize.WrapContent),
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    MarginTop = 10,

                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410021084), null)),
                        (_mode = new ComboBox<NoteToControllerFilter.NoteMode>()
                        {
                            Width = AutoSize.FillParent,
                            FormatItem = (mode) => mode == NoteToControllerFilter.NoteMode.Variable
                                ? Localizer.Translate(StringDecoder.GetString(1410021023), null)
                                : Localizer.Translate(StringDecoder.GetString(1410021054), null),
                            SelectionChanged = () =>
                            {
                                // A mode change is the only edit that relabels the value fields
                                // before pushing to the filter.
                                UpdateLabels();
                                SafeApply();
                            },
                            LoadItems = new NoteToControllerFilter.NoteMode[] { NoteToControllerFilter.NoteMode.Variable, NoteToControllerFilter.NoteMode.Buttons },
                            ColumnSpan = 3,
                        }),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410021103), null)),
                        _modifierController,

                        new Label(Localizer.Translate(StringDecoder.GetString(1410021117), null)),
                        (_noteMin = new IntegerSpinnerField2() { TextChanged = SafeApply }),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410017555), null)),
                        (_noteMax = new IntegerSpinnerField2() { TextChanged = SafeApply }),

                        (_minValueLabel = new Label(StringDecoder.GetString(1410056892))),
                        (_minValue = new ValueSpinnerField() { TextChanged = SafeApply }),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410017560), null)),
                        (_targetController = new ControllerValueField() { TextChanged = SafeApply }),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410017582), null)),
                        (_targetChannel = new ChannelComboBox() { SelectionChanged = SafeApply }),

                        (_maxValueLabel = new Label(StringDecoder.GetString(1410056892))),
                        (_maxValue = new ValueSpinnerField() { TextChanged = SafeApply }),
                    },
                },
            },
        };
    }

    // Update the value labels to suit the selected mode
    void UpdateLabels()
    {
        // Buttons gets its own pair of captions; Variable, and any other mode value, falls through
        // to the second pair.
        if (_mode.SelectedItem == NoteToControllerFilter.NoteMode.Buttons)
        {
            _minValueLabel.Text = Localizer.Translate(StringDecoder.GetString(1410017598), null);
            _maxValueLabel.Text = Localizer.Translate(StringDecoder.GetString(1410017618), null);
            return;
        }

        // Both value labels are created with the same text, so these assignments are what make
        // them differ.
        _minValueLabel.Text = Localizer.Translate(StringDecoder.GetString(1410017639), null);
        _maxValueLabel.Text = Localizer.Translate(StringDecoder.GetString(1410017653), null);
    }

    /// <summary>
    /// Labels are refreshed last so their captions follow the mode just loaded from the filter.
    /// </summary>
    protected override void UpdateView()
    {
        _channelMask.SetChannelMask(_filter.ChannelMask);
        _mode.SelectedItem = _filter.Mode;
        _modifierController.DisplayValue(_filter.ModifierController);
        _noteMin.SetIntValue(_filter.NoteMin);
        _noteMax.SetIntValue(_filter.NoteMax);
        _minValue.WriteValue(_filter.MinValue);
        _maxValue.WriteValue(_filter.MaxValue);
        _targetChannel.SelectedItem = _filter.TargetChannel;
        _targetController.DisplayValue(_filter.TargetController);
        UpdateLabels();
    }

    /// <summary>
    /// Every control is read back in one pass, so a single edit rewrites all nine filter settings
    /// from the current control contents.
    /// </summary>
    protected override void ApplyChanges()
    {
        _filter.ChannelMask = _channelMask.GetChannelMask();
        _filter.Mode = _mode.SelectedItem;
        _filter.ModifierController = _modifierController.ParseValue();
        _filter.NoteMin = _noteMin.ParseValue();
        _filter.NoteMax = _noteMax.ParseValue();
        _filter.MinValue = _minValue.ReadValue();
        _filter.MaxValue = _maxValue.ReadValue();
        _filter.TargetChannel = _targetChannel.SelectedItem;
        _filter.TargetController = _targetController.ParseValue();
    }

    /// <summary>
    /// The target controller and the two value fields return early without reaching the base
    /// handling. Every other view, including the note range fields and the modifier controller, is
    /// passed on to it with the message.
    /// </summary>
    public override void ApplyViewState(View view, MidiMessage message)
    {
        if (view == _targetController)
            return;

        if (view == _minValue || view == _maxValue)
            return;

        base.ApplyViewState(view, message);
    }

    NoteToControllerFilter _filter;
    ChannelMaskPicker _channelMask;
    ComboBox<NoteToControllerFilter.NoteMode> _mode;
    ControllerValueField _modifierController;
    IntegerSpinnerField2 _noteMin;
    IntegerSpinnerField2 _noteMax;
    ValueSpinnerField _minValue;
    ValueSpinnerField _maxValue;
    ControllerValueField _targetController;
    ChannelComboBox _targetChannel;
    Label _maxValueLabel;
    Label _minValueLabel;
}
