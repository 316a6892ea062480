/*
 * Holds the settings of a MIDI filter item of the StickyNote type, each persisted under its
 * JsonKit name and reported through SetAndNotify when set. The deprecated monophonic flag is read
 * and written through MaxPolyphony, so a stored monophonic value lands in that field. UIText
 * builds the editor summary from the channel mask and the polyphony limit.
 */
using Topten.JsonKit;

sealed class StickyNoteFilter : FilterItemBase
{
    private uint _channelMask;
    [JsonAttribute("channelMask")]
    public uint ChannelMask
    {
        get => _channelMask;
        set => SetAndNotify(PropertyIdentifier.ChannelMask, _channelMask = value);
    }

    [JsonAttribute("monophonic", Deprecated = true)]
    public bool _monophonic_deprecated
    {
        // Reads true only when polyphony is exactly 1; writing true sets 1 and false sets 0.
        get => MaxPolyphony == 1;
        set => MaxPolyphony = (value ? 1 : 0);
    }

    private int _maxPolyphony = 1;
    [JsonAttribute("maxPolyphony")]
    public int MaxPolyphony
    { 
        get => _maxPolyphony; 
        set => SetAndNotify(PropertyIdentifier.MaxPolyphony, _maxPolyphony = value);
    }

    private int _maxNoteAge;
    [JsonAttribute("maxNoteAge")]
    public int MaxNoteAge
    { 
        get => _maxNoteAge; 
        set => SetAndNotify(PropertyIdentifier.MaxNoteAge, _maxNoteAge = value);
    }

    private bool _retriggerable;
    [JsonAttribute("retriggerable")]
    public bool Retriggerable
    { 
        get => _retriggerable; 
        set => SetAndNotify(PropertyIdentifier.Retriggerable, _retriggerable = value);
    }

    /// <summary>
    /// The release note and release controller both start at -1.
    /// </summary>
    private int _releaseNote = -1;
    [JsonAttribute("releaseNote")]
    public int ReleaseNote
    { 
        get => _releaseNote; 
        set => SetAndNotify(PropertyIdentifier.ReleaseNote, _releaseNote = value);
    }

    private int _releaseCC = -1;
    [JsonAttribute("releaseCC")]
    public int ReleaseCC
    { 
        get => _releaseCC; 
        set => SetAndNotify(PropertyIdentifier.ReleaseCC, _releaseCC = value);
    }

    public StickyNoteFilter() : base(Cantabile.Core.MidiFilterItemType.StickyNote)
    {
        // Starts with the low 16 bits of the mask set.
        ChannelMask = 0xffff;
    }

    public override string UIText()
    {
        if (ChannelMask == 0)
            return Localizer.Translate(Strings.PreferencesPage_MidiFilterEditor_NoChannelsSelected, null);

        var sb = new System.Text.StringBuilder();
        sb.AppendFormat(Localizer.Translate(Strings.PreferencesPage_MidiFilterEditor_StickyNote_DisplayString_Channels, null), FormatUnits(ChannelMask));
        // The polyphony clause is appended only for a positive limit, so a limit of 0 shows the
        // channels alone.
        if (MaxPolyphony > 0)
        {
            sb.AppendFormat(Localizer.Translate(Strings.PreferencesPage_MidiFilterEditor_StickyNote_DisplayString_MaxPolyphony, null), MaxPolyphony);
        }

        return sb.ToString();
    }
}
