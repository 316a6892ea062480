/*
 * Stores the settings of a MIDI filter item that names a source controller (kind and number) on a
 * channel mask, a target controller, a new channel, a duplicate flag, source and target value
 * ranges and an out-of-range mode. Every property setter stores its field and then reports the new
 * value with a numeric id through SetAndNotify from FilterItemBase. The Json attributes give the
 * keys used for saving and loading. After loading, OnJsonLoaded rewrites older data in which the
 * controller kind was held as a negative controller number. The static helpers supply display
 * names and numeric bounds per ControllerKind.
 */
using Cantabile;
using Cantabile.Core;
using Topten.JsonKit;

sealed class ChannelControllerMapFilterItem : FilterItemBase, IJsonLoaded
{
    private uint _channelMask;
    private ControllerKind _sourceControllerKind;
    private int _sourceController;
    private ControllerKind _targetControllerKind;
    private int _targetController;
    private int _newChannel;
    private bool _duplicate;
    private int _sourceValueMin;
    private int _sourceValueMax;
    private int _targetValueMin;
    private int _targetValueMax;
    private OutOfRangeMode _outOfRangeMode;

    /// <summary>
    /// Sets every property through its setter, so each default is also passed to SetAndNotify.
    /// ChannelMask 0xffff has the low 16 bits set, TargetController and NewChannel start at -1, and
    /// Clamp = true stores OutOfRangeMode.Clamp. Both value ranges start at 0..127.
    /// </summary>
    public ChannelControllerMapFilterItem()
        : base(MidiFilterItemType.CCMap)
    {
        ChannelMask = 0xffff;
        SourceControllerKind = ControllerKind.CCCoarse;
        SourceController = 0;
        TargetControllerKind = ControllerKind.CCCoarse;
        TargetController = -1;
        NewChannel = -1;
        Duplicate = false;
        Clamp = true;

        SourceValueMin = 0;
        SourceValueMax = 127;
        TargetValueMin = 0;
        TargetValueMax = 127;
    }

    /// <summary>
    /// Returns the localized display name for a kind. A value outside the eleven listed cases falls
    /// to the default, whose string is returned without going through Localizer.Translate.
    /// </summary>
    public static string GetControllerKindName(ControllerKind kind)
    {
        switch (kind)
        {
            case ControllerKind.CCCoarse: return Localizer.Translate(StringDecoder.GetString(1410049776), null);
            case ControllerKind.CCFine: return Localizer.Translate(StringDecoder.GetString(1410029824), null);
            case ControllerKind.NRPNCoarse: return Localizer.Translate(StringDecoder.GetString(1410029842), null);
            case ControllerKind.NRPNFine: return Localizer.Translate(StringDecoder.GetString(1410029856), null);
            case ControllerKind.RPNCoarse: return Localizer.Translate(StringDecoder.GetString(1410029872), null);
            case ControllerKind.RPNFine: return Localizer.Translate(StringDecoder.GetString(1410029895), null);
            case ControllerKind.SongSelect: return Localizer.Translate(StringDecoder.GetString(1410029904), null);
            case ControllerKind.ChannelPressure: return Localizer.Translate(StringDecoder.GetString(1410029926), null);
            case ControllerKind.PitchBend: return Localizer.Translate(StringDecoder.GetString(1410029951), null);
            case ControllerKind.ProgramNumber: return Localizer.Translate(StringDecoder.GetString(1410065634), null);
            case ControllerKind.None: return Localizer.Translate(StringDecoder.GetString(1410071402), null);
            default: return StringDecoder.GetString(1410056892);
        }
    }

    /// <summary>
    /// The six CC, NRPN and RPN kinds put the controller number into a kind-specific format string.
    /// The five kinds without a number return the same strings from StringDecoder.GetString that
    /// GetControllerKindName uses, but untranslated here. Unlisted kinds give an empty string.
    /// </summary>
    public static string FormatControllerName(ControllerKind kind, int controller)
    {
        switch (kind)
        {
            case ControllerKind.CCCoarse: return string.Format(StringDecoder.GetString(1410029966), controller);
            case ControllerKind.CCFine: return string.Format(StringDecoder.GetString(1410029986), controller);
            case ControllerKind.NRPNCoarse: return string.Format(StringDecoder.GetString(1410030000), controller);
            case ControllerKind.NRPNFine: return string.Format(StringDecoder.GetString(1410030026), controller);
            case ControllerKind.RPNCoarse: return string.Format(StringDecoder.GetString(1410030046), controller);
            case ControllerKind.RPNFine: return string.Format(StringDecoder.GetString(1410030065), controller);
            case ControllerKind.SongSelect: return StringDecoder.GetString(1410029904);
            case ControllerKind.ChannelPressure: return StringDecoder.GetString(1410029926);
            case ControllerKind.PitchBend: return StringDecoder.GetString(1410029951);
            case ControllerKind.ProgramNumber: return StringDecoder.GetString(1410065634);
            case ControllerKind.None: return StringDecoder.GetString(1410071402);
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Gives a per-kind upper bound: 31 for CCFine, 0x3fff (16383) for the four NRPN and RPN kinds,
    /// 127 for CCCoarse, and 0 for the five kinds that take no controller number. An enum value not
    /// named in the switch leaves it and gets 127.
    /// </summary>
    public static int GetMaxValue(ControllerKind kind)
    {
        switch (kind)
        {
            case ControllerKind.CCFine: return 31;
            case ControllerKind.NRPNFine:
            case ControllerKind.NRPNCoarse:
            case ControllerKind.RPNFine:
            case ControllerKind.RPNCoarse:
                return 0x3fff;
            case ControllerKind.CCCoarse: return 127;
            case ControllerKind.SongSelect:
            case ControllerKind.ChannelPressure:
            case ControllerKind.PitchBend:
            case ControllerKind.ProgramNumber:
            case ControllerKind.None:
                return 0;
        }
        return 127;
    }

    // Get min, max pair for different kinds of values
    public static void GetValueRange(ControllerKind kind, out int min, out int max)
    {
        // The defaults of 0..127 stay for CCCoarse, the coarse NRPN and RPN kinds and every other
        // unlisted kind. Fine kinds widen to 0..16383. PitchBend is signed, -8192..8191, which is
        // 16384 values.
        min = 0;
        max = 127;

        switch (kind)
        {
            case ControllerKind.CCFine:
            case ControllerKind.NRPNFine:
            case ControllerKind.RPNFine:
                max = 16383;
                break;

            case ControllerKind.PitchBend:
                min = -8192;
                max = 8191;
                break;
        }
        return;
    }

    /// <summary>
    /// Each setter assigns its field inside the call, so the value handed to SetAndNotify with its
    /// fixed id is exactly the stored one. Enum properties are cast to int for that call.
    /// </summary>
    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _channelMask; }
        set { SetAndNotify(2, _channelMask = value); }
    }

