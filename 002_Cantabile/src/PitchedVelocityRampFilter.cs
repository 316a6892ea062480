/*
 * Holds the settings of a MIDI filter item of the pitched velocity ramp type: a channel mask, a
 * key range, a pair of velocity scale factors, and two flags that choose whether notes above and
 * below are adjusted. Each property is serialized with JsonKit under its own key. Each setter
 * reports its change to the base class through SetAndNotify.
 */
using Topten.JsonKit;

internal sealed class PitchedVelocityRampFilter : FilterItemBase
{
    public PitchedVelocityRampFilter() : base(Cantabile.Core.MidiFilterItemType.PitchedVelocityRamp)
    {
        // Defaults: 0xffff sets all sixteen low bits of the mask, the key range spans the full
        // MIDI range 0 to 127, both scale factors start at 1, and both adjust flags are on.
        ChannelMask = 0xffff;
        KeyRangeMin = 0;
        KeyRangeMax = 127;
        VelocityScaleMax = 1;
        VelocityScaleMin = 1;
        AdjustNotesAbove = true;
        AdjustNotesBelow = true;
    }

    uint m_ChannelMask;
    int m_KeyRangeMin;
    int m_KeyRangeMax;
    double m_VelocityScaleMin;
    double m_VelocityScaleMax;
    bool m_AdjustNotesAbove;
    bool m_AdjustNotesBelow;

    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return m_ChannelMask; }
        // The assignment runs inside the argument list, so the field already holds the new value
        // when SetAndNotify receives it; each property passes its own fixed number.
        set { SetAndNotify(2, m_ChannelMask = value); }
    }

    [Json("keyRangeMin")]
    public int KeyRangeMin
    {
        get { return m_KeyRangeMin; }
        set { SetAndNotify(30, m_KeyRangeMin = value); }
    }

    [Json("keyRangeMax")]
    public int KeyRangeMax
    {
        get { return m_KeyRangeMax; }
        set { SetAndNotify(31, m_KeyRangeMax = value); }
    }

    [Json("velocityScaleMin")]
    public double VelocityScaleMin
    {
        get { return m_VelocityScaleMin; }
        set { SetAndNotify(46, m_VelocityScaleMin = value); }
    }

    [Json("velocityScaleMax")]
    public double VelocityScaleMax
    {
        get { return m_VelocityScaleMax; }
        set { SetAndNotify(47, m_VelocityScaleMax = value); }
    }

    [Json("adjustNotesAbove")]
    public bool AdjustNotesAbove
    {
        get { return m_AdjustNotesAbove; }
        set { SetAndNotify(48, m_AdjustNotesAbove = value); }
    }

    [Json("adjustNotesBelow")]
    public bool AdjustNotesBelow
    {
        get { return m_AdjustNotesBelow; }
        set { SetAndNotify(49, m_AdjustNotesBelow = value); }
    }
}
