using Cantabile.Core;
using Topten.JsonKit;

/// <summary>
/// MIDI filter item that transposes the notes in a key range on the channels it applies to, by
/// its own amount plus (or minus) the global transpose, optionally moving them to a new channel.
/// </summary>
sealed class ChannelMappingSettings : FilterItemBase
{
    public ChannelMappingSettings() : base(MidiFilterItemType.Transpose)
    {
        ChannelMask = 0xffff;
        KeyRangeMin = 0;
        KeyRangeMax = 127;
        NewChannel = -1;
        UseGlobalTranspose = 1;
    }

    protected override void OnInitialize()
    {
        // As KeyRangeFilter: the combined transpose is sent now and again on each global change.
        ChangeNotifier.Instance.AddChangedHandler(SendTranspose);
        SendTranspose();
        base.OnInitialize();
    }

    protected override void OnUninitialize()
    {
        ChangeNotifier.Instance.RemoveChangedHandler(SendTranspose);
        base.OnUninitialize();
    }

    void SendTranspose()
    {
        InvokeNative(32, Transpose + ChangeNotifier.Instance.GetCurrentValue() * UseGlobalTranspose);
    }

    uint _channelMask;
    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _channelMask; }
        set { SetAndNotify(PropertyIdentifier.ChannelMask, _channelMask = value); }
    }

    int _keyRangeMin;
    [Json("keyRangeMin")]
    public int KeyRangeMin
    {
        get { return _keyRangeMin; }
        set { SetAndNotify(PropertyIdentifier.KeyRangeLow, _keyRangeMin = value); }
    }

    int _keyRangeMax;
    [Json("keyRangeMax")]
    public int KeyRangeMax
    {
        get { return _keyRangeMax; }
        set { SetAndNotify(PropertyIdentifier.KeyRangeHigh, _keyRangeMax = value); }
    }

    int _transpose;
    [Json("transpose")]
    public int Transpose
    {
        get { return _transpose; }
        set
        {
            _transpose = value;
            SendTranspose();
            NotifyChanged();
        }
    }

    int _useGlobalTranspose;
    /// <summary>
    /// 1 adds the global transpose, -1 subtracts it, 0 ignores it.
    /// </summary>
    [Json("useGlobalTranspose")]
    public int UseGlobalTranspose
    {
        get { return _useGlobalTranspose; }
        set
        {
            _useGlobalTranspose = value;
            SendTranspose();
            NotifyChanged();
        }
    }

    int _newChannel;
    /// <summary>
    /// If >= 0, the channel the transposed notes are sent on.
    /// </summary>
    [Json("newChannel")]
    public int NewChannel
    {
        get { return _newChannel; }
        set { SetAndNotify(PropertyIdentifier.NewChannel, _newChannel = value); }
    }

    public override string UIText()
    {
        return string.Format("{0} {1}-{2}: {3}", FormatUnits(ChannelMask), NoteNumbers.FormatNote(KeyRangeMin), NoteNumbers.FormatNote(KeyRangeMax), IntervalFormat.FormatSignedInterval(Transpose, string.Empty));
    }
}
