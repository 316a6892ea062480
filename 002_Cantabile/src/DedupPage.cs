/*
 * Edits a note deduplicating filter. CreateView builds a channel mask picker and a combo box of
 * four modes, UpdateView copies the filter's channel mask and mode into them, and ApplyChanges
 * writes them back to the filter. Every change in either control calls SafeApply from ViewUpdater.
 */
using System.Text;
using Topten.GuiKit;
using Cantabile.Core;
using Topten.JsonKit;

public sealed class DedupPage : ViewUpdater
{
    ComboBox<DedupMode> mode;
    NoteDeduperFilter filter;
    ChannelMaskPicker channelMask;

    public DedupPage(FilterItemBase item) : base(item)
    {
        // Casting through object throws InvalidCastException unless the item really is a
        // NoteDeduperFilter.
        filter = (NoteDeduperFilter)(object)item;
    }

    public override View CreateView()
    {
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = {
                new Label(Localizer.Translate(StringDecoder.GetString(1410020171), null)),
                (channelMask = new ChannelMaskPicker() {
                    ChangedCallback = () => SafeApply()
                }),
                new Label(Localizer.Translate(StringDecoder.GetString(1410021084), null))
                {
                    MarginTop = 10,
                },
                (mode = new ComboBox<DedupMode>()
                {
                    FormatItem = x=>NoteDeduperFilter.GetModeName(x),
                    LoadItems = new DedupMode[] { DedupMode.SuppressNoteOn, DedupMode.InsertNoteOff, DedupMode.Hold, DedupMode.Retrigger },
                    Width = 350,
                    SelectionChanged = ()=>SafeApply(),
                })
            }
        };
    }

    protected override void UpdateView()
    {
        // The controls exist only after CreateView has run, so this and ApplyChanges must not be
        // called before it.
        channelMask.SetChannelMask(filter.ChannelMask);
        mode.SelectedItem = filter.Mode;
    }

    protected override void ApplyChanges()
    {
        filter.ChannelMask = channelMask.GetChannelMask();
        filter.Mode = mode.SelectedItem;
    }
}
