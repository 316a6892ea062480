/*
 * Builds and keeps in sync an editing form for a MidiMapping: channel mask, controller kind,
 * controller number, value, sysex pattern text and a suppress flag. CreateView creates the
 * controls and wires their change events to SafeApply. UpdateView copies the mapping's fields into
 * the controls, and ApplyChanges copies the controls back into the mapping. Both end by rebuilding
 * the current-value label from the mapping's pattern text. CreateView must run before UpdateView,
 * ApplyChanges or a kind change, because the control fields stay null until it assigns them.
 */
using Cantabile;
using Topten.GuiKit;

public sealed class MidiMessageEditor : ViewUpdater
{
    MidiMapping _rangeClauseData;
    ChannelMaskPicker _channelMask;
    ControllerMappingEditor2.ControllerKindComboBox _controllerKind;
    ControllerValueField _controller;
    ValueSpinnerField _controllerValue;
    TextField _sysexPattern;
    Label _currentValue;
    CheckBox _suppress;

    public MidiMessageEditor(FilterItemBase item) : base(item)
    {
        // The cast throws InvalidCastException if the item is not a MidiMapping, so this editor
        // only works with mapping items.
        _rangeClauseData = (MidiMapping)item;
    }

    public override View CreateView()
    {
        _channelMask = new ChannelMaskPicker()
        {
            ChangedCallback = SafeApply,
        };
        // Multi-select lets the mask cover several channels at once rather than a single one.
        _channelMask.SetMultiSelect(true);

        _controller = new ControllerValueField();
        _controller.SetAllowOff(true);
        _controller.TextChanged = SafeApply;

        _controllerValue = new ValueSpinnerField();
        _controllerValue.SetAllowEmpty(true);
        _controllerValue.TextChanged = SafeApply;

        // In the five-column grid, the kind combo spans the four columns after its label, so it
        // fills its row. The later label/field pairs and the checkbox flow into the following
        // cells.
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                new Label(Strings.AssistantView.ApplyParamValuesWhenChLabel),
                _channelMask,

                new GridLayout()
                {
                    Height = AutoSize.WrapContent,
                    Columns = GridMetrics.Repeat(5, AutoSize.WrapContent),
                    ColumnSpacing = 10,
                    RowSpacing = 5,
                    InitSubViews = new View[]
                    {
                        new Label(Strings.AssistantView.ControllerNameLabel),
                        _controllerKind = new ControllerMappingEditor2.ControllerKindComboBox()
                        {
                            ColumnSpan = 4,
                            SelectionChanged = UpdateControllerUiFromKind

                        },

                        new Label(Strings.AssistantView.ControllerLabel),
                        _controller,

                        new Label(Strings.AssistantView.ControllerValueLabel),
                        _controllerValue,

                    _suppress = new CheckBox(Strings.AssistantView.ApplyParamValuesSuppress) 
                    { 
                            Click = SafeApply
                        },
                    }
                },

                (_currentValue = new Label() { Width = AutoSize.FillParent } ),

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.Top | Gravity.Left,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        _sysexPattern = new TextField()
                            {
                                Width = AutoSize.FillParent,
                                TextChanged = SafeApply
                            },

                        new Button(Strings.AssistantView.EditSysexPatternButton) 
                        { 
                            MinHeight = 22,
                            PopupMenu = new HelpMenu(GetRawEditor),
                            PopupMenuAlignment = Gravity.Right
                        },
                    }
                },
            }
        };
    }

    protected override void UpdateView()
    {
        _channelMask.SetChannelMask(_rangeClauseData.ChannelMask);
        // The kind is pushed to the combo and both fields before their values are written, so the
        // values are displayed for the mapping's current kind.
        _controllerKind.SelectedItem=_rangeClauseData.ControllerKind;
        _controller.SetControllerKind(_rangeClauseData.ControllerKind);
        _controller.DisplayValue(_rangeClauseData.Controller);
        // The value field is given only the kind; its second argument is passed as null here and
        // in UpdateControllerUiFromKind.
        _controllerValue.SetControllerKind(_rangeClauseData.ControllerKind, null);
        _controllerValue.WriteValue(_rangeClauseData.Value);
        _sysexPattern.Text = _rangeClauseData.SysexPattern;
        _suppress.Checked = _rangeClauseData.Suppress;
        UpdateCurrentValue();
    }

    /// <summary>
    /// The order mirrors UpdateView. The current-value label is refreshed afterwards because
    /// its text comes from the mapping's updated state.
    /// </summary>
    protected override void ApplyChanges()
    {
        // ParseValue and ReadValue convert the field text back into the mapping's own types. The
        // value field was set up with SetAllowEmpty(true), so blank text is an accepted input.
        _rangeClauseData.ChannelMask = _channelMask.GetChannelMask();
        _rangeClauseData.ControllerKind = _controllerKind.SelectedItem;
        _rangeClauseData.Controller = _controller.ParseValue();
        _rangeClauseData.Value = _controllerValue.ReadValue();
        _rangeClauseData.SysexPattern = _sysexPattern.Text;
        _rangeClauseData.Suppress = _suppress.Checked;
        UpdateCurrentValue();
    }

    void UpdateCurrentValue()
    {
        // The label always starts with the base text. The formatted pattern text is appended only
        // when GetPatternText returns non-null; otherwise the base text is shown alone.
        string retv = Strings.AssistantView.CurrentControllerValueNone;
        if (_rangeClauseData.GetPatternText() != null)
            retv += string.Format(Strings.AssistantView.CurrentControllerValueUary, _rangeClauseData.GetPatternText());
        _currentValue.Text = retv;
    }

    public override void ApplyViewState(View view, MidiMessage message)
    {
        // Adds no behaviour of its own; the incoming message is handled entirely by the base
        // class.
        base.ApplyViewState(view, message);
    }

    /// <summary>
    /// Runs on a combo selection change. It first retargets the controller and value fields to the
    /// new kind, then applies, so ApplyChanges reads both fields under the new kind.
    /// </summary>
    void UpdateControllerUiFromKind()
    {
        _controller.SetControllerKind(_controllerKind.SelectedItem);
        _controllerValue.SetControllerKind(_controllerKind.SelectedItem, null);
        SafeApply();
    }

    /// <summary>
    /// Passed as a callback to the sysex button's HelpMenu, so that menu acts on the pattern text
    /// field.
    /// </summary>
    TextEditor GetRawEditor()
    {
        return _sysexPattern;
    }
}
