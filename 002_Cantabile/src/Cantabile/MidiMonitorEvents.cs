/*
 * Wraps the two kinds of item that the MIDI monitor lists, raw MIDI events and interpreted
 * controller events, behind a single base class. That base class supplies the timestamp and the
 * channel, event and data text for a table row. The base class formats the time column from
 * TimeStamp and PrevTime, where PrevTime is set by the content view to the timestamp of the
 * previously shown event. Each subclass also supplies a DoesMatch overload for its own event type,
 * which the view uses to select events similar to a given one.
 */
using Cantabile.Core;
using Cantabile.Utils;
using Topten.JsonKit;
using static Cantabile.Translation;

namespace Cantabile
{
    /// <summary>
    /// A base class for monitor events...
    /// </summary>
    public abstract class MidiMonitorEventBase
    {
        /// <summary>
        /// Timestamp of the event shown before this one, or the view's base time for the first. A
        /// value of 0 means only absolute time is shown.
        /// </summary>
        public uint PrevTime;

        public abstract uint TimeStamp { get; }
        public abstract string ChannelString { get; }
        public abstract string EventString { get; }
        public abstract string DataString { get; }

        /// <summary>
        /// Returns false by default, so an event of another type never matches. Each subclass
        /// overrides only the overload for its own event type.
        /// </summary>
        public virtual bool DoesMatch(MidiEvent me) { return false; }
        public virtual bool DoesMatch(MidiControllerEvent ce) { return false; }

        /// <summary>
        /// Builds the time text in seconds with three decimals. For example, with baseTime 1000,
        /// PrevTime 3000 and TimeStamp 3500, it gives "2.500 (+0.500)". When PrevTime is 0 it gives
        /// "2.500". When PrevTime equals TimeStamp it gives an empty string, so events sharing a
        /// timestamp show a blank time. The arithmetic is unsigned, so the times must not be
        /// earlier than baseTime.
        /// </summary>
        public static string FormatTimeString(uint TimeStamp, uint PrevTime, uint baseTime)
        {
            if (PrevTime == 0)
            {
                return ((TimeStamp - baseTime) / 1000.0).ToString("N3");
            }
            else if (PrevTime == TimeStamp)
            {
                return "";
            }
            else
            {
                return string.Format("{0:N3} (+{1:N3})", (TimeStamp - baseTime) / 1000.0, (TimeStamp - PrevTime) / 1000.0);
            }
        }
        public string TimeString(uint baseTime)
        {
            return FormatTimeString(TimeStamp, PrevTime, baseTime);
        }
    }

    /// <summary>
    /// A wrapper around a MidiEvent for the monitor
    /// </summary>
    class MidiMonitorEvent : MidiMonitorEventBase
    {
        MidiEvent _me;

        public MidiMonitorEvent(MidiEvent me)
        {
            _me = me;
        }

        /// <summary>
        /// Set and cleared by the content view's note tracking. It only changes the "(Held)" suffix
        /// of a note-on.
        /// </summary>
        public bool Held { get; set; }

        public MidiEvent MidiEvent { get { return _me; } }

        /// <summary>
        /// Requires an identical status byte b1, so kind and channel must be the same. After that,
        /// CC events also need the same controller number in b2, while program change, channel
        /// pressure and pitch bend match regardless of value. All other kinds, notes included,
        /// never match.
        /// </summary>
        public override bool DoesMatch(MidiEvent me)
        {
            if (me.b1 != _me.b1)
                return false;

            switch (me.EventKind)
            {
                // For these, ignore the channel
                case MidiEventKind.CC:
                    return me.b2 == _me.b2;

                case MidiEventKind.ProgramChange:
                case MidiEventKind.ChannelPressure:
                case MidiEventKind.PitchBend:
                    return true;
            }

            return false;
        }

        public override uint TimeStamp { get { return _me.timeStamp; } }

        public override string ChannelString
        {
            get
            {
                // Status bytes whose high nibble is 0xF are system messages with no channel, so
                // they show "-". Channel messages show their channel 1-based.
                if ((_me.b1 & 0xF0) != 0xF0)
                {
                    return (_me.Channel + 1).ToString();
                }
                return "-";
            }
        }

        public override string EventString
        {
            get
            {
                switch (_me.EventKind)
                {
                    case MidiEventKind.NoteOn:
                        // A note-on with velocity 0 is shown as a note-off, which is how MIDI
                        // sends a note-off in running status.
                        if (_me.NoteVelocity == 0)
                            return T("Note Off");
                        else
                        {
                            if (Held)
                            {
                                return T("Note On (Held)");
                            }
                            else
                            {
                                return T("Note On");
                            }
                        }
                    case MidiEventKind.NoteOff:
                        return T("Note Off");
                    case MidiEventKind.AfterTouch:
                        return T("After-touch");
                    case MidiEventKind.CC:
                        // Adds the controller's name when NameOfCC has one.
                        var name = MidiEvent.NameOfCC(_me.ControllerNumber);
                        if (string.IsNullOrEmpty(name))
                            return string.Format(T("Controller {0}"), _me.ControllerNumber);
                        else
                            return string.Format(T("Controller {0} - {1}"), _me.ControllerNumber, name);
                    case MidiEventKind.ProgramChange:
                        return T("Program Change");
                    case MidiEventKind.ChannelPressure:
                        return T("Channel Pressure");
                    case MidiEventKind.PitchBend:
                        return T("Pitch Bend");
                    case MidiEventKind.SysEx:
                        return T("Sys-Ex");
                    case MidiEventKind.MTCQuarterFrame:
                        return T("MTC Quarter Frame");
                    case MidiEventKind.SongPosition:
                        return T("Song Position");
                    case MidiEventKind.SongSelect:
                        return T("Song Select");
                    case MidiEventKind.TuneRequest:
                        return T("Tune Request");
                    case MidiEventKind.SysExContinuation:
                        return T("Sys-Ex (cont)");
                    case MidiEventKind.MidiClock:
                        return T("MIDI Clock");
                    case MidiEventKind.MidiTick:
                        return T("MIDI Tick");
                    case MidiEventKind.MidiClockStart:
                        return T("MIDI Clock Start");
                    case MidiEventKind.MidiClockContinue:
                        return T("MIDI Clock Continue");
                    case MidiEventKind.MidiClockStop:
                        return T("MIDI Clock Stop");
                    case MidiEventKind.ActiveSense:
                        return T("Active Sense");
                    case MidiEventKind.Meta:
                        return T("Meta");
                }

                return string.Format("Other", _me.b1);
            }
        }

