using Cantabile.Core;
using Topten.JsonKit;

/// <summary>
/// MIDI filter that filters out notes and note related controller messages 
/// outside a specified range and optionally transposes notes up or down
/// </summary>
sealed class KeyRangeFilter : FilterItemBase
{
    /// <summary>
    /// Defaults cover all 16 channels (0xffff) and notes 60 to 84, and keep each message on its own
    /// channel (NewChannel -1).
    /// </summary>
    public KeyRangeFilter()
        : base(MidiFilterItemType.KeyRange)
    {
        ChannelMask = 0xffff;
        KeyRangeLow = 60;
        KeyRangeHigh = 84;
        NewChannel = -1;
        Transpose = 0;
        NotesOnly = false;
        SuppressOutOfRangeNotes = true;
        PassthroughOriginalEvent = false;
    }

    protected override void OnInitialize()
    {
        // Subscribe first, then push the combined transpose once, so the filter starts with the
        // current global value and not only after the next change.
        ChangeNotifier.Instance.AddChangedHandler(OnUbiquitousSettingsConductorPropertyChanged);
        OnUbiquitousSettingsConductorPropertyChanged();
        base.OnInitialize();
    }

    protected override void OnUninitialize()
    {
        // Must stay paired with OnInitialize, or the notifier keeps this filter alive and keeps
        // calling it after deactivation.
        ChangeNotifier.Instance.RemoveChangedHandler(OnUbiquitousSettingsConductorPropertyChanged);
        base.OnUninitialize();
    }

    private void OnUbiquitousSettingsConductorPropertyChanged()
    {
        // Parameter 32 carries the effective transpose. UseGlobalTranspose works as a multiplier:
        // 1 adds the global value, -1 subtracts it, 0 ignores it. For example, Transpose 2 with a
        // global value of 5 and -1 sends -3.
        InvokeNative(
            32,
            Transpose + ChangeNotifier.Instance.GetCurrentValue() * UseGlobalTranspose
        );
    }

    uint _ChannelMask;
    /// <summary>
    /// The MIDI channels this filter applies to expressed as a bit mask (ie: 1 = channel 1, 3 = channels 1 & 2, etc...)
    /// </summary>
    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _ChannelMask; }
        set { SetAndNotify(2, _ChannelMask = value); }
    }

    int _KeyRangeLow;
    /// <summary>
    /// The lowest note
    /// </summary>
    [Json("keyRangeLow")]
    public int KeyRangeLow
    {
        get { return _KeyRangeLow; }
        set { SetAndNotify(39, _KeyRangeLow = value); }
    }

    int _KeyRangeHigh;
    /// <summary>
    /// The highest note
    /// </summary>
    [Json("keyRangeHigh")]
    public int KeyRangeHigh
    {
        get { return _KeyRangeHigh; }
        set { SetAndNotify(40, _KeyRangeHigh = value); }
    }

    int _NewChannel;
    /// <summary>
    /// If >=0, sets the new channel to send matched MIDI messages on.
    /// </summary>
    [Json("newChannel")]
    public int NewChannel
    {
        get { return _NewChannel; }
        set { SetAndNotify(5, _NewChannel = value); }
    }

    int _Transpose;
    /// <summary>
    /// The amount to transpose any note related controller message data bytes.
    /// </summary>
    [Json("transpose")]
    public int Transpose
    {
        get { return _Transpose; }
        set
        {
            // This does not go through SetProperty, because the value sent is the combined
            // transpose and not the raw field.
            _Transpose = value;
            OnUbiquitousSettingsConductorPropertyChanged();
            NotifyChanged();
        }
    }

    int _UseGlobalTranspose;
    [Json("useGlobalTranspose")]
    public int UseGlobalTranspose
    {
        get { return _UseGlobalTranspose; }
        set
        {
            // Changing the multiplier must also resend the combined transpose, just as Transpose
            // does.
            _UseGlobalTranspose = value;
            OnUbiquitousSettingsConductorPropertyChanged();
            NotifyChanged();
        }
    }

    bool _NotesOnly;
    /// <summary>
    /// If true, this filter will apply only to note on/off commands (ie: controllers and patch changes will pass through unchanged)
    /// </summary>
    [Json("notesOnly")]
    public bool NotesOnly
    {
        get { return _NotesOnly; }
        set { SetAndNotify(38, _NotesOnly = value); }
    }

    bool _SuppressOutOfRangeNotes;
    /// <summary>
    /// If true, this filter will suppress note events that fall outside the configured range.  Otherwise
    /// out of range notes will pass through to the output unaltered.
    /// </summary>
    [Json("suppressOutOfRangeNotes")]
    public bool SuppressOutOfRangeNotes
    {
        get { return _SuppressOutOfRangeNotes; }
        set { SetAndNotify(41, _SuppressOutOfRangeNotes = value); }
    }

    bool _PassthroughOriginalEvent;
    /// <summary>
    /// If true, this filter will pass the original unaltered event through to the output in addition to any transposed
    /// copy of the event.  This allows setting up MIDI layers that respond to only a that part of the key-board or
    /// which have different pitch shifting per layer.
    /// </summary>
    [Json("passthroughOriginalEvent")]
    public bool PassthroughOriginalEvent
    {
        get { return _PassthroughOriginalEvent; }
        set { SetAndNotify(42, _PassthroughOriginalEvent = value); }
    }

    public override string UIText()
    {
        {
            // A zero mask matches no channel, so only the bare title is shown.
            if (ChannelMask == 0)
                return R._keyRange;

            var sb = new System.Text.StringBuilder();
            sb.AppendFormat(R._keyRangeN2n3nc4, NoteNumbers.FormatNote(KeyRangeLow), NoteNumbers.FormatNote(KeyRangeHigh), FormatUnits(ChannelMask));

            if (Transpose != 0)
                sb.AppendFormat(R.__transposeByN1, IntervalFormat.FormatSignedInterval(Transpose, string.Empty));

            // Only 1 and -1 are described. Any other value adds no text here, although it still
            // scales the global value in the sum.
            if (UseGlobalTranspose == 1)
                sb.Append(R._GlobalTranspose_);
            else if (UseGlobalTranspose == -1)
                sb.Append(R.__subtractGlobalTranspose_);

            if (NotesOnly)
                sb.Append(R._notesOnly);

            if (SuppressOutOfRangeNotes)
                sb.Append(R._deleteOutOfRangeNotes);

            if (PassthroughOriginalEvent)
                sb.Append(R._passthroughOriginalEvents);

            // The new channel is omitted when it just repeats the single input channel. For
            // example, NewChannel 0 with mask 1 changes nothing.
            if (NewChannel >= 0 && (1 << NewChannel) != ChannelMask)
                sb.AppendFormat(R._NewChannelC1, NewChannel + 1);

            return sb.ToString();
        }
    }
}
