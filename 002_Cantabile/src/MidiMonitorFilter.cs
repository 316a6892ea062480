/*
 * Decides which MIDI messages and composite MIDI events pass a monitor filter, driven by the Flags
 * bitmask, a 16-bit channel mask and four controller number sets. Each set is exposed as a string
 * property, so JSON stores the ranges as text; the getter formats the set and the setter parses
 * text into it. Both PassesFilter overloads let everything through when EnableFiltering is clear.
 * After that, each kind of message or event is tested against its own flag.
 */
using Cantabile;
using Cantabile.Core;
using Topten.JsonKit;

public sealed class MidiMonitorFilter
{
    [Json("flags")]
    public MidiMonitorFlags Flags = MidiMonitorFlags.Defaults;

    [Json("channelMask")]
    public ushort ChannelMask = 0xffff;    // All channels

    /// <summary>
    /// These sets hold the controller numbers and are reached only through the string properties
    /// below, which convert between text and ranges.
    /// </summary>
    private NumberRangeSet _includeControllers = new NumberRangeSet();
    private NumberRangeSet _excludeControllers = new NumberRangeSet();
    private NumberRangeSet _includeFineControllers = new NumberRangeSet();
    private NumberRangeSet _excludeFineControllers = new NumberRangeSet();

    /// <summary>
    /// Assigning through the properties runs Parse, so the starting texts become populated range
    /// sets.
    /// </summary>
    public MidiMonitorFilter()
    {
        IncludeControllers = StringDecoder.GetString(1409958978);
        ExcludeControllers = StringDecoder.GetString(1409958990);
        IncludeFineControllers = StringDecoder.GetString(1409959015);
        ExcludeFineControllers = StringDecoder.GetString(1409959020);
    }

    [Json("includeControllers")]
    public string IncludeControllers
    {
        get { return _includeControllers.FormatRanges(false); }
        // Parses the given text into the set. Reading the property back returns the set formatted
        // as ranges, not the exact text that was assigned.
        set { _includeControllers.Parse(value, false); }
    }

    [Json("excludeControllers")]
    public string ExcludeControllers
    {
        get { return _excludeControllers.FormatRanges(false); }
        set { _excludeControllers.Parse(value, false); }
    }

    [Json("includeFineControllers")]
    public string IncludeFineControllers
    {
        get { return _includeFineControllers.FormatRanges(false); }
        set { _includeFineControllers.Parse(value, false); }
    }

    [Json("excludeFineControllers")]
    public string ExcludeFineControllers
    {
        get { return _excludeFineControllers.FormatRanges(false); }
        set { _excludeFineControllers.Parse(value, false); }
    }

    public bool PassesFilter(MidiMessage ev)
    {
        if ((Flags & MidiMonitorFlags.EnableFiltering) == 0)
            return true;

        // Real-time messages are handled before the channel test because they carry no channel;
        // only the MidiClockEvents flag decides them.
        if (ev.IsRealTime())
            return (Flags & MidiMonitorFlags.MidiClockEvents) != 0;

        // The Status < 0xf0 test limits the channel check to channel messages. Example: with
        // ChannelMask 0x0001, a message whose GetChannel() is 2 tests 0x0001 & 0x0004, which is 0,
        // so it is rejected.
        if (ChannelMask!=0xffff && ev.Status<0xf0 && (ChannelMask & (1 << ev.GetChannel()))==0)
            return false;

        switch (ev.GetStatusKind())
        {
            case MidiStatus.NoteOff:
                return (Flags & MidiMonitorFlags.NoteOff) != 0;
            case MidiStatus.NoteOn:
                // A note-on whose second data byte is 0 acts as a note-off, so the NoteOff flag
                // decides it.
                if (ev.GetData2Value()==0)
                    return (Flags & MidiMonitorFlags.NoteOff) != 0;
                return (Flags & MidiMonitorFlags.NoteOn) != 0;
            case MidiStatus.PolyPressure:
                return (Flags & MidiMonitorFlags.AfterTouch) != 0;
            case MidiStatus.Controller:
                // The include list takes precedence: when IncludeControllers is set, the exclude
                // list is never consulted. With neither flag set, every controller message is
                // rejected.
                if ((Flags & MidiMonitorFlags.IncludeControllers) != 0)
                    return _includeControllers.Contains(ev.RequireControllerNumber());

                if ((Flags & MidiMonitorFlags.ExcludeControllers) != 0)
                    return !_excludeControllers.Contains(ev.RequireControllerNumber());

                return false;
            case MidiStatus.ProgramChange:
                return (Flags & MidiMonitorFlags.ProgramChange) != 0;
            case MidiStatus.ChannelPressure:
                return (Flags & MidiMonitorFlags.ChannelPressure) != 0;
            case MidiStatus.PitchBend:
                return (Flags & MidiMonitorFlags.PitchBend) != 0;
            case MidiStatus.SysEx:
                return (Flags & MidiMonitorFlags.SysEx) != 0;
        }

        // Status kinds not listed above pass.
        return true;
    }

    /// <summary>
    /// Unlike the message overload, this one applies no real-time or channel test; for fine
    /// controllers, the event's Value is looked up in the fine sets, with include again taking
    /// precedence.
    /// </summary>
    public bool PassesFilter(MidiCompositeEvent2 ev)
    {
        if ((Flags & MidiMonitorFlags.EnableFiltering) == 0)
            return true;

        switch (ev.Kind)
        {
            case MidiCompositeEventKind.FineController:
                if ((Flags & MidiMonitorFlags.IncludeFineControllers) != 0)
                    return _includeFineControllers.Contains(ev.Value);

                if ((Flags & MidiMonitorFlags.ExcludeFineControllers) != 0)
                    return !_excludeFineControllers.Contains(ev.Value);

                return false;
            case MidiCompositeEventKind.BankedProgramChange:
                return (Flags & MidiMonitorFlags.BankedProgramChanges) != 0;
            case MidiCompositeEventKind.RpnCoarse:
                return (Flags & MidiMonitorFlags.RPNCoarseParameters) != 0;
            case MidiCompositeEventKind.RpnFine:
                return (Flags & MidiMonitorFlags.RPNFineParameters) != 0;
            case MidiCompositeEventKind.NRpnCoarse:
                return (Flags & MidiMonitorFlags.NRPNCoarseParameters) != 0;
            case MidiCompositeEventKind.NRpnFine:
                return (Flags & MidiMonitorFlags.NRPNFineParameters) != 0;
            // Master volume and master balance share one flag.
            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
                return (Flags & MidiMonitorFlags.MasterVolumeBalance) != 0;
            // All of these MMC kinds share the single MMCEvents flag.
            case MidiCompositeEventKind.MmcStop:
            case MidiCompositeEventKind.MmcPlay:
            case MidiCompositeEventKind.MmcDeferredPlay:
            case MidiCompositeEventKind.MmcFastForward:
            case MidiCompositeEventKind.MmcRewind:
            case MidiCompositeEventKind.MmcRecordPunchIn:
            case MidiCompositeEventKind.MmcRecordPunchOut:
            case MidiCompositeEventKind.MmcRecordReady:
            case MidiCompositeEventKind.MmcPause:
            case MidiCompositeEventKind.MmcEject:
            case MidiCompositeEventKind.MmcChase:
            case MidiCompositeEventKind.MmcReset:
                return (Flags & MidiMonitorFlags.MMCEvents) != 0;

        }

        // Event kinds not listed above pass.
        return true;
    }
}
