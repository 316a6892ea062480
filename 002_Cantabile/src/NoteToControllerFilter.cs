/*
 * Settings for a filter item constructed with the NoteAsController type. Each setting is kept in a
 * field, serialized under its JSON key, and passed to SetAndNotify with a fixed number per
 * property. Mode is sent as its int value.
 */
using Topten.JsonKit;
using Cantabile.Core;

internal sealed class NoteToControllerFilter : FilterItemBase
{
    /// <summary>
    /// Defaults: a mask with the low 16 bits set, notes 48 to 72, values 0 to 127, controller 0,
    /// and -1 for the modifier controller and the target channel. Each assignment goes through its
    /// property setter, so each default is also sent through SetAndNotify.
    /// </summary>
    public NoteToControllerFilter() : base(MidiFilterItemType.NoteAsController)
    {
        ChannelMask = 0xFFFF;
        Mode = NoteMode.Variable;
        ModifierController = -1;
        NoteMin = 48;
        NoteMax = 72;
        TargetController = 0;
        TargetChannel = -1;
        MaxValue = 127;
        MinValue = 0;
    }

    uint _channelMask;
    NoteMode _mode;
    int _modifierController;
    int _noteMin;
    int _noteMax;
    int _targetController;
    int _targetChannel;
    int _minValue;
    int _maxValue;

    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _channelMask; }
        // Each setter assigns the field inside the call, so the stored value and the value sent
        // always match. No setter checks ranges or keeps NoteMin below NoteMax.
        set { SetAndNotify(2, _channelMask = value); }
    }

    [Json("mode")]
    public NoteMode Mode
    {
        get { return _mode; }
        set { SetAndNotify(26, (int)(_mode = value)); }
    }

    [Json("modifierController")]
    public int ModifierController
    {
        get { return _modifierController; }
        set { SetAndNotify(50, _modifierController = value); }
    }

    [Json("noteMin")]
    public int NoteMin
    {
        get { return _noteMin; }
        set { SetAndNotify(51, _noteMin = value); }
    }

    [Json("noteMax")]
    public int NoteMax
    {
        get { return _noteMax; }
        set { SetAndNotify(52, _noteMax = value); }
    }

    [Json("targetController")]
    public int TargetController
    {
        get { return _targetController; }
        set { SetAndNotify(4, _targetController = value); }
    }

    [Json("targetChannel")]
    public int TargetChannel
    {
        get { return _targetChannel; }
        set { SetAndNotify(53, _targetChannel = value); }
    }

    [Json("minValue")]
    public int MinValue
    {
        get { return _minValue; }
        set { SetAndNotify(54, _minValue = value); }
    }

    [Json("maxValue")]
    public int MaxValue
    {
        get { return _maxValue; }
        set { SetAndNotify(55, _maxValue = value); }
    }

    /// <summary>
    /// The member values are fixed explicitly because Mode is sent to SetAndNotify as an int.
    /// </summary>
    public enum NoteMode
    {
        Variable = 0,
        Buttons = 1,
    }
}
