/*
 * A MIDI filter item set by a channel mask, a velocity range, a velocity offset, an optional new
 * channel and three flags, all persisted as JSON. Each setter stores its field, then reports the
 * change under a numeric code through SetAndNotify. UIText builds the localized description of the
 * item from these settings.
 */
using System.Text;
using Cantabile.Core;
using Topten.JsonKit;

internal sealed class VelocityGateFilterItem : FilterItemBase
{
    /// <summary>
    /// One bit per channel; the default 0xFFFF sets the low 16 bits, covering all sixteen MIDI
    /// channels, and zero selects none.
    /// </summary>
    private uint _channelMask;
    private int _velocityMin;
    private int _velocityMax;
    /// <summary>
    /// Zero-based; negative values such as the default -1 are omitted from the description, and
    /// UIText displays it plus one.
    /// </summary>
    private int _newChannel;
    private int _velocityDelta;
    private bool _notesOnly;
    private bool _suppressOutOfRangeNotes;
    private bool _passthroughOriginalEvent;

    public VelocityGateFilterItem() : base(MidiFilterItemType.VelocityGate)
    {
        ChannelMask = 0xFFFF;
        VelocityMin = 0;
        VelocityMax = 127;
        NewChannel = -1;
        VelocityDelta = 0;
        NotesOnly = false;
        SuppressOutOfRangeNotes = false;
        PassthroughOriginalEvent = false;
    }

    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _channelMask; }
        set { SetAndNotify(2, _channelMask = value); }
    }

    [Json("velocityMin")]
    public int VelocityMin
    {
        get { return _velocityMin; }
        set { SetAndNotify(43, _velocityMin = value); }
    }

    [Json("velocityMax")]
    public int VelocityMax
    {
        get { return _velocityMax; }
        set { SetAndNotify(44, _velocityMax = value); }
    }

    [Json("newChannel")]
    public int NewChannel
    {
        get { return _newChannel; }
        set { SetAndNotify(5, _newChannel = value); }
    }

    [Json("velocityDelta")]
    public int VelocityDelta
    {
        get { return _velocityDelta; }
        set { SetAndNotify(45, _velocityDelta = value); }
    }

    [Json("notesOnly")]
    public bool NotesOnly
    {
        get { return _notesOnly; }
        set { SetAndNotify(38, _notesOnly = value); }
    }

    [Json("suppressOutOfRangeNotes")]
    public bool SuppressOutOfRangeNotes
    {
        get { return _suppressOutOfRangeNotes; }
        set { SetAndNotify(41, _suppressOutOfRangeNotes = value); }
    }

    [Json("passthroughOriginalEvent")]
    public bool PassthroughOriginalEvent
    {
        get { return _passthroughOriginalEvent; }
        set { SetAndNotify(42, _passthroughOriginalEvent = value); }
    }

    public override string UIText()
    {
        // A zero mask short-circuits to a single localized message and skips all other settings.
        if (_channelMask == 0)
            return Localizer.Translate(StringDecoder.GetString(1410037310), null);

        var sb = new StringBuilder();
        sb.AppendFormat(Localizer.Translate(StringDecoder.GetString(1410037340), null), _velocityMin, _velocityMax);

        // Positive and negative deltas use different format strings, and zero adds nothing; the
        // negative branch receives the signed value, e.g. -10.
        if (_velocityDelta > 0)
            sb.AppendFormat(StringDecoder.GetString(1410037368), _velocityDelta);
        else if (_velocityDelta < 0)
            sb.AppendFormat(StringDecoder.GetString(1410025198), _velocityDelta);

        sb.AppendFormat(Localizer.Translate(StringDecoder.GetString(1410025211), null), FormatUnits(_channelMask));

        if (_notesOnly)
            sb.Append(Localizer.Translate(StringDecoder.GetString(1410039076), null));
        if (_suppressOutOfRangeNotes)
            sb.Append(Localizer.Translate(StringDecoder.GetString(1410039097), null));
        if (_passthroughOriginalEvent)
            sb.Append(Localizer.Translate(StringDecoder.GetString(1410039112), null));

        // Only mention the new channel when it differs from a single source channel
        if (_newChannel >= 0 && (1 << _newChannel) != _channelMask)
            sb.AppendFormat(Localizer.Translate(StringDecoder.GetString(1410039132), null), _newChannel + 1);

        return sb.ToString();
    }
}
