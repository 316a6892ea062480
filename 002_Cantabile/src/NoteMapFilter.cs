/*
 * Keeps a table of 128 entries that maps each incoming note to an array of target values, along
 * with a channel mask. The table is stored as JSON under a current key and an older byte-array
 * key. Each change to an entry goes through SetNoteTargets, which pushes the entry to native code
 * and then raises a change notification.
 */
using Topten.JsonKit;

// Maps each incoming note to one or more target notes or channels
sealed class NoteMapFilter : FilterItemBase
{
    private uint _channelMask;
    private int[][] _noteMap = new int[128][];

    public NoteMapFilter() : base(Cantabile.Core.MidiFilterItemType.NoteMap)
    {
        ChannelMask = 1u;
        // By default every note maps only to itself, so note 60 maps to { 60 }.
        for (int i = 0; i < 128; i++)
        {
            _noteMap[i] = new int[] { i };
        }
    }

    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _channelMask; }
        set { SetAndNotify(2, _channelMask = value); }
    }

    [Json("noteMap", Deprecated = true)]
    private byte[] _noteMapDeprecated
    {
        set
        {
            for (int i = 0; i < value.Length; i++)
            {
                // Each byte of the older format becomes a single-target entry. The index is cast
                // to byte, so an array longer than 256 wraps onto the first notes.
                SetNoteTargets((byte)i, new int[] { value[i] });
            }
        }
    }

    [Json("noteMap2")]
    public int[][] NoteMap
    {
        get { return _noteMap; }
        set
        {
            for (int i = 0; i < value.Length; i++)
            {
                SetNoteTargets((byte)i, value[i]);
            }
        }
    }

    public int[] GetNoteTargets(byte note)
    {
        return _noteMap[note];
    }

    public void SetNoteTargets(byte note, int[] targets)
    {
        _noteMap[note] = targets;
        InvokeNative(70, note);
        for (int i = 0; i < targets.Length; i++)
        {
            // Targets below 128 are absolute notes. Any other target is handled as an offset from
            // 1000, so note 60 with target 1002 sends 60 + 1002 - 1000 = 62.
            if (targets[i] < 128)
                InvokeNative(82, targets[i]);
            else
                InvokeNative(82, note + targets[i] - 1000);
        }
        NotifyChanged();
    }

    public override string UIText()
    {
        {
            // A mask of zero gets its own text and never reaches FormatUnits.
            if (_channelMask == 0)
                return Localizer.Translate(StringDecoder.GetString(1410038982), null);
            return string.Format(Localizer.Translate(StringDecoder.GetString(1410039009), null), FormatUnits(_channelMask));
        }
    }
}
