/*
 * Binds the panel to a CC-to-program-map filter in both directions. CreateView builds the controls
 * and wires each control's change event to SafeApply. ApplyChanges copies every control's current
 * value onto the filter, and UpdateView copies the filter's values back into the controls. The
 * control fields are assigned inside CreateView, so CreateView must run before UpdateView or
 * ApplyChanges touches them.
 */
using System.Text;
using Topten.GuiKit;

/// <summary>
/// Settings panel for a CcToProgramMapFilter: every control writes straight back to the filter
/// through SafeApply, and UpdateView pushes the filter's values into the controls.
/// </summary>
public sealed class ChannelSettingsView : ViewUpdater
{
    public ChannelSettingsView(FilterItemBase item) : base(item)
    {
        // The cast throws InvalidCastException for any other filter type, so this view only works
        // with CcToProgramMapFilter items.
        filter = (CcToProgramMapFilter)item;
    }

    public override View CreateView()
    {
        // The grid has four auto-sized columns of label/field pairs. The two blank views pad out
        // the Select row, so Next and Prev share the second row. The combo's ColumnSpan of 2 makes
        // its row fill three of the four cells.
        var contentLayout = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate("Channels:", null)),

                (channelPicker = new ChannelMaskPicker()
                {
                    ChangedCallback = SafeApply
                }),

                new GridLayout()
                {
                    Columns = GridMetrics.Repeat(4, AutoSize.WrapContent),
                    ColumnSpacing = 10,
                    RowSpacing = 5,

                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate("Select Program CC #:", null)),
                        (selectProgramField = CreateValueField()),
                        new View(){}, // blank
                        new View(){}, // blank
                        new Label(Localizer.Translate("Next Program CC #:", null)),
                        (nextProgramField = CreateValueField()),
                        new Label(Localizer.Translate("Prev Program CC #:", null)),
                        (prevProgramField = CreateValueField()),
                        new Label(Localizer.Translate(StringDecoder.GetString(1410020394), null)),
                        (newChannelCombo = new ChannelComboBox()
                        {
                            SelectionChanged = SafeApply,
                            ColumnSpan = 2
                        }),
                    }
                },
                (duplicateCheckBox = new CheckBox(Localizer.Translate("Include duplicate channels", null))
                {
                    Click = SafeApply,
                }),
            }
        };

        return contentLayout;
    }

    private ControllerValueField CreateValueField()
    {
        var field = new ControllerValueField();
        // Allowing no value lets the user leave a CC number blank instead of being forced to enter
        // one.
        field.SetAllowNoValue(true);
        field.TextChanged = SafeApply;
        return field;
    }

    protected override void UpdateView()
    {
        // This mirrors ApplyChanges: each filter property goes into the same control that
        // ApplyChanges reads it from.
        channelPicker.SetChannelMask(filter.ChannelMask);
        selectProgramField.DisplayValue(filter.SelectProgramCC);
        nextProgramField.DisplayValue(filter.NextProgramCC);
        prevProgramField.DisplayValue(filter.PreviousProgramCC);

        duplicateCheckBox.Checked = filter.Duplicate;
        newChannelCombo.SelectedItem = filter.NewChannel;
    }

    protected override void ApplyChanges()
    {
        // Every control is read on each change, not just the one that fired, so after any edit the
        // filter matches the whole panel.
        filter.ChannelMask = channelPicker.GetChannelMask();
        filter.SelectProgramCC = selectProgramField.ParseValue();
        filter.NextProgramCC = nextProgramField.ParseValue();
        filter.PreviousProgramCC = prevProgramField.ParseValue();

        filter.Duplicate = duplicateCheckBox.Checked;
        filter.NewChannel = newChannelCombo.SelectedItem;
    }

    public override void ApplyViewState(View sender, MidiMessage e)
    {
        base.ApplyViewState(sender, e);
    }

    private ChannelMaskPicker channelPicker;
    private CcToProgramMapFilter filter;
    private ControllerValueField selectProgramField;
    private ControllerValueField nextProgramField;
    private ControllerValueField prevProgramField;
    private ChannelComboBox newChannelCombo;
    private CheckBox duplicateCheckBox;
}
