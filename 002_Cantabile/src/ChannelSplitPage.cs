/*
 * Edits a channel split filter's settings through a form. CreateView builds the controls and keeps
 * them in fields. UpdateView copies each setting from the ChannelSettings2 object into its
 * control, and ApplyChanges copies every control back into the settings. Every control's change
 * callback is SafeApply, so an edit in any field writes the whole form back. CreateView must run
 * before UpdateView or ApplyChanges, because those read the fields it assigns.
 */
using Topten.GuiKit;

public sealed class ChannelSplitPage : ViewUpdater
{
    ChannelSettings2 settings;
    ChannelMaskPicker channelMask;
    IntegerSpinnerField2 splitPoint;
    CheckBox notesOnly;

    ChannelComboBox lowerChannel;
    NumericField lowerTranspose;
    ChannelComboBox upperChannel;
    NumericField upperTranspose;

    public ChannelSplitPage(FilterItemBase obj)
        : base(obj)
    {
        // The cast throws InvalidCastException unless the filter item is a ChannelSettings2, so
        // this page fits only that settings type.
        settings = (ChannelSettings2)obj;
    }

    public override View CreateView()
    {
        // The four auto-sized grid columns lay out each row as label, editor, label, editor, and
        // the hint text spans the last two columns of the split point row.
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = [
                new Label(Localizer.Translate("Channel Filter:", null)),
                channelMask = new ChannelMaskPicker() { ChangedCallback = SafeApply },
                new GridLayout{ Columns=GridMetrics.Repeat(4,AutoSize.WrapContent), ColumnSpacing = 5, RowSpacing = 5, Height = AutoSize.WrapContent, InitSubViews=[
                    new Label(Localizer.Translate("Split Point", null)),
                    splitPoint = new IntegerSpinnerField2() { TextChanged = SafeApply },
                    new TextView(Localizer.Translate("(specified in Hz or as a note name, eg: E3 or C#4 or Bb2 ...)", null)){ ColumnSpan=2, MaxLines=1 },

                    new Label(Localizer.Translate("Lower Notes:", null)),
                    lowerChannel = new ChannelComboBox() { SelectionChanged = SafeApply },
                    new Label(Localizer.Translate("Transpose by", null)),
                    lowerTranspose = new NumericField {Width = 160, TextChanged=SafeApply},

                    new Label(Localizer.Translate("Upper Notes:", null)),
                    upperChannel = new ChannelComboBox() { SelectionChanged = SafeApply },
                    new Label(Localizer.Translate("Transpose by", null)),
                    upperTranspose = new NumericField {Width = 160, TextChanged=SafeApply},
                ]},

                notesOnly = new CheckBox(Localizer.Translate("Pass Notes Only", null))
                    {
                        Click=SafeApply
                    },
                ]
        };
    }

    protected override void UpdateView()
    {
        channelMask.SetChannelMask(settings.ChannelMask);
        splitPoint.SetIntValue(settings.SplitPoint);
        notesOnly.Checked = settings.NotesOnly;

        lowerChannel.SelectedItem = settings.LowerChannel;
        lowerTranspose.SetValue(settings.LowerTranspose);
        upperChannel.SelectedItem = settings.UpperChannel;
        upperTranspose.SetValue(settings.UpperTranspose);

        notesOnly.Checked = settings.NotesOnly;
    }

    protected override void ApplyChanges()
    {
        settings.ChannelMask = channelMask.GetChannelMask();
        // The split point comes from parsing the spinner's text, and TextChanged calls SafeApply,
        // so this parse runs on each keystroke while the user types.
        settings.SplitPoint = splitPoint.ParseValue();
        settings.NotesOnly = notesOnly.Checked;

        settings.LowerChannel = lowerChannel.SelectedItem;
        settings.LowerTranspose = lowerTranspose.GetValue();
        settings.UpperChannel = upperChannel.SelectedItem;
        settings.UpperTranspose = upperTranspose.GetValue();
        settings.NotesOnly = notesOnly.Checked;
    }
}
