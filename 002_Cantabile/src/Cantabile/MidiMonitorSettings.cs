/*
 * Holds the MIDI monitor's filter options, serialised as JSON, and decides whether each MIDI or
 * controller event is shown. When the EnableFiltering flag is clear, every event passes. Otherwise
 * an event is tested against a channel mask, per-kind flags, and include or exclude controller
 * number ranges. The ranges are stored as NumberRangeSet objects and exposed as range strings, so
 * parsing and formatting happen whenever a property is set or read.
 */
using Topten.JsonKit;
using Cantabile.Utils;
using System;
using Cantabile.Core;

namespace Cantabile
{
    public class MidiMonitorSettings
    {
        /// <summary>
        /// Default controller ranges. These field initializers run before the constructor body, so
        /// the range sets already exist when these setters parse into them.
        /// </summary>
        public MidiMonitorSettings()
        {
            IncludeControllers = "0-127";
            ExcludeControllers = "0,32,6,38,98-101";
            IncludeFineControllers = "0-31";
            ExcludeFineControllers = "0,6";
        }

        [Json("flags")]
        public MidiMonitorFlags Flags = MidiMonitorFlags.Defaults;

        /// <summary>
        /// Bit n lets channel n through. 0xffff lets all 16 channels through and skips the channel
        /// check entirely.
        /// </summary>
        [Json("channelMask")]
        public UInt16 ChannelMask = 0xffff;

        [Json("includeControllers")]
        public string IncludeControllers
        {
            // The range string is reformatted from the parsed set, so the text read back can
            // differ from the text that was set.
            get { return _includeControllers.FormatRanges(false); }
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

        public bool DoesMatch(MidiEvent me)
        {
            if ((Flags & MidiMonitorFlags.EnableFiltering) == 0)
                return true;

            // Clock messages depend only on the MidiClockEvents flag and are never tested against
            // the channel mask.
            if (me.IsMidiClockMessage)
            {
                return (Flags & MidiMonitorFlags.MidiClockEvents) != 0;
            }


            // Channel filter
            if (ChannelMask != 0xffff && me.b1 < 0xF0)
            {
                if ((ChannelMask & (1 << me.Channel)) == 0)
                    return false;
            }


            // Status filter
            switch (me.EventKind)
            {
                case MidiEventKind.NoteOff:
                    return (Flags & MidiMonitorFlags.NoteOff) != 0;

                case MidiEventKind.NoteOn:
                    if (me.NoteVelocity == 0)
                        return (Flags & MidiMonitorFlags.NoteOff) != 0;
                    else
                        return (Flags & MidiMonitorFlags.NoteOn) != 0;

                case MidiEventKind.AfterTouch:
                    return (Flags & MidiMonitorFlags.AfterTouch) != 0;

                case MidiEventKind.CC:
                    // The include list takes precedence over the exclude list. With the default
                    // exclude set "0,32,6,38,98-101", CC 7 passes and CC 99 is rejected. With
                    // neither flag set, every CC is rejected.
                    if ((Flags & MidiMonitorFlags.IncludeControllers) != 0)
                    {
                        return _includeControllers.Contains(me.ControllerNumber);
                    }
                    else if ((Flags & MidiMonitorFlags.ExcludeControllers) != 0)
                    {
                        return !_excludeControllers.Contains(me.ControllerNumber);
                    }
                    return false;

                case MidiEventKind.ProgramChange:
                    return (Flags & MidiMonitorFlags.ProgramChange) != 0;

                case MidiEventKind.ChannelPressure:
                    return (Flags & MidiMonitorFlags.ChannelPressure) != 0;

                case MidiEventKind.PitchBend:
                    return (Flags & MidiMonitorFlags.PitchBend) != 0;

                case MidiEventKind.SysEx:
                    return (Flags & MidiMonitorFlags.SysEx) != 0;
            }

            // Kinds without their own flag pass once the channel check has succeeded.
            return true;
        }

        public bool DoesMatch(MidiControllerEvent ce)
        {
            if ((Flags & MidiMonitorFlags.EnableFiltering) == 0)
                return true;

            switch (ce.Kind)
            {
                case MidiControllerEventKind.FineController:
                    // Fine controllers follow the same rule as CCs: the include list wins over the
                    // exclude list, and with neither flag set, fine controllers are rejected.
                    if ((Flags & MidiMonitorFlags.IncludeFineControllers) != 0)
                    {
                        return _includeFineControllers.Contains(ce.Controller);
                    }
                    else if ((Flags & MidiMonitorFlags.ExcludeFineControllers) != 0)
                    {
                        return !_excludeFineControllers.Contains(ce.Controller);
                    }
                    return false;


                case MidiControllerEventKind.FineProgramChange:
                    return (Flags & MidiMonitorFlags.BankedProgramChanges) != 0;

                case MidiControllerEventKind.RPNCoarse:
                    return (Flags & MidiMonitorFlags.RPNCoarseParameters) != 0;

                case MidiControllerEventKind.RPNFine:
                    return (Flags & MidiMonitorFlags.RPNFineParameters) != 0;

                case MidiControllerEventKind.NRPNCoarse:
                    return (Flags & MidiMonitorFlags.NRPNCoarseParameters) != 0;

                case MidiControllerEventKind.NRPNFine:
                    return (Flags & MidiMonitorFlags.NRPNFineParameters) != 0;

                // Master volume and master balance share one flag.
                case MidiControllerEventKind.MasterVolume:
                case MidiControllerEventKind.MasterBalance:
                    return (Flags & MidiMonitorFlags.MasterVolumeBalance) != 0;

                // Every MMC kind and Data share the MMCEvents flag.
                case MidiControllerEventKind.MMCCommand:
                case MidiControllerEventKind.MMCCommandWithString:
                case MidiControllerEventKind.MMCResponse:
                case MidiControllerEventKind.MMCResponseWithString:
                case MidiControllerEventKind.MMCScriptKeyboard:
                case MidiControllerEventKind.MMCGPIOEcho:
                case MidiControllerEventKind.MMCControlChange:
                case MidiControllerEventKind.MMCVideoSync:
                case MidiControllerEventKind.MMCAudioPitch:
                case MidiControllerEventKind.MMCLocate:
                case MidiControllerEventKind.MMCShuttle:
                case MidiControllerEventKind.Data:
                    return (Flags & MidiMonitorFlags.MMCEvents) != 0;
            }

            // Controller event kinds not listed above always pass. The channel mask is not applied
            // to controller events.
            return true;
        }

        NumberRangeSet _includeControllers = new NumberRangeSet();
        NumberRangeSet _excludeControllers = new NumberRangeSet();
        NumberRangeSet _includeFineControllers = new NumberRangeSet();
        NumberRangeSet _excludeFineControllers = new NumberRangeSet();
    }
}
