/*
 * Stores a program-map MIDI filter item's JSON-serialized settings: channel mask, source and
 * target program, and target channel, each setter reporting through SetAndNotify.
 */
using Topten.JsonKit;

sealed class ProgramChangeSettings : FilterItemBase
{
    public ProgramChangeSettings() : base(Cantabile.Core.MidiFilterItemType.ProgramMap)
    {
        // These go through the setters, so SetAndNotify already runs during construction.
        ChannelMask = 1;
        SourceProgram = 0;
        TargetProgram = 0;
    }

    uint _channelMask;

    [Json("channelMask")]
    public uint ChannelMask
    {
        get => _channelMask;
        // The field is assigned inside the argument, so SetAndNotify receives the value already
        // stored.
        set => SetAndNotify(2, _channelMask = value);
    }

    int _sourceProgram;

    [Json("sourceProgram")]
    public int SourceProgram
    {
        get => _sourceProgram;
        set => SetAndNotify(78, _sourceProgram = value);
    }


    int _targetProgram;

    [Json("targetProgram")]
    public int TargetProgram
    {
        get => _targetProgram;
        set => SetAndNotify(79, _targetProgram = value);
    }

    /// <summary>
    /// This -1 default is set on the field, not through the setter, so it triggers no SetAndNotify
    /// call.
    /// </summary>
    int _targetChannel = -1;

    [Json("targetChannel")]
    public int TargetChannel
    {
        get => _targetChannel;
        set => SetAndNotify(53, _targetChannel = value);

    }
}
