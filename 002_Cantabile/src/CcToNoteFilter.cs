/*
 * Holds the settings of a MIDI filter item of the CCToNote type: a channel mask, controller and
 * note range strings, a velocity, a release mode and a flag for the original event, each persisted
 * under its JsonKit name. Every setter stores the value and then reports it through SetAndNotify
 * with its property identifier. UIText parses both range strings again to build the summary shown
 * in the editor.
 */
using Topten.JsonKit;

sealed class CcToNoteFilter : FilterItemBase
{
    public enum ReleaseModeKind
    {
        CCValue0,
        Immediate,
        Never
    }

    private uint _channelMask;
    [JsonAttribute("channelMask")]
    public uint ChannelMask
    {
        get => _channelMask;
        set => SetAndNotify(PropertyIdentifier.ChannelMask, _channelMask = value);
    }

    private string _controllers = string.Empty;
    [JsonAttribute("controllers")]
    public string Controllers
    {
        get => _controllers; 
        set
        {
            // Validate it properly
            var p = new NumberRangeSet();
            p.Parse(value, false);

            // Set
            _controllers = value;
            SetAndNotify(PropertyIdentifier.Controllers, p.FormatRanges(false));
        }
    }

    private string _notes;
    [JsonAttribute("notes")]
    public string Notes
    {
        get => _notes;
        set
        {
            // Validate it properly
            var p = new NumberRangeSet();
            p.Parse(value, true);

            // Set
            _notes = value;
            SetAndNotify(PropertyIdentifier.Notes, p.FormatRanges(false));
        }
    }

    private int _velocity;
    [JsonAttribute("velocity")]
    public int Velocity
    {
        get => _velocity; 
        set => SetAndNotify(PropertyIdentifier.Velocity, _velocity = value);
    }

    public ReleaseModeKind CurrentReleaseMode;
    [JsonAttribute("releaseMode")]
    public ReleaseModeKind ReleaseMode
    {
        get => CurrentReleaseMode;
        // The enum reaches SetAndNotify as its integer value.
        set => SetAndNotify(PropertyIdentifier.ReleaseMode, (int)(CurrentReleaseMode = value));
    }

    private bool _suppressOriginalEvent = true;
    [JsonAttribute("releaseOriginalEvent")]
    public bool SuppressOriginalEvent
    {
        get => _suppressOriginalEvent;
        set => SetAndNotify(PropertyIdentifier.SuppressOriginalEvent, _suppressOriginalEvent = value);
    }

    public CcToNoteFilter() : base(Cantabile.Core.MidiFilterItemType.CCToNote)
    {
        // Starts with the low 16 bits of the mask set.
        ChannelMask = 0xffff;
    }

    public override string UIText()
    {
        var notes = new NumberRangeSet();
        notes.Parse(Notes, true);

        var cc = new NumberRangeSet();
        cc.Parse(Controllers, false);


        // A zero mask and two empty sets both give the same no-channels message.
        if (ChannelMask == 0 || (cc.IsEmpty() && notes.IsEmpty()))
            return Localizer.Translate(Strings.PreferencesPage_MidiFilterEditor_NoChannelsSelected, null);

        // The summary needs equal counts in both sets; three controllers against one note, for
        // example, gives the mismatch text instead.
        if (notes.TotalCount() != cc.TotalCount())
        {
            return Localizer.Translate(Strings.PreferencesPage_MidiFilterEditor_CCToNote_DisplayStringNot, null);
        }

        var sb = new System.Text.StringBuilder();
        // The translated pattern receives controllers, then notes, then channels; notes are
        // formatted with true and controllers with false.
        sb.AppendFormat(Localizer.Translate(Strings.PreferencesPage_MidiFilterEditor_CCToNote_DisplayString, null), cc.FormatRanges(false), notes.FormatRanges(true), FormatUnits(ChannelMask));

        return sb.ToString();
    }
}
