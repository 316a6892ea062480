/*
 * Configures a note-on deduplication filter. The channel mask and the duplicate mode are
 * serialized to JSON, and each change goes through SetAndNotify with its own property index, 2 and
 * 26. UIText and GetModeName build the translated text shown for the filter.
 */
using Cantabile.Core;
using SkiaSharp;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// A filter for removing duplicate notes
/// </summary>
internal sealed class NoteDeduperFilter : FilterItemBase
{
    public NoteDeduperFilter() : base(MidiFilterItemType.NoteOnDeduper)
    {
        // All sixteen low bits are set, so a new filter lists its channels through FormatUnits
        // instead of showing the any-channel message, which only a zero mask produces.
        ChannelMask = 0xFFFF;
    }

    public override string UIText()
    {
        {
            // A zero mask means every channel, as the property's documentation states.
            if (_channelMask == 0)
                return Localizer.Translate("NoteOnDeduperChannelAnyMessage", null);
            else
                return string.Format(Localizer.Translate("NoteOnDeduperChannelAnyMessage2", null), FilterItemBase.FormatUnits(_channelMask));
        }
    }

    /// <summary>
    /// The channels to check for deduplication - 0 means all channels
    /// </summary>
    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _channelMask; }
        set { SetAndNotify(2, _channelMask = value); }
    }

    uint _channelMask;


    /// <summary>
    /// What to do when a duplicate note is received.
    /// </summary>
    [Json("mode")]
    public DedupMode Mode
    {
        get { return _mode; }
        // The enum value is passed on as an int.
        set { SetAndNotify(26, (int)(_mode = value)); }
    }

    DedupMode _mode;

    public static string GetModeName(DedupMode mode)
    {
        switch (mode)
        {
            case DedupMode.SuppressNoteOn:
                return Localizer.Translate("NoteOnDeduperModeTopNoteWins", null);
            case DedupMode.InsertNoteOff:
                return Localizer.Translate("NoteOnDeduperModeLatestNoteWins", null);
            case DedupMode.Hold:
                return Localizer.Translate("NoteOnDeduperModeHold", null);
            case DedupMode.Retrigger:
                return Localizer.Translate("NoteOnDeduperModeRetrigger", null);
        }
        // Any mode not listed above yields a fixed fallback text.
        return "???";
    }

}
