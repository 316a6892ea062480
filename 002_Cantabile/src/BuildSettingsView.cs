/*
 * Edits the settings of a SysEx decoding item in a vertical form: a pattern field with a tips
 * menu, a MIDI channel picker, and a grid with controller kind, parameter number, value and a
 * suppress checkbox. UpdateView copies the item's six settings into the controls, and ApplyChanges
 * copies the same six back. Every control's change handler calls SafeApply. Changing the
 * controller kind first retargets the parameter and value fields. Both directions end by
 * refreshing the usage label from the item's pattern summary.
 */
using Topten.GuiKit;

public sealed class BuildSettingsView : ViewUpdater
{
    /// <summary>
    /// The filter item passed in, held as the item type whose settings this view reads and writes;
    /// the constructor's cast throws if it is given any other FilterItemBase subclass.
    /// </summary>
    SysexDecoderItem m_cont;
    ChannelMaskPicker ChannelPicker;
    ControllerMappingEditor2.ControllerKindComboBox ControllerPicker;
    ControllerValueField ParameterPicker;
    ValueSpinnerField ValuePicker;

    public BuildSettingsView(FilterItemBase c) : base(c)
    {
        m_cont = (SysexDecoderItem)c;
    }

    TextField TextField_SysExPattern;
    Label Label_Usage;
    CheckBox Checkbox_Suppress;

    public override View CreateView()
    {
        // The grid has five auto-sized columns. The controller kind label plus its picker, which
        // spans four columns, fill the first row. The parameter label and field, the value label
        // and field, and the suppress checkbox fill the second row.
        var root = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,

            InitSubViews = new View[]
            {

                Label_Usage = new Label("TEXT_IN_LIGHT_GREY")
                {
                    Width = AutoSize.FillParent
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Spacing = 5,

                    InitSubViews = new View[]
                    {
                        TextField_SysExPattern = new TextField()
                        {
                            Width = AutoSize.FillParent,
                            TextChanged= ()=>
                            {
                                SafeApply();
                            },
                        },
                        new Button("TITLE_TIPS")
                        {
                            MinHeight=22,
                            PopupMenu = new HelpMenu(()=>TextField_SysExPattern),
                            PopupMenuAlignment=Gravity.TopLeft,
                        },
                    },
                },

                new Label(Localizer.Translate("TEXT_MIDI_CHANNEL", null)),
                ChannelPicker = CreateChannelPicker(),

                new GridLayout()
                {
                    Height = AutoSize.WrapContent,
                    Columns = GridMetrics.Repeat(5, AutoSize.WrapContent),
                    ColumnSpacing = 10,
                    RowSpacing = 5,

                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate("TEXT_MESSAGE_CONTROLLER_TYPE", null)),
                        ControllerPicker = new ControllerMappingEditor2.ControllerKindComboBox()
                        {
                            ColumnSpan = 4,
                            SelectionChanged = ()=>
                            {
                                OnControllerValueKindChanged();
                            },
                        },
                        new Label(Localizer.Translate("TEXT_CONTROLLER_PARAMETER_NUMBER", null)),
                        ParameterPicker = CreateParameterPicker(),
                        new Label(Localizer.Translate("TITLE_VALUE", null)),
                        ValuePicker = CreateValuePicker(),
                        Checkbox_Suppress = new CheckBox(Localizer.Translate("TEXT_SUPPRESS_PARAMETERS", null))
                        {
                            Click = ()=>{ SafeApply(); }
                        },
                    }
                },
            }
        };

        return root;
    }

    ChannelMaskPicker CreateChannelPicker()
    {
        var picker = new ChannelMaskPicker()
        {
            ChangedCallback = ()=>{ SafeApply(); },
        };
        // Single selection with no all-channels entry, so GetSelectedIndex in ApplyChanges yields
        // one channel index for the item.
        picker.SetMultiSelect(false);
        picker.SetAllowsAll(false);
        return picker;
    }

    ControllerValueField CreateParameterPicker()
    {
        var picker = new ControllerValueField();
        // The parameter number may be set to off, and the value field below may be left empty.
        picker.SetAllowOff(true);
        picker.TextChanged = ()=>{ SafeApply(); };
        return picker;
    }

    ValueSpinnerField CreateValuePicker()
    {
        var picker = new ValueSpinnerField();
        picker.SetAllowEmpty(true);
        picker.TextChanged = ()=>{ SafeApply(); };
        return picker;
    }

    protected override void UpdateView()
    {
        // Both number fields are given the item's controller kind before their values are written,
        // so each already has the kind when it shows its value.
        ChannelPicker.SetSelectedIndex(m_cont.Channel);
        ControllerPicker.SelectedItem = m_cont.ControllerKind;
        ParameterPicker.SetControllerKind(m_cont.ControllerKind);
        ParameterPicker.DisplayValue(m_cont.Controller);
        ValuePicker.SetControllerKind(m_cont.ControllerKind, null);
        ValuePicker.WriteValue(m_cont.Value);
        TextField_SysExPattern.Text = m_cont.SysexPattern;
        Checkbox_Suppress.Checked = m_cont.Suppress;
        UpdateStatusText();
    }

    protected override void ApplyChanges()
    {
        // Mirrors UpdateView field for field; the label is refreshed last so it reflects the
        // pattern just stored.
        m_cont.Channel = ChannelPicker.GetSelectedIndex();
        m_cont.ControllerKind = ControllerPicker.SelectedItem;
        m_cont.Controller = ParameterPicker.ParseValue();
        m_cont.Value = ValuePicker.ReadValue();
        m_cont.SysexPattern = TextField_SysExPattern.Text;
        m_cont.Suppress = Checkbox_Suppress.Checked;
        UpdateStatusText();
    }

    void UpdateStatusText()
    {
        // The base text always shows. When the item has a pattern summary, the translated matched
        // text is appended, with the summary filled into its format placeholder.
        var text = Localizer.Translate("TEXT_SCANNING_FOR_PATTERN", null);

        if (m_cont.GetPatternSummary() != null)
        {
            text += string.Format(Localizer.Translate("TEXT_SCANNING_FOR_PATTERN_MATCHED", null), m_cont.GetPatternSummary());
        }

        Label_Usage.Text = text;
    }

    public override void ApplyViewState(View view, MidiMessage msg)
    {
        base.ApplyViewState(view, msg);
    }

    private void OnControllerValueKindChanged()
    {
        // Same order as UpdateView: kind first, then SafeApply reads the fields back.
        ParameterPicker.SetControllerKind(ControllerPicker.SelectedItem);
        ValuePicker.SetControllerKind(ControllerPicker.SelectedItem, null);
        SafeApply();
    }
}
