/*
 * A MIDI filter item with a channel mask and a note-off conversion mode, both saved to JSON. Each
 * setter reports its change through SetAndNotify under its own id. UIText shows one translated
 * text for an empty mask, and otherwise fills a format with the mode name and the formatted mask.
 */
using Cantabile;
using Cantabile.Core;
using Topten.JsonKit;

internal sealed class NoteOffConverter2 : FilterItemBase
{
    uint _ChannelMask;
    NoteOffConversionMode _Mode;

    public NoteOffConverter2() : base(MidiFilterItemType.NoteOffConverter)
    {
        // Sets the low 16 bits through the property, so the change is reported as well.
        ChannelMask = 0xFFFF;
    }

    public override string UIText()
    {
        {
            if (_ChannelMask == 0) return Localizer.Translate(Compatibility.S__N67[0], null);
            return string.Format(Localizer.Translate(Compatibility.S__N67[1], null), GetModeName(Mode), FilterItemBase.FormatUnits(_ChannelMask));
        }
    }

    [Json("channelMask")] public uint ChannelMask
    {
        get => _ChannelMask;
        // The field is assigned inside the argument, so it already holds the new value when
        // SetAndNotify runs.
        set => SetAndNotify(2, _ChannelMask = value);
    }

    [Json("mode")] public NoteOffConversionMode Mode
    {
        get => _Mode;
        set => SetAndNotify(26, (int)(_Mode = value));
    }

    public static string GetModeName(NoteOffConversionMode mode)
    {
        switch (mode)
        {
            case NoteOffConversionMode.Velocity0ToNoteOff: return Localizer.Translate(Compatibility.S__N67[2], null);
            case NoteOffConversionMode.NoteOffToVelocity0: return Localizer.Translate(Compatibility.S__N67[3], null);
        }
        // Any mode other than the two named ones gets a fixed string that is not translated.
        return Compatibility.S__N68[0];
    }
}
