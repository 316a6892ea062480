/*
 * Edits a sticky note filter. CreateView builds a channel mask picker, a grid holding maximum
 * polyphony, release note and release controller fields, and a retrigger checkbox. UpdateView
 * copies the filter's five values into these controls and ApplyChanges reads them back. Any edit,
 * click or mask change calls SafeApply from ViewUpdater.
 */
using Topten.GuiKit;
using Cantabile.Core;

public sealed class PolyphonyPage : ViewUpdater
{
    StickyNoteFilter filter;
    ChannelMaskPicker channelMask;
    IntegerSpinnerField2 noteField;
    ControllerValueField releaseField;
    IntegerField maxPolyField;
    CheckBox reStrikeCheckbox;

    public PolyphonyPage(FilterItemBase item) : base(item)
    {
        // Casting through object throws InvalidCastException unless the item really is a
        // StickyNoteFilter.
        filter = (StickyNoteFilter)(object)item;
    }

    public override View CreateView()
    {
        // The two fields are built before the layout so the release field can copy the note
        // field's width below.
        noteField = new IntegerSpinnerField2();
        noteField.SetShowPlaceholder(true);
        noteField.HasSpinner = true;
        noteField.TextChanged = () => SafeApply();

        releaseField = new ControllerValueField();
        releaseField.SetAllowNoValue(true);
        releaseField.HasSpinner = true;
        releaseField.TextChanged = () => SafeApply();
        // The width is copied once here; a later change to the note field's width is not followed.
        releaseField.Width = noteField.Width;

        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = {
                new Label(Localizer.Translate(StringDecoder.GetString(1410018784), null)),
                (channelMask = new ChannelMaskPicker() {
                    ChangedCallback = () => SafeApply()
                }),
                new GridLayout() {
                    Columns = GridMetrics.Repeat(3, AutoSize.WrapContent),
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    Height = AutoSize.WrapContent,
                    InitSubViews = {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410018804), null)),
                        (maxPolyField = new IntegerField
                        {
                            TextChanged = () => SafeApply(),
                            MinValue = 0,
                            HasSpinner = true,
                        }),
                        new TextView(Localizer.Translate(StringDecoder.GetString(1410018319), null)),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410018343), null)),
                        noteField,
                        new View(),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410018371), null)),
                        releaseField,
                        new View(),
                    }
                },
                (reStrikeCheckbox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410020996), null)) { Click = () => SafeApply() }),
            }
        };
    }

    protected override void UpdateView()
    {
        // The control fields are set only in CreateView, so this and ApplyChanges need it to have
        // run first.
        channelMask.SetChannelMask(filter.ChannelMask);
        noteField.SetIntValue(filter.ReleaseNote);
        releaseField.DisplayValue(filter.ReleaseCC);
        maxPolyField.Value = filter.MaxPolyphony;
        reStrikeCheckbox.Checked = filter.Retriggerable;
    }

    protected override void ApplyChanges()
    {
        filter.ChannelMask = channelMask.GetChannelMask();
        filter.ReleaseNote = noteField.ParseValue();
        filter.ReleaseCC = releaseField.ParseValue();
        filter.MaxPolyphony = maxPolyField.Value;
        filter.Retriggerable = reStrikeCheckbox.Checked;
    }
}
