/*
 * Holds the settings of a key-range-to-note MIDI filter item: a channel mask, low and high keys, a
 * target note and two flags. Each property is serialized under its Json name and reported through
 * SetAndNotify when set. UIText turns these settings into localized description text, or into a
 * warning when the mask selects no channel.
 */
using System.Text;
using Cantabile.Core;
using Topten.JsonKit;
using Topten.RichTextKit;

internal sealed class KeyRangeToNoteFilter : FilterItemBase
{
    public KeyRangeToNoteFilter()
        : base(MidiFilterItemType.KeyRangeToNote)
    {
        // 0xFFFF sets all 16 low bits, so every channel bit starts enabled.
        ChannelMask = 0xFFFF;
        KeyRangeLow = 60;
        KeyRangeHigh = 84;
        TargetNote = 60;
        Retriggerable = false;
        SuppressOutOfRangeNotes = true;
    }

    private uint _channelMask;
    /// <summary>
    /// Each setter assigns the field first, then passes the new value to SetAndNotify with its
    /// property identifier.
    /// </summary>
    [Json("channelMask")]
    public uint ChannelMask { get => _channelMask; set => SetAndNotify(PropertyIdentifier.ChannelMask, _channelMask = value); }

    private int _keyRangeLow;
    [Json("keyRangeLow")]
    public int KeyRangeLow { get => _keyRangeLow; set => SetAndNotify(PropertyIdentifier.KeyRangeLow, _keyRangeLow = value); }

    private int _keyRangeHigh;
    [Json("keyRangeHigh")]
    public int KeyRangeHigh { get => _keyRangeHigh; set => SetAndNotify(PropertyIdentifier.KeyRangeHigh, _keyRangeHigh = value); }

    private int _targetNote;
    [Json("targetNote")]
    public int TargetNote { get => _targetNote; set => SetAndNotify(PropertyIdentifier.TargetNote, _targetNote = value); }

    private bool _retriggerable;
    [Json("retriggerable")]
    public bool Retriggerable { get => _retriggerable; set => SetAndNotify(PropertyIdentifier.Retriggerable, _retriggerable = value); }

    private bool _suppressOutOfRangeNotes;
    [Json("suppressOutOfRangeNotes")]
    public bool SuppressOutOfRangeNotes { get => _suppressOutOfRangeNotes; set => SetAndNotify(PropertyIdentifier.SuppressOutOfRangeNotes, _suppressOutOfRangeNotes = value); }

    public override string UIText()
    {
        {
            // A zero mask selects no channel, so the warning replaces the whole description.
            if (ChannelMask == 0)
                return Localizer.Translate("HardwareInputFilter_Warning_NoChannel", null);

            var sb = new StringBuilder();
            // The format receives the low note, the high note and the channel mask text, in that
            // order.
            sb.AppendFormat(Localizer.Translate("KeyRangeToNoteFilter_Description", null), NoteNumbers.FormatNote(KeyRangeLow), NoteNumbers.FormatNote(KeyRangeHigh), FilterItemBase.FormatUnits(ChannelMask));
            // A second sentence with the formatted target note is appended directly after the
            // first.
            sb.AppendFormat(Localizer.Translate("KeyRangeToNoteFilter_Description2", null), NoteNumbers.FormatNote(TargetNote));
            // Extra sentences follow only for flags that are set; with both flags true, all four
            // localized parts appear in order.
            if (Retriggerable)
            {
                sb.Append(Localizer.Translate("KeyRangeToNoteFilter_Description3", null));
            }
            if (SuppressOutOfRangeNotes)
            {
                sb.Append(Localizer.Translate("KeyRangeToNoteFilter_Description4", null));
            }
            return sb.ToString();
        }
    }
}
