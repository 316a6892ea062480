/*
 * A MIDI note-routing filter item that keeps a list of note map entries and two suppression flags,
 * and mirrors them to the native side through numbered InvokeNative and SetAndNotify calls.
 * Assigning Entries resends the whole table: call 102 first, then one call 103 for each note range
 * of each entry, then call 104. The flags are sent on assignment with codes 105 and 106.
 */
using System.Collections.Generic;
using Cantabile.Core;
using Topten.JsonKit;

internal sealed class NoteMapFilter2 : FilterItemBase
{
    private List<NoteMapFilter2.NoteMapEntry> _entries = new List<NoteMapFilter2.NoteMapEntry>();
    private bool _suppressMappedNotes = true;
    private bool _suppressUnmappedNotes = true;

    public NoteMapFilter2() : base(MidiFilterItemType.NoteRouter)
    {
    }

    public override string UIText()
    {
        { return Localizer.Translate(StringDecoder.GetString(1410025240), null); }
    }

    [Json("entries")]
    public List<NoteMapFilter2.NoteMapEntry> Entries
    {
        get { return _entries; }
        set
        {
            // The list is kept by reference, and only this setter sends the table, so any in-place
            // edits to the list reach the native side only on the next assignment.
            _entries = value;

            InvokeNative(102);
            foreach (var entry in _entries)
            {
                foreach (var range in entry.Notes.GetRanges())
                {
                    // Bits 0-6 hold the start note, bits 8-14 the end note, bits 16-23 the
                    // channel, bits 24-31 the target channel, and bit 7 the stop flag. For start
                    // 60, end 72, channel 1, target 2 and no stop flag, the result is 0x0201483C.
                    uint packed = (uint)((range.Start & 0x7F)
                        | ((range.End & 0x7F) << 8)
                        | ((sbyte)range.Channel << 16)
                        | ((sbyte)entry.TargetChannel << 24)
                        | (entry.StopFlag ? 0x80 : 0));
                    InvokeNative(103, packed);
                }
            }
            InvokeNative(104);
        }
    }

    [Json("suppressMappedNotes")]
    public bool SuppressMappedNotes
    {
        get { return _suppressMappedNotes; }
        // Stores the value first, then passes that same value with code 105.
        set { SetAndNotify(105, _suppressMappedNotes = value); }
    }

    [Json("suppressUnmappedNotes")]
    public bool SuppressUnmappedNotes
    {
        get { return _suppressUnmappedNotes; }
        set { SetAndNotify(106, _suppressUnmappedNotes = value); }
    }

    public sealed class NoteMapEntry
    {
        [Json("stopFlag")]
        public bool StopFlag;

        public ChannelRangeSet Notes = new ChannelRangeSet();

        [Json("targetChannel")]
        public int TargetChannel = -1;

        [Json("notes")]
        private string jsonNotes
        {
            get { return Notes.Format(); }
            set { Notes.Parse(value); }
        }
    }
}
