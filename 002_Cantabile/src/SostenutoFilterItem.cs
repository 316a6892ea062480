using Cantabile.Core;
using Topten.JsonKit;

/// <summary>
/// Whether a note held by the sostenuto pedal sounds again when it is played while held.
/// </summary>
public enum SostenutoMode
{
    Retriggerable,
    NotRetriggerable,
}

/// <summary>
/// MIDI filter item that turns a controller into a sostenuto pedal on the channels it applies to:
/// the notes down when the pedal goes down are held until it comes up.
/// </summary>
sealed class SostenutoFilterItem : FilterItemBase
{
    public SostenutoFilterItem() : base(MidiFilterItemType.Sostenuto)
    {
        ChannelMask = 0xffff;
    }

    uint _channelMask;
    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _channelMask; }
        set { SetAndNotify(PropertyIdentifier.ChannelMask, _channelMask = value); }
    }

    SostenutoMode _mode;
    [Json("mode")]
    public SostenutoMode Mode
    {
        get { return _mode; }
        set { SetAndNotify(26, (int)(_mode = value)); }
    }

    bool _suppressSostenutoCC;
    /// <summary>
    /// If true, the pedal's own controller events are not passed on.
    /// </summary>
    [Json("suppressSostenutoCC")]
    public bool SuppressSostenutoCC
    {
        get { return _suppressSostenutoCC; }
        set { SetAndNotify(123, _suppressSostenutoCC = value); }
    }

    public static string ModeToText(SostenutoMode mode)
    {
        return mode.ToString();
    }

    public override string UIText()
    {
        return string.Format("{0}: {1}", FormatUnits(ChannelMask), ModeToText(Mode));
    }
}
