/*
 * JSON-mapped settings for a filter item of type NoteToProgram: a channel mask, a note range, note
 * kinds, a base program and a banked flag. Each setter assigns its field inside the SetAndNotify
 * call, so the base class receives the new value together with that property's fixed number.
 */
using Cantabile.Core;
using Cantabile.Utils;
using Topten.JsonKit;

internal sealed class NoteToProgramFilter : FilterItemBase
{
    public NoteToProgramFilter() : base(MidiFilterItemType.NoteToProgram)
    {
        // Assigned through the property, so this default also goes through SetAndNotify; 0xffff
        // sets the low 16 bits.
        ChannelMask = 0xffff;
    }

    [Json("channelMask")]
    public uint ChannelMask
    {
        get => _channelMask;
        // The assignment expression evaluates to the new value, which is what SetAndNotify
        // receives.
        set => SetAndNotify(2, _channelMask = value);
    }
    uint _channelMask;

    [Json("minNote")]
    public int MinNote
    {
        get => _minNote;
        set => SetAndNotify(51, _minNote = value);
    }
    int _minNote;

    [Json("maxNote")]
    public int MaxNote
    {
        get => _maxNote;
        set => SetAndNotify(52, _maxNote = value);
    }
    /// <summary>
    /// Defaults to 127, and MinNote defaults to 0.
    /// </summary>
    int _maxNote = 127;

    [Json("noteKinds")]
    public NoteKinds NoteKind
    {
        get => _noteKinds;
        // The enum is cast to int for SetAndNotify.
        set => SetAndNotify(101, (int)(_noteKinds = value));
    }
    NoteKinds _noteKinds;

    [Json("baseProgram")]
    public int BaseProgram
    {
        get => _baseProgram;
        set => SetAndNotify(79, _baseProgram = value);
    }
    int _baseProgram;


    [Json("bankedProgramChange")]
    public bool BankedProgramChange
    {
        get => _bankedProgramChange;
        set => SetAndNotify(100, _bankedProgramChange = value);
    }
    bool _bankedProgramChange;

    /// <summary>
    /// Returns a localized name only for All, White and Black; any other value gives "??".
    /// </summary>
    public static string DescribeNoteKinds(NoteKinds kinds)
    {
        switch (kinds)
        {
            case NoteKinds.All:
                return Localizer.Translate("NoteKinds_All", null);
            case NoteKinds.White:
                return Localizer.Translate("NoteKinds_White", null);
            case NoteKinds.Black:
                return Localizer.Translate("NoteKinds_Black", null);
        }

        return "??";
    }
}
