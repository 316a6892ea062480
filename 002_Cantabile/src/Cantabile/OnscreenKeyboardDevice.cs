/*
 * Turns MIDI traffic for the onscreen keyboard into per-channel state that scripts can query and
 * subscribe to. Messages the session sends back arrive through an input interface at
 * OnReceiveMidiEvent. That method raises MidiEventReceived, records note-on and note-off state,
 * and hands each message to a composite decoder whose callback records controllers, programs,
 * pitch bend, pressure and RPN/NRPN values. Every value lives in a ValueMap keyed by number and
 * 1-based channel. The public query methods return those live NoteValue objects or derived values
 * built over them, and derived values attach to their sources only while they have subscribers of
 * their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Core;
using Topten.JsonKit;

namespace Cantabile
{
    partial class OnscreenKeyboardDevice
    {
        /// <summary>
        /// The session whose port activation and deactivation attach and detach the keyboard's
        /// input and output devices.
        /// </summary>
        PerformanceSession _env;

        public const string DeviceId = "Onscreen Keyboard";

        Subscription _deviceIn;
        global::PluginSlot _deviceOut;
        /// <summary>
        /// Shared tracker given to every SetValue and notification, so the change notifications
        /// caused by decoding a message are bracketed by its BeginBusy and EndBusy calls.
        /// </summary>
        BusyTracker _scope;
        /// <summary>
        /// When true, each message received from the session is logged before it is decoded.
        /// </summary>
        bool _logMidiOut;

        MidiOutputNode _muxer;
        MidiEventSubscriber _decoder;

        /// <summary>
        /// The keyboard's messages go through the muxer into the session's input device of this
        /// name, and what the session sends to its output device of this name comes back through
        /// the input interface; both are attached only while the session's ports are active.
        /// </summary>
        public OnscreenKeyboardDevice(PerformanceSession env)
        {
            // The tracker and decoder are created before the devices, and the devices are only
            // attached later by StartRunning; the twelve maps start empty and fill as messages or
            // queries touch them.
            _env = env;
            _scope = new BusyTracker();
            _decoder = new MidiEventSubscriber();
            _muxer = CreateMuxer();
            _deviceIn = new Subscription(env, DeviceId, _muxer);
            _deviceOut = new global::PluginSlot(env, DeviceId, CreateInputInterface, null);

            _lowestNoteValueMap = new ValueMap();
            _noteValueMap = new ValueMap();
            _ccValueMap = new ValueMap();
            _programValueMap = new ValueMap();
            _bankedProgramValueMap = new ValueMap();
            _fineCCValueMap = new ValueMap();
            _pitchBendValueMap = new ValueMap();
            _channelPressureValueMap = new ValueMap();
            _rpnCoarseValueMap = new ValueMap();
            _rpnFineValueMap = new ValueMap();
            _nrpnCoarseValueMap = new ValueMap();
            _nrpnFineValueMap = new ValueMap();

            // Both handlers are registered here, so the devices follow the session's port state
            // for the rest of this object's life.
            env.PortsActivated.AddAction(StartRunning, 0);
            env.PortsDeactivated.AddAction(StopRunning, 0);
        }

        public MidiOutputNode Muxer { get { return _muxer; } }

        public MidiEventSender Injector
        {
            // Each read asks the muxer for a child sender, creating one if needed; messages sent
            // through it feed the muxer that _deviceIn registers with the session under DeviceId.
            get { return _muxer.GetOrCreateChild(); }
        }

        private static MidiOutputNode CreateMuxer()
        {
            // Create a new muxer
            var muxer = new MidiOutputNode();
            muxer.SetName("Onscreen Keyboard");
            // Creates the first child up front, so the muxer already has a sender before Injector
            // is first read.
            muxer.GetOrCreateChild();
            return muxer;
        }

        /// <summary>
        /// Raised with the raw message before any decoding; MidiCompositeEventReceived is raised
        /// later, after the composite value has been stored.
        /// </summary>
        public event Action<MidiMessage> MidiEventReceived;
        public event Action<MidiCompositeEvent2> MidiCompositeEventReceived;

        // Handle midi events
        private void OnReceiveMidiEvent(MidiMessage me)
        {
            // Logging and MidiEventReceived see the raw message before DecodeEvent updates the
            // maps and fires composite events.
            if (_logMidiOut)
                AppLogger.Log("[MIDIOUT] {event}", new object[] { me.ToString() });

            MidiEventReceived?.Invoke(me);

            DecodeEvent(me);
        }

        void DecodeEvent(MidiMessage me)
        {
            if (me.IsNoteOn())
            {
                // Message channels are 0-based, and adding 1 keys the maps by the 1-based channel
                // the queries validate (1 to 16); for example, note 60 on channel index 0 is
                // stored under 60 << 16 | 1.
                _noteValueMap.GetOrCreate(me.GetData1Value(), me.GetChannel() + 1).SetValue(_scope, 1);

                var ln = _lowestNoteValueMap.GetOrCreate(me.GetChannel() + 1);
                var lowest = ln.GetIntValue();
                // A value of -1 marks no recorded lowest note; otherwise a new note replaces the
                // stored one only when it is lower. Holding 64 and pressing 60 moves it to 60,
                // while pressing 67 leaves it unchanged.
                if (lowest == -1 || me.GetData1Value() < lowest)
                {
                    ln.SetValue(_scope, me.GetData1Value());
                }
            }
            else if (me.IsNoteOff())
            {
                _noteValueMap.GetOrCreate(me.GetData1Value(), me.GetChannel() + 1).SetValue(_scope, 0);

                var ln = _lowestNoteValueMap.GetOrCreate(me.GetChannel() + 1);
                var lowest = ln.GetIntValue();

                // Only releasing the current lowest note needs a rescan; FindLowestHeldNote
                // returns -1 when nothing on the channel is still held.
                if (me.GetData1Value() == lowest)
                    ln.SetValue(_scope, FindLowestHeldNote(me.GetChannel() + 1));
            }

            // Composite
            _decoder.Subscribe(me, OnMidiCompositeEvent);
        }

        /// <summary>
        /// Unpacks each key the way ValueMap packs it: n takes the low 16 bits, which hold the
        /// channel, and v takes the upper bits, which hold the note. Among nonzero entries on
        /// channel ch, the smallest note wins, so with notes 48 and 55 held on channel 2 the result
        /// is 48.
        /// </summary>
        int FindLowestHeldNote(int ch)
        {
            int result = -1;
            foreach (var ev in _noteValueMap)
            {
                if (ev.Value.GetIntValue() == 0)
                    continue;

                int n = ev.Key & 0xffff;
                int v = ev.Key >> 16;
                if (n == ch && (result == -1 || v < result))
                    result = v;
            }
            return result;
        }


        private void OnMidiCompositeEvent(MidiCompositeEvent2 ev)
        {
            // Composite events also carry a 0-based channel, so 1 is added to match the note maps
            // and the query methods.
            var c = ev.Channel + 1;
            switch (ev.Kind)
            {
                // ev.Value selects the controller or parameter number and ev.Parameter is the
                // stored value. Program, banked program, pitch bend and channel pressure have no
                // number and are stored under number 0.
                case MidiCompositeEventKind.Controller:
                    _ccValueMap.GetOrCreate(ev.Value, c).SetValue(_scope, ev.Parameter);
                    break;

                case MidiCompositeEventKind.FineController:
                    _fineCCValueMap.GetOrCreate(ev.Value, c).SetValue(_scope, ev.Parameter);
                    break;

                case MidiCompositeEventKind.ProgramChange:
                    _programValueMap.GetOrCreate(c).SetValue(_scope, ev.Parameter);
                    break;

                case MidiCompositeEventKind.BankedProgramChange:
                    _bankedProgramValueMap.GetOrCreate(c).SetValue(_scope, ev.Parameter);
                    break;

                case MidiCompositeEventKind.PitchBend:
                    _pitchBendValueMap.GetOrCreate(c).SetValue(_scope, ev.Parameter);
                    break;

                case MidiCompositeEventKind.ChannelPressure:
                    _channelPressureValueMap.GetOrCreate(c).SetValue(_scope, ev.Parameter);
                    break;

                case MidiCompositeEventKind.RpnCoarse:
                    _rpnCoarseValueMap.GetOrCreate(ev.Value, c).SetValue(_scope, ev.Parameter);
                    break;

                case MidiCompositeEventKind.RpnFine:
                    _rpnFineValueMap.GetOrCreate(ev.Value, c).SetValue(_scope, ev.Parameter);
                    break;

                case MidiCompositeEventKind.NRpnCoarse:
                    _nrpnCoarseValueMap.GetOrCreate(ev.Value, c).SetValue(_scope, ev.Parameter);
                    break;

                case MidiCompositeEventKind.NRpnFine:
                    _nrpnFineValueMap.GetOrCreate(ev.Value, c).SetValue(_scope, ev.Parameter);
                    break;
            }

            // Raised after the map is written, so a handler reading the value sees the new state;
            // kinds not listed still raise it without storing anything.
            MidiCompositeEventReceived?.Invoke(ev);
        }

        /// <summary>
        /// Feeds a message into the same maps as received ones, but without logging it or raising
        /// MidiEventReceived.
        /// </summary>
        private void OnSendMidiEvent(MidiMessage me)
        {
            // Decode it
            DecodeEvent(me);
        }

        
        /*
         * Validation Functions
         */

        void checkChannelNumber(int midiChannel)
        {
            // Query channels are 1-based, matching the +1 applied when decoding.
            if (midiChannel < 1 || midiChannel > 16)
                throw new InvalidOperationException("MIDI channel number should be between 1 and 16");
        }

        void checkPitchClass(int pitchClass)
        {
            // 0 is C through to 11 for B, the same order as the rows of _pitchClassNotes.
            if (pitchClass < 0 || pitchClass > 11)
                throw new InvalidOperationException("MIDI pitch class should be between 0 and 11");
        }

        void checkParameterNumber(int parameterNumber)
        {
            // 16383 is the largest 14-bit parameter number. 0 is accepted.
            if (parameterNumber < 0 || parameterNumber > 16383)
                throw new InvalidOperationException("MIDI parameter number should be between 0 and 16383");
        }



        /*
         * Input Device Functions
         */

        public object is_note_held(int noteNumber)
        {
            // Overloads without a channel use channel 1, as do the other single-argument queries
            // below.
            return is_note_held(noteNumber, 1);
        }

        public object is_note_held(int noteNumber, int midiChannel)
        {
            checkChannelNumber(midiChannel);

            if (noteNumber < 0 || noteNumber > 127)
                throw new InvalidOperationException("noteNumber should be between 0 and 127");

            // Returns the live entry, creating it at 0 if no message has touched that note yet, so
            // a caller can subscribe before the note is ever played.
            return _noteValueMap.GetOrCreate(noteNumber, midiChannel);
        }

        
        public object lowest_held_note()
        {
            return lowest_held_note(1);
        }

        public object lowest_held_note(int midiChannel)
        {
            checkChannelNumber(midiChannel);

            // A newly created entry reads 0 rather than -1.
            return _lowestNoteValueMap.GetOrCreate(midiChannel);
        }


        public object lowest_held_pitch_class()
        {
            return lowest_held_pitch_class(1);
        }

        public object lowest_held_pitch_class(int midiChannel)
        {
            checkChannelNumber(midiChannel);

            // Wraps the channel's lowest-note entry so that the value is the name from
            // NoteNumbers.GetName, or an empty string while the entry reads -1.
            return new LowestHeldPitchClassName(this, _lowestNoteValueMap.GetOrCreate(midiChannel));
        }

        // Return status of both of all listed notes held
        public object all_notes_held(int[] notes)
        {
            return all_notes_held(notes, 1);
        }

        public object all_notes_held(int[] notes, int midiChannel)
        {
            // A null or empty list returns null before the channel is validated.
            if (notes == null || notes.Length == 0)
                return null;

            checkChannelNumber(midiChannel);

            // The true flag makes the combined value read 1 only while every listed note is held
            // on the channel.
            return new NotesHeldValue(this, notes, midiChannel, true);
        }

        // Return status of any listed notes held
        public object any_notes_held(int[] notes)
        {
            return any_notes_held(notes, 1);
        }

        public object any_notes_held(int[] notes, int midiChannel)
        {
            if (notes == null || notes.Length == 0)
                return null;

            checkChannelNumber(midiChannel);

            // The false flag makes the combined value read 1 while at least one listed note is
            // held.
            return new NotesHeldValue(this, notes, midiChannel, false);
        }

        private int[] get_pitch_class_notes(int pitchClass)
        {
            // Rows are indexed by pitch class, so callers must pass 0 to 11; the StepRange
            // fallback builds the same series, e.g. pitch class 2 gives 2, 14, 26 … 122.
            var notes = _pitchClassNotes[pitchClass];
            if (_pitchClassNotes[pitchClass] == null)
            {
                notes = StepRange(pitchClass, 127, 12).ToArray();
            }
            return notes;
        }

        public object is_pitch_class_held(object pitchClass)
        {
            // The is_ forms pass all = true and the any_ forms pass false; this flag only matters
            // for arrays and strings naming several classes.
            return is_or_any_pitch_class_held(pitchClass, 1, true);
        }

        public object is_pitch_class_held(object pitchClass, int midiChannel)
        {
            return is_or_any_pitch_class_held(pitchClass, midiChannel, true);
        }

        public object any_pitch_class_held(object pitchClass)
        {
            return is_or_any_pitch_class_held(pitchClass, 1, false);
        }

        public object any_pitch_class_held(object pitchClass, int midiChannel)
        {
            return is_or_any_pitch_class_held(pitchClass, midiChannel, false);
        }

        public object is_or_any_pitch_class_held(object pitchClass, int midiChannel, bool all)
        {
            checkChannelNumber(midiChannel);

            if (pitchClass == null)
                throw new InvalidOperationException("Pitch class cannot be null");

            // Check pitch class array first
            if (pitchClass.GetType().IsArray)
            {
                // Any array is converted to int[] by ArrayCast.As, and each element is treated as
                // a pitch class.
                var pcs = (int[])ArrayCast.As(pitchClass, typeof(int[]));
                return new PitchClassesHeldValue(this, pcs, midiChannel, all);
            }

            // If string, parse it
            var str = pitchClass as string;
            // Strings go through ParsePitchClassString, so "C" and "CEG" both produce a
            // PitchClassesHeldValue.
            if (str != null)
                return new PitchClassesHeldValue(this, ParsePitchClassString(str), midiChannel, all);

            // Convert number
            try
            {
                // The conversion and PitchClassValue both sit inside the try, so a non-numeric
                // value and an out-of-range number such as 12 both surface as the generic
                // "Unsupported value" exception. A single number returns the any-octave value
                // directly.
                var pc = Convert.ToInt32(pitchClass);
                return this.PitchClassValue(pc, midiChannel);
            }
            catch
            {
                throw new InvalidOperationException("Unsupported value for pitch class");
            }
        }

        /// <summary>
        /// Looked up by ParsePitchClassString before parsing, keyed by the exact input string.
        /// </summary>
        Dictionary<string, int[]> _parsedPitchClasses = new Dictionary<string, int[]>();

        private int[] ParsePitchClassString(string str)
        {
            int[] parsed;
            if (_parsedPitchClasses.TryGetValue(str, out parsed))
                return parsed;

            var hs = new HashSet<int>();
            // Indexed by letter minus 'A', so A, B, C, D, E, F and G map to 9, 11, 0, 2, 4, 5 and
            // 7.
            var noteToPitchClass = new int[] { 9, 11, 0, 2, 4, 5, 7 };
            for (int i=0; i<str.Length; i++)
            {
                char ch = str[i];
                int pc;

                // Each class must begin with an uppercase letter; a leading '#', 'b', lowercase
                // letter or space throws.
                if (ch >= 'A' && ch <= 'G')
                {
                    pc = noteToPitchClass[ch - 'A'];
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Invalid pitch class '{0}' - pitch class string should only contain '#', 'b' and 'A' to 'G' characters", ch));
                }

                // Any run of '#' and 'b' after a letter shifts the class one semitone per sign,
                // wrapping at the ends: "B#" gives 0, "Cb" gives 11 and "Ebb" gives 2.
                while (i + 1 < str.Length)
                {
                    ch = str[i + 1];
                    if (ch == '#')
                    {
                        pc++;
                        if (pc > 11)
                            pc = 0;
                        i++;
                    }
                    else if (ch == 'b')
                    {
                        pc--;
                        if (pc < 0)
                            pc = 11;
                        i++;
                    }
                    else
                        break;
                }
                // The set drops duplicates, so "C#Db" yields the single class 1, and an empty
                // string yields an empty array.
                hs.Add(pc);
            }

            return hs.ToArray();
        }

        CombinedValue PitchClassValue(int pitchClass, int midiChannel)
        {
            // Guards the _pitchClassNotes index used by get_pitch_class_notes.
            if (pitchClass < 0 || pitchClass > 11)
                throw new InvalidOperationException("Pitch class should be between 0 and 11");

            // An any-octave test: pitch class 0 checks notes 0, 12 … 120 and reads 1 while any of
            // them is held on the channel.
            return new NotesHeldValue(this, this.get_pitch_class_notes(pitchClass), midiChannel, false);
        }

        public object cc(int ccNumber)
        {
            return cc(ccNumber, 1);
        }

        public object cc(int ccNumber, int midiChannel)
        {
            checkChannelNumber(midiChannel);

            // Controller numbers are 7-bit, so the range is 0 to 127.
            if (ccNumber < 0 || ccNumber > 127)
                throw new InvalidOperationException("ccNumber should be between 0 and 127");

            return _ccValueMap.GetOrCreate(ccNumber, midiChannel);
        }

        public object finecc(int ccNumber)
        {
            return finecc(ccNumber, 1);
        }

        public object finecc(int ccNumber, int midiChannel)
        {
            checkChannelNumber(midiChannel);

            if (ccNumber < 0 || ccNumber > 31)
                throw new InvalidOperationException(@"ccNumber should be between 0 and 31.

Note: For LSB of controllers 32 to 63, please use the normal cc(...) function.

e.g:  cc(32) = LSB of CC0000-07F
      cc(33) = LSB of CC0080-0FF
      cc(34) = LSB of CC0100-17F
      ... and so on...");

            // Fine values are stored by OnMidiCompositeEvent under the number the decoder reports
            // in ev.Value.
            return _fineCCValueMap.GetOrCreate(ccNumber, midiChannel);
        }

        public object program()
        {
            return program(1);
        }

        public object program(int midiChannel)
        {
            checkChannelNumber(midiChannel);

            // Program-type entries are keyed by channel alone (number 0), and a new entry reads 0.
            return _programValueMap.GetOrCreate(midiChannel);
        }

        public object bankedProgram()
        {
            return bankedProgram(1);
        }

        public object bankedProgram(int midiChannel)
        {
            checkChannelNumber(midiChannel);

            return _bankedProgramValueMap.GetOrCreate(midiChannel);
        }

        public object pitchBend()
        {
            return pitchBend(1);
        }

        public object pitchBend(int midiChannel)
        {
            checkChannelNumber(midiChannel);

            return _pitchBendValueMap.GetOrCreate(midiChannel);
        }

        public object channelPressure()
        {
            return channelPressure(1);
        }

        public object channelPressure(int midiChannel)
        {
            checkChannelNumber(midiChannel);

            return _channelPressureValueMap.GetOrCreate(midiChannel);
        }

        public object rpnCoarse(int paramNumber)
        {
            return rpnCoarse(paramNumber, 1);
        }

        public object rpnCoarse(int paramNumber, int midiChannel)
        {
            checkChannelNumber(midiChannel);
            // Parameter numbers are 14-bit, and with the channel in the low 16 bits even 16383 <<
            // 16 still fits in an int key.
            checkParameterNumber(paramNumber);

            return _rpnCoarseValueMap.GetOrCreate(paramNumber, midiChannel);
        }

        public object rpnFine(int paramNumber)
        {
            return rpnFine(paramNumber, 1);
        }

        public object rpnFine(int paramNumber, int midiChannel)
        {
            checkChannelNumber(midiChannel);
            checkParameterNumber(paramNumber);

            return _rpnFineValueMap.GetOrCreate(paramNumber, midiChannel);
        }

        public object nrpnCoarse(int paramNumber)
        {
            return nrpnCoarse(paramNumber, 1);
        }

        public object nrpnCoarse(int paramNumber, int midiChannel)
        {
            checkChannelNumber(midiChannel);
            checkParameterNumber(paramNumber);

            return _nrpnCoarseValueMap.GetOrCreate(paramNumber, midiChannel);
        }

        public object nrpnFine(int paramNumber)
        {
            return nrpnFine(paramNumber, 1);
        }

        public object nrpnFine(int paramNumber, int midiChannel)
        {
            checkChannelNumber(midiChannel);
            checkParameterNumber(paramNumber);

            return _nrpnFineValueMap.GetOrCreate(paramNumber, midiChannel);
        }


        /*
         * Implementation
         */

        ValueMap _lowestNoteValueMap;
        /// <summary>
        /// Each map holds one NoteValue per (number, channel) key. The note maps are written by
        /// DecodeEvent, the others by OnMidiCompositeEvent, and all of them are read by the
        /// queries.
        /// </summary>
        ValueMap _noteValueMap;
        ValueMap _ccValueMap;
        ValueMap _programValueMap;
        ValueMap _bankedProgramValueMap;
        ValueMap _fineCCValueMap;
        ValueMap _pitchBendValueMap;
        ValueMap _channelPressureValueMap;
        ValueMap _rpnCoarseValueMap;
        ValueMap _rpnFineValueMap;
        ValueMap _nrpnCoarseValueMap;
        ValueMap _nrpnFineValueMap;

        /// <summary>
        /// Row i lists every note from 0 to 127 whose pitch class is i. Rows 0 to 7 hold eleven
        /// notes and rows 8 to 11 hold ten, because the next octave would pass 127.
        /// </summary>
        int[][] _pitchClassNotes = new int[][]
        { 
            // C
            new int[]
            {
                0, 12, 24, 36, 48, 60, 72, 84, 96, 108, 120
            },

            // Db
            new int[]
            {
                1, 13, 25, 37, 49, 61, 73, 85, 97, 109, 121
            },

            // D
            new int[]
            {
                2, 14, 26, 38, 50, 62, 74, 86, 98, 110, 122
            },

            // Eb
            new int[]
            {
                3, 15, 27, 39, 51, 63, 75, 87, 99, 111, 123
            },

            // E
            new int[]
            {
                4, 16, 28, 40, 52, 64, 76, 88, 100, 112, 124
            },

            // F
            new int[]
            {
                5, 17, 29, 41, 53, 65, 77, 89, 101, 113, 125
            },

            // F#
            new int[]
            {
                6, 18, 30, 42, 54, 66, 78, 90, 102, 114, 126
            },

            // G
            new int[]
            {
                7, 19, 31, 43, 55, 67, 79, 91, 103, 115, 127
            },

            // Ab
            new int[]
            {
                8, 20, 32, 44, 56, 68, 80, 92, 104, 116, 
            },

            // A
            new int[]
            {
                9, 21, 33, 45, 57, 69, 81, 93, 105, 117, 
            },
            
            // Bb
            new int[]
            {
                10, 22, 34, 46, 58, 70, 82, 94, 106, 118, 
            },

            // B
            new int[]
            {
                11, 23, 35, 47, 59, 71, 83, 95, 107, 119, 
            }
        };


        /// <summary>
        /// Factory passed to _deviceOut; the forwarder it builds reads from the bound device and
        /// hands each message to OnReceiveMidiEvent.
        /// </summary>
        private RegisteredListItem CreateInputInterface(SlotBinding device)
        {
            var ii = new MessageForwarder();
            ii.SetName("Onscreen Keyboard Input");
            ii.SetSource(device);
            ii.SetCallback(OnReceiveMidiEvent);
            return ii;
        }


        private void StartRunning()
        {
            // Paired with Detach and Unload in StopRunning, which the session calls when its ports
            // deactivate.
            _deviceIn.Attach();
            _deviceOut.Load();
        }
        private void StopRunning()
        {
            _deviceIn.Detach();
            _deviceOut.Unload();
        }

        internal static IEnumerable<int> StepRange(int min, int max, int step)
        {
            // max is included, and the checked addition throws OverflowException instead of
            // wrapping; StepRange(8, 127, 12) yields 8, 20 … 116.
            for (int i = min; i <= max; i = checked(i + step))
            {
                yield return i;
            }
        }

        /*
         * Internal Implementation
         */

        private abstract class ObservedValue : ValueSource, IValueVisitor
        {
            /// <summary>
            /// Base for values computed from a single source: the result is cached, then recomputed
            /// and pushed to subscribers on each change of the source.
            /// </summary>
            protected OnscreenKeyboardDevice owner;
            protected ValueSource source;
            protected object cachedValue;
            bool _attached;

            protected abstract object ComputeValue();

            public ObservedValue(OnscreenKeyboardDevice owner, ValueSource source)
            {
                this.owner = owner;
                this.source = source;
                // ComputeValue runs from this constructor, so owner and source are assigned first;
                // a derived class can rely only on these fields at that point.
                cachedValue = ComputeValue();
            }

            [Json("ev.Value")]
            public override object Value
            {
                get { return cachedValue; }
            }

            protected override void OnSubscribed()
            {
                // Attaches to the source only when the first subscriber arrives, so an unobserved
                // wrapper adds nothing to its source's list.
                if (!_attached && HasSubscribers())
                {
                    _attached = true;
                    ((IObservableValue)source).Attach(this);
                }
                base.OnSubscribed();
            }

            protected override void OnUnsubscribed()
            {
                // Detaches only when the last subscriber leaves, undoing the attach made in
                // OnSubscribed.
                if (_attached && !HasSubscribers())
                {
                    ((IObservableValue)source).Detach(this);
                    _attached = false;
                }
                base.OnUnsubscribed();
            }

            void IValueVisitor.Visit(IObservableValue changed)
            {
                // Subscribers are notified on each source change, even when the computed value is
                // unchanged.
                cachedValue = ComputeValue();
                NotifySubscribers(owner._scope);
            }
        }

        private sealed partial class PitchClassesHeldValue : CombinedValue
        {
            // One any-octave value per pitch class; all requires every class to be held.
            public PitchClassesHeldValue(OnscreenKeyboardDevice owner, int[] pitchClasses, int midiChannel, bool all)
                : base(owner, pitchClasses.Select(x => (IntValueSource)owner.PitchClassValue(x, midiChannel)).ToArray(), all)
            {
            }
        }

        /// <summary>
        /// Base of every observable value: its visitor list is created on the first Attach, and
        /// each visitor is called back through NotifySubscribers.
        /// </summary>
        private abstract class ValueSource : IObservableValue
        {
            List<IValueVisitor> _subscribers;

            public abstract object Value
            {
                get;
            }

            protected bool HasSubscribers()
            {
                return _subscribers.Count > 0;
            }

            protected virtual void OnSubscribed()
            {
            }

            protected virtual void OnUnsubscribed()
            {
            }

            void IObservableValue.Attach(IValueVisitor visitor)
            {
                if (_subscribers == null)
                    _subscribers = new List<IValueVisitor>();
                _subscribers.Add(visitor);
                // Runs after the visitor is added, so overrides see the new count when deciding
                // whether to attach upstream.
                OnSubscribed();
            }

            void IObservableValue.Detach(IValueVisitor visitor)
            {
                if (_subscribers != null)
                    _subscribers.Remove(visitor);
                // Runs after removal, so overrides see the remaining count; removing a visitor
                // that is not in the list leaves it unchanged.
                OnUnsubscribed();
            }

            protected void NotifySubscribers(BusyTracker scope)
            {
                if (_subscribers != null)
                {
                    scope.BeginBusy();
                    // Iterating from the end means a visitor that detaches itself during Visit
                    // does not cause the next one to be skipped.
                    for (int i = _subscribers.Count - 1; i >= 0; i--)
                    {
                        _subscribers[i].Visit(this);
                    }
                    scope.EndBusy();
                }
            }
        }

        private sealed class LowestHeldPitchClassName : ObservedValue
        {
            public LowestHeldPitchClassName(OnscreenKeyboardDevice owner, IntValueSource source) : base(owner, source)
            {
            }

            protected override object ComputeValue()
            {
                // -1 is the no-note marker written by FindLowestHeldNote, shown here as an empty
                // string.
                if ((int)source.Value == -1)
                    return string.Empty;

                return NoteNumbers.GetName((int)source.Value);
            }
        }

        private abstract class IntValueSource : ValueSource
        {
            /// <summary>
            /// Lets CombinedValue read its sources as plain ints instead of unboxing Value.
            /// </summary>
            public abstract int GetIntValue();
        }

        private sealed partial class NotesHeldValue : CombinedValue
        {
            // One held value per note; all requires every note to be held.
            public NotesHeldValue(OnscreenKeyboardDevice owner, int[] notes, int midiChannel, bool all)
                : base(owner, notes.Select(x => (IntValueSource)owner._noteValueMap.GetOrCreate(x, midiChannel)).ToArray(), all)
            {
            }
        }

        /// <summary>
        /// Collapses several int sources into 1 or 0: with requireAll it reads 1 only when every
        /// source is nonzero, otherwise it reads 1 when any source is nonzero.
        /// </summary>
        private abstract class CombinedValue : IntValueSource, IValueVisitor
        {
            protected OnscreenKeyboardDevice owner;
            protected IntValueSource[] sources;
            protected int currentValue;
            protected bool requireAll;
            bool _attached;

            public CombinedValue(OnscreenKeyboardDevice owner, IntValueSource[] sources, bool requireAll)
            {
                this.requireAll = requireAll;
                this.owner = owner;
                this.sources = sources;
                currentValue = Evaluate();
            }

            [Json("ev.Value")]
            public override object Value
            {
                get { return currentValue; }
            }

            public override int GetIntValue()
            {
                return currentValue;
            }

            int Evaluate()
            {
                // With empty sources this gives 1 when requireAll is set and 0 otherwise. For all
                // of {60, 64}, with 60 held and 64 not, it returns 0 at the first zero.
                if (requireAll)
                {
                    for (int i = 0; i < sources.Length; i++)
                    {
                        if (sources[i].GetIntValue() == 0)
                            return 0;
                    }
                    return 1;
                }

                for (int i = 0; i < sources.Length; i++)
                {
                    if (sources[i].GetIntValue() != 0)
                        return 1;
                }
                return 0;
            }

            protected override void OnSubscribed()
            {
                // Subscribes to every source once the first subscriber of its own arrives, and
                // releases them all when the last one leaves.
                if (!_attached && HasSubscribers())
                {
                    _attached = true;
                    for (int i = 0; i < sources.Length; i++)
                    {
                        ((IObservableValue)sources[i]).Attach(this);
                    }
                }
                base.OnSubscribed();
            }

            protected override void OnUnsubscribed()
            {
                if (_attached && !HasSubscribers())
                {
                    for (int i = 0; i < sources.Length; i++)
                    {
                        ((IObservableValue)sources[i]).Detach(this);
                    }
                    _attached = false;
                }
                base.OnUnsubscribed();
            }

            void IValueVisitor.Visit(IObservableValue changed)
            {
                // Notifies only when the combined result flips, so pressing a second note of an
                // any-set that already reads 1 stays silent.
                int oldValue = currentValue;
                currentValue = Evaluate();
                if (currentValue != oldValue)
                    NotifySubscribers(owner._scope);
            }
        }

        /// <summary>
        /// Leaf value holding one int; ValueMap creates each one at 0.
        /// </summary>
        private sealed class NoteValue : IntValueSource
        {
            int _value;

            public NoteValue(int value)
            {
                _value = value;
            }

            public void SetValue(BusyTracker scope, int value)
            {
                // Equal values are ignored, so a repeated note-on sends no notification; a null
                // scope updates the value without notifying.
                if (_value != value)
                {
                    _value = value;
                    if (scope != null)
                        NotifySubscribers(scope);
                }
            }

            public override int GetIntValue()
            {
                return _value;
            }

            [Json("ev.Value")]
            public override object Value
            {
                get { return _value; }
            }
        }

        /// <summary>
        /// Packs each key as number &lt;&lt; 16 | channel, so CC 7 on channel 3 becomes 7 × 65536 +
        /// 3 = 458755.
        /// </summary>
        private sealed class ValueMap : Dictionary<int, NoteValue>
        {
            public NoteValue GetOrCreate(int channel)
            {
                // Channel-only values share number 0.
                return GetOrCreate(0, channel);
            }

            public NoteValue GetOrCreate(int number, int channel)
            {
                int key = number << 16 | channel;
                NoteValue value;
                if (!TryGetValue(key, out value))
                {
                    value = new NoteValue(0);
                    this[key] = value;
                }
                return value;
            }

            /// <summary>
            /// Reads without creating an entry, unlike GetOrCreate, and returns 0 for untouched
            /// keys.
            /// </summary>
            public int GetValueOrZero(int number, int channel)
            {
                int key = number << 16 | channel;
                NoteValue value;
                if (!TryGetValue(key, out value))
                    return 0;
                return value.GetIntValue();
            }
        }
    }
}
