using Topten.JsonKit;

/// <summary>
/// Filter item mapping an incoming controller range onto a target parameter range. Each setter
/// reports a fixed change code through NotifyChanged, so listeners can tell which property moved.
/// </summary>
internal sealed class ParameterAutomationFilterItem : FilterItemBase
{
    private uint m_channelMask;
    private int m_controller;
    private int m_sourceMin;
    private int m_sourceMax;
    private long m_param;
    private float m_paramMin;
    private float m_paramMax;

    public ParameterAutomationFilterItem()
        : base(Cantabile.Core.MidiFilterItemType.ParameterAutomation)
    {
        // The defaults set the low sixteen mask bits, controller 255, the full 0 to 127 source
        // range, parameter -1 and a 0 to 1 output range.
        ChannelMask = 65535u;
        SourceController = 255;
        SourceMin = 0;
        SourceMax = 127;
        Param = -1L;
        ParamMin = 0f;
        ParamMax = 1f;
    }

    /// <summary>
    /// Channel mask
    /// </summary>
    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return m_channelMask; }
        set 
        {
            // The field is assigned before NotifyChanged runs, so the notification always carries
            // the new value.
            SetAndNotify(2, m_channelMask = value);
        }
    }

    /// <summary>
    /// Source controller number is the Controller number for the incoming automation parameter
    /// </summary>
    [Json("sourceController")]
    public int SourceController
    {
        get { return m_controller; }
        set
        {
            SetAndNotify(3, m_controller = value);
        }
    }

    /// <summary>
    /// The minimum incoming automation value
    /// </summary>
    [Json("sourceMin")]
    public int SourceMin
    {
        get { return m_sourceMin; }
        set
        {
            // The change codes are not contiguous: source range and parameter fields use 16 to 20,
            // while mask and controller use 2 and 3.
            SetAndNotify(16, m_sourceMin = value);
        }
    }

    /// <summary>
    /// The maximum incoming automation value
    /// </summary>
    [Json("sourceMax")]
    public int SourceMax
    {
        get { return m_sourceMax; }
        set
        {
            SetAndNotify(17, m_sourceMax = value);
        }
    }

    /// <summary>
    /// The target parameter
    /// </summary>
    [Json("param")]
    public long Param
    {
        get { return m_param; }
        set
        {
            SetAndNotify(18, m_param = value);
        }
    }

    /// <summary>
    /// The minimum parameter value
    /// </summary>
    [Json("paramMin")]
    public float ParamMin
    {
        get { return m_paramMin; }
        set
        {
            SetAndNotify(19, m_paramMin = value);
        }
    }

    /// <summary>
    /// The maximum parameter value
    /// </summary>
    [Json("paramMax")]
    public float ParamMax
    {
        get { return m_paramMax; }
        set
        {
            SetAndNotify(20, m_paramMax = value);
        }
    }
}