    [Json("sourceControllerKind")]
    public ControllerKind SourceControllerKind
    {
        get { return _sourceControllerKind; }
        set { SetAndNotify(71, (int)(_sourceControllerKind = value)); }
    }

    [Json("sourceController")]
    public int SourceController
    {
        get { return _sourceController; }
        set { SetAndNotify(3, _sourceController = value); }
    }

    /// <summary>
    /// This JSON key starts with a capital letter, unlike the other keys, and saved data is read
    /// and written under that exact spelling.
    /// </summary>
    [Json("TargetControllerKind")]
    public ControllerKind TargetControllerKind
    {
        get { return _targetControllerKind; }
        set { SetAndNotify(72, (int)(_targetControllerKind = value)); }
    }

    [Json("targetController")]
    public int TargetController
    {
        get { return _targetController; }
        set { SetAndNotify(4, _targetController = value); }
    }

    [Json("newChannel")]
    public int NewChannel
    {
        get { return _newChannel; }
        set { SetAndNotify(5, _newChannel = value); }
    }

    [Json("duplicate")]
    public bool Duplicate
    {
        get { return _duplicate; }
        set { SetAndNotify(6, _duplicate = value); }
    }

    /// <summary>
    /// Clamp has no field of its own. Reading it gives true only when OutOfRangeMode is Clamp.
    /// Writing it sets OutOfRangeMode to Clamp or Pass, which discards any other mode. If loaded
    /// data holds both clamp and outOfRangeMode, whichever is applied last decides the mode.
    /// </summary>
    [Json("clamp")]
    public bool Clamp
    {
        get
        {
            return OutOfRangeMode == OutOfRangeMode.Clamp;
        }
        set
        {
            OutOfRangeMode = value ? OutOfRangeMode.Clamp : OutOfRangeMode.Pass;
        }
    }

    [Json("sourceMinValue")]
    public int SourceValueMin
    {
        get { return _sourceValueMin; }
        set { SetAndNotify(7, _sourceValueMin = value); }
    }

    [Json("sourceMaxValue")]
    public int SourceValueMax
    {
        get { return _sourceValueMax; }
        set { SetAndNotify(8, _sourceValueMax = value); }
    }

    [Json("targetMinValue")]
    public int TargetValueMin
    {
        get { return _targetValueMin; }
        set { SetAndNotify(9, _targetValueMin = value); }
    }

    [Json("targetMaxValue")]
    public int TargetValueMax
    {
        get { return _targetValueMax; }
        set { SetAndNotify(10, _targetValueMax = value); }
    }

    [Json("outOfRangeMode")]
    public OutOfRangeMode OutOfRangeMode
    {
        get { return _outOfRangeMode; }
        set { SetAndNotify(84, (int)(_outOfRangeMode = value)); }
    }

    /// <summary>
    /// Runs after JSON loading and writes the fields directly, so SetAndNotify is not called. A
    /// source with kind None and a negative number, say -3, gets (ControllerKind)(-3) as its kind
    /// and -1 as its controller. The target is converted only below -1, so a None target with
    /// controller -1 stays as it is.
    /// </summary>
    void IJsonLoaded.OnJsonLoaded(IJsonReader r)
    {
        // Convert from old MIDI controller number based system
        if (_sourceControllerKind == ControllerKind.None && _sourceController < 0)
        {
            _sourceControllerKind = (ControllerKind)_sourceController;
            _sourceController = -1;
        }
        if (_targetControllerKind == ControllerKind.None && _targetController < -1)
        {
            _targetControllerKind = (ControllerKind)_targetController;
            _targetController = -1;
        }
    }
}
