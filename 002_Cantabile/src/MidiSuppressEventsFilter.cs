/*
 * Holds the settings of a MIDI filter that suppresses events: a channel mask, event-kind flags,
 * note and controller range text with allow flags, a note-suppression mode and a MIDI clock flag.
 * JsonKit attributes map these settings to JSON keys. Setters store the value and hand it to the
 * base class's SetAndNotify with a fixed integer id. UIText reads the same fields to build a
 * readable summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;
using Cantabile;
using Cantabile.Core;

sealed class MidiSuppressEventsFilter : FilterItemBase
{
    /// <summary>
    /// Sets the low 16 bits of the channel mask and clears the event flags, the ranges and the
    /// allow flags. SuppressMidiClockEvents and the note-suppression mode keep their type defaults.
    /// </summary>
    public MidiSuppressEventsFilter() : base(MidiFilterItemType.SuppressEvents)
    {
        ChannelMask = 0xffff;
        EventMask = EventKinds.None;
        Notes = string.Empty;
        Controllers = string.Empty;
        AllowControllers = false;
        AllowNotes = false;
    }

    /// <summary>
    /// Each member is a distinct power of two, so members can be ORed together. UIText tests each
    /// one with its own bitwise AND.
    /// </summary>
    [Flags]
    public enum EventKinds
    {
        None = 0,
        Notes = 1 << 1,
        AfterTouch = 1 << 2,
        ProgramChange = 1 << 4,
        ChannelPressure = 1 << 5,
        PitchBend = 1 << 6,
        Sysex = 1 << 7,
    }

    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _channelMask; }
        set { SetAndNotify(2, _channelMask = value); }
    }
    uint _channelMask;

    [Json("eventMask")]
    public EventKinds EventMask
    {
        get { return _eventMask; }
        set
        {
            _eventMask = value;
            // The flags are passed on as their combined int, so Notes|PitchBend (2|64) is sent as
            // 66.
            SetAndNotify(56, (int)_eventMask);
        }
    }
    EventKinds _eventMask;


    [Json("allowControllers")]
    public bool AllowControllers
    {
        get { return _allowControllers; }
        set { SetAndNotify(73, _allowControllers = value); }
    }
    bool _allowControllers;

    [Json("suppressMidiClockEvents")]
    public bool SuppressMidiClockEvents
    {
        get { return _supressMidiClock; }
        set { SetAndNotify(77, _supressMidiClock = value); }
    }
    bool _supressMidiClock;

    [Json("controllers")]
    public string Controllers
    {
        get { return _controllers; }
        set
        {
            _controllers = value;
            SetAndNotify(57, _controllers);
        }
    }
    string _controllers;

    [Json("allowNotes")]
    public bool AllowNotes
    {
        get { return _allowNotes; }
        set { SetAndNotify(74, _allowNotes = value); }
    }
    bool _allowNotes;

    [Json("suppressNotesMode")]
    public string SuppressNotesMode_json
    {
        // Stored in JSON as the mode's numeric value written as text. A mode whose value is 2 is
        // written as "2".
        get { return ((int)_suppressMode).ToString(); }
        set 
        {
            int a;
            // Text that is not an integer is ignored, and the current mode stays. Any integer is
            // cast to the enum without checking that it names a member.
            if (int.TryParse(value, out a))
            {
                SetSuppressNotesMode((SuppressNotesMode)a);
            }
        }
    }

    public SuppressNotesMode GetSuppressNotesMode()
    {
        return _suppressMode;
    }

    public void SetSuppressNotesMode(SuppressNotesMode mode)
    {
        // The mode is stored first, and then its int value is passed to SetAndNotify.
        SetAndNotify(94, (int)(_suppressMode = mode));
    }

    SuppressNotesMode _suppressMode;

    [Json("notes")]
    public string Notes
    {
        get { return _notes; }
        set
        {
            // Parse runs before the field is assigned, so if it throws, the old text stays. The
            // field keeps the text as given, but the notification carries the ranges as
            // reformatted by NumberRangeSet.
            var parser = new NumberRangeSet();
            parser.Parse(value, true);
            _notes = value;
            SetAndNotify(58, parser.FormatRanges(false));
        }
    }
    string _notes;

    public override string UIText()
    {
        {
            var parts = new List<string>();

            // Stays null when the mode matches none of the three cases.
            string suppressDesc = null;
            switch (_suppressMode)
            {
                case SuppressNotesMode.NotesOnly:
                    suppressDesc = Strings.MidiFilter.SuppressEvents.MatchingBonly;
                    break;
                case SuppressNotesMode.AfterTouchOnly:
                    suppressDesc = Strings.MidiFilter.SuppressEvents.MatchingAonly;
                    break;
                case SuppressNotesMode.NotesAndAfterTouch:
                    suppressDesc = Strings.MidiFilter.SuppressEvents.MatchingBorA;
                    break;
            }

            // With no note text, a part is added only when AllowNotes is set. With note text, the
            // mode phrase, an optional ExceptFor and the raw text are formatted together.
            if (string.IsNullOrEmpty(_notes))
            {
                if (_allowNotes)
                    parts.Add(suppressDesc);
            }
            else
            {
                parts.Add(string.Format(Strings.MidiFilter.SuppressEvents.MatchingNotes, suppressDesc,
                     _allowNotes ? Strings.MidiFilter.SuppressEvents.ExceptFor : string.Empty, _notes));
            }

            // Follows the same pattern as the notes part, using AllowControllers and the
            // controller text.
            if (string.IsNullOrEmpty(_controllers))
            {
                if (_allowControllers)
                    parts.Add(Strings.MidiFilter.SuppressEvents.AllControllers);
            }
            else
            {
                parts.Add(string.Format(Strings.MidiFilter.SuppressEvents.MatchingControllers,
                     _allowControllers ? Strings.MidiFilter.SuppressEvents.ExceptFor : string.Empty, _controllers));
            }

            // Each event flag adds its own part, in declaration order.
            if ((_eventMask & EventKinds.Notes)!=0)
                parts.Add(Strings.MidiFilter.SuppressEvents.NoteEvents);

            if ((_eventMask & EventKinds.AfterTouch)!=0)
                parts.Add(Strings.MidiFilter.SuppressEvents.AfterTouchEvents);

            if ((_eventMask & EventKinds.ProgramChange) != 0)
                parts.Add(Strings.MidiFilter.SuppressEvents.ProgramChangeEvents);

            if ((_eventMask & EventKinds.ChannelPressure) != 0)
                parts.Add(Strings.MidiFilter.SuppressEvents.ChannelPressureEvents);

            if ((_eventMask & EventKinds.PitchBend) != 0)
                parts.Add(Strings.MidiFilter.SuppressEvents.PitchBendEvents);

            if ((_eventMask & EventKinds.Sysex) != 0)
                parts.Add(Strings.MidiFilter.SuppressEvents.SysExEvents);

            if (_supressMidiClock)
                parts.Add(Strings.MidiFilter.SuppressEvents.MidiClock);

            // A zero channel mask gives DescriptionNothing even when parts exist. For example,
            // EventMask Notes with ChannelMask 0 still yields DescriptionNothing.
            if (parts.Count == 0 || ChannelMask == 0)
            {
                return Strings.MidiFilter.SuppressEvents.DescriptionNothing;
            }
            else
            {
                // Joins the parts with the list separator and inserts the result into the
                // Description format.
                return string.Format(Strings.MidiFilter.SuppressEvents.Description, string.Join(Strings.MidiFilter.NewItemList.DescriptionSeparator, parts));
            }
        }
    }
}