        public override string DataString
        {
            get
            {
                switch (_me.EventKind)
                {
                    case MidiEventKind.NoteOff:
                    case MidiEventKind.NoteOn:
                    case MidiEventKind.AfterTouch:
                        // Note events show the note number, its formatted musical name and the
                        // velocity.
                        return string.Format("{0} ({1}) @ {2}", _me.NoteNumber, MusicalNote.Format(_me.NoteNumber), _me.NoteVelocity);
                    case MidiEventKind.CC:
                        return string.Format("{0}", _me.ControllerValue);
                    case MidiEventKind.ProgramChange:
                        return ProgramNumber.Format(_me.ProgramNumber);
                    case MidiEventKind.ChannelPressure:
                        return string.Format("{0}", _me.b2);
                    case MidiEventKind.PitchBend:
                        return string.Format("{0}", _me.PitchBend);
                    case MidiEventKind.SongSelect:
                        return string.Format("{0}", _me.b2);
                    case MidiEventKind.SysEx:
                        // Sys-Ex
                        if (_me.data != null)
                        {
                            // Shows the byte count followed by the formatted bytes.
                            return string.Format("sysex[{0}] {1}", _me.data.Length, MidiEvent.FormatBytes(_me.data));
                        }
                        return "null";
                }

                // Kinds not listed above show their four raw bytes.
                return string.Format("{0} {1} {2} {3}", _me.b1, _me.b2, _me.b3, _me.b4);
            }
        }
    }

    /// <summary>
    /// A wrapper around a MidiControllerEvent for the monitor
    /// </summary>
    class MidiMonitorControllerEvent : MidiMonitorEventBase
    {
        /// <summary>
        /// Timestamp supplied by the caller, since the controller event carries none of its own.
        /// </summary>
        uint _timeStamp;
        MidiControllerEvent _ce;

        public MidiMonitorControllerEvent(uint timeStamp, MidiControllerEvent ce)
        {
            _timeStamp = timeStamp;
            _ce = ce;
        }

        public MidiControllerEvent MidiControllerEvent { get { return _ce; } }

        /// <summary>
        /// Requires the same kind. For the kinds that carry a controller number, the numbers must
        /// also be equal. Any other pair of the same kind matches whatever its value.
        /// </summary>
        public override bool DoesMatch(MidiControllerEvent ce)
        {
            if (_ce.Kind != ce.Kind)
                return false;

            switch (_ce.Kind)
            {
                case MidiControllerEventKind.ControlChange:
                case MidiControllerEventKind.FineController:
                case MidiControllerEventKind.RPNCoarse:
                case MidiControllerEventKind.RPNFine:
                case MidiControllerEventKind.NRPNCoarse:
                case MidiControllerEventKind.NRPNFine:
                    if (_ce.Controller != ce.Controller)
                        return false;
                    break;
            }

            return true;
        }

        public override uint TimeStamp { get { return _timeStamp; } }

        public override string ChannelString
        {
            get
            {
                // A negative channel means the event has none.
                if (_ce.Channel < 0)
                    return "-";
                switch (_ce.Kind)
                {
                    case MidiControllerEventKind.MasterVolume:
                    case MidiControllerEventKind.MasterBalance:
                    case MidiControllerEventKind.ValueReset:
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
                        // These sysex-based kinds show the channel number as stored, not plus one,
                        // and add a "(sysex)" tag.
                        return string.Format("{0} (sysex)", _ce.Channel);
                    default:
                        return string.Format("{0}", _ce.Channel + 1);
                }
            }
        }

        public override string EventString
        {
            get
            {
                // FormatControllerNumber returns "-" when the kind has no controller number, and
                // then only the kind's display string is shown.
                var name = MidiControllerEvent.FormatControllerNumber(_ce.Kind, _ce.Controller, true);
                if (name == "-")
                    return MidiControllerEvent.EventKindToDisplayString(_ce.Kind);
                else
                    return string.Format("{0} {1}", MidiControllerEvent.EventKindToDisplayString(_ce.Kind), name);
            }
        }

        public override string DataString
        {
            get
            {
                return MidiControllerEvent.FormatControllerValue(_ce.Kind, _ce.Value);
            }
        }
    }
}
