/*
 * Defines the string ids of transport, navigation, preset, recording, tempo and countdown
 * commands, and pairs each with a translated display name in CommandMap. The constants let callers
 * name a command without retyping its string, while CantabileCommandAuth disables many of the same
 * strings by literal. Every constant declared here has an entry in CommandMap.
 */
using System.Collections.Generic;
using static Cantabile.Translation;

namespace Cantabile
{
    public static class ControlCommands
    {
        /// <summary>
        /// Every id has the form control.name, or control.countdown.name for the countdown timer,
        /// and matches the literals used in CantabileCommandAuth.
        /// </summary>
        public const string Play = "control.play";
        public const string Pause = "control.pause";
        public const string Stop = "control.stop";
        public const string TogglePlayStop = "control.togglePlayStop";
        public const string TogglePlayPause = "control.togglePlayPause";

        /// <summary>
        /// Constant names end in Delayed but their strings do not: FirstStateDelayed is
        /// "control.firstState". Only the instant form carries a suffix, as in
        /// "control.firstStateInstant".
        /// </summary>
        public const string FirstStateDelayed = "control.firstState";
        public const string FirstStateInstant = "control.firstStateInstant";
        public const string LastStateDelayed = "control.lastState";
        public const string LastStateInstant = "control.lastStateInstant";
        public const string NextStateDelayed = "control.nextState";
        public const string NextStateInstant = "control.nextStateInstant";
        public const string PreviousStateDelayed = "control.previousState";
        public const string PreviousStateInstant = "control.previousStateInstant";

        public const string FirstSongDelayed = "control.firstSong";
        public const string FirstSongInstant = "control.firstSongInstant";
        public const string LastSongDelayed = "control.lastSong";
        public const string LastSongInstant = "control.lastSongInstant";
        public const string NextSongDelayed = "control.nextSong";
        public const string NextSongInstant = "control.nextSongInstant";
        public const string PreviousSongDelayed = "control.previousSong";
        public const string PreviousSongInstant = "control.previousSongInstant";

        /// <summary>
        /// The strings put Song first, as in control.nextSongOrPart, while the display names put
        /// Part first, as in "Next Part or Song".
        /// </summary>
        public const string NextSongOrPartDelayed = "control.nextSongOrPart";
        public const string PreviousSongOrPartDelayed = "control.previousSongOrPart";
        public const string NextSongOrPartInstant = "control.nextSongOrPartInstant";
        public const string PreviousSongOrPartInstant = "control.previousSongOrPartInstant";

        public const string FirstSongPartDelayed = "control.firstSongPart";
        public const string FirstSongPartInstant = "control.firstSongPartInstant";
        public const string LastSongPartDelayed = "control.lastSongPart";
        public const string LastSongPartInstant = "control.lastSongPartInstant";
        public const string NextSongPartDelayed = "control.nextSongPart";
        public const string NextSongPartInstant = "control.nextSongPartInstant";
        /// <summary>
        /// PreviousSongPartInstant is declared before its delayed twin, unlike the other groups;
        /// declaration order has no effect, since each is a separate constant.
        /// </summary>
        public const string PreviousSongPartInstant = "control.previousSongPartInstant";
        public const string PreviousSongPartDelayed = "control.previousSongPart";

        public const string LoadSelectedSong = "control.loadSelectedSong";

        /// <summary>
        /// Preset navigation ids are not gated by any feature in CantabileCommandAuth.
        /// </summary>
        public const string FirstPreset = "control.firstPreset";
        public const string NextPreset = "control.nextPreset";
        public const string PreviousPreset = "control.previousPreset";
        public const string LastPreset = "control.lastPreset";

        /// <summary>
        /// Gated by the Timeline feature in CantabileCommandAuth.
        /// </summary>
        public const string SelectMasterTransport = "control.selectMasterTransport";

        /// <summary>
        /// Only ToggleRecording and ToggleAutoRecord are gated in CantabileCommandAuth; the start,
        /// stop, enable and disable ids here are not listed there.
        /// </summary>
        public const string StartRecording = "control.startRecording";
        public const string StopRecording = "control.stopRecording";
        public const string ToggleRecording = "control.toggleRecord";
        public const string EnableAutoRecord = "control.enableAutoRecord";
        public const string DisableAutoRecord = "control.disableAutoRecord";
        public const string ToggleAutoRecord = "control.toggleAutoRecord";

        public const string TransposeUp = "control.transposeUp";
        public const string TransposeDown = "control.transposeDown";

        public const string ToggleMetronomeMeasureSound = "control.toggleMetronomeMeasureSound";
        public const string TapTempo = "control.tapTempo";
        public const string FlashTempo = "control.flashTempo";
        public const string FlashTempoWhenStopped = "control.flashTempoWhenStopped";
        public const string TapTempoSettings = "control.tapTempoSettings";

        /// <summary>
        /// Countdown ids have an extra dotted level, such as "control.countdown.start", and all
        /// five are gated by the CountdownTimer feature.
        /// </summary>
        public const string CountdownTimerShow = "control.countdown.show";
        public const string CountdownTimerStart = "control.countdown.start";
        public const string CountdownTimerRestart = "control.countdown.restart";
        public const string CountdownTimerStop = "control.countdown.stop";
        public const string CountdownTimerPause = "control.countdown.pause";

        /// <summary>
        /// Built once, when the class is first used, so each T call runs then and the display names
        /// hold the translation in effect at that moment; a later language change does not alter
        /// them. A repeated key in this initializer would make Dictionary.Add throw during type
        /// initialization and leave the class unusable. Lookups use the default ordinal comparer,
        /// so keys must match in case exactly.
        /// </summary>
        public static Dictionary<string, string> CommandMap = new Dictionary<string, string>() 
        {
            { Play, T("Play") },
            { Pause, T("Pause") },
            { Stop, T("Stop") },
            { TogglePlayStop, T("Toggle Play/Stop") },
            { TogglePlayPause, T("Toggle Play/Pause") },

            { FirstStateDelayed, T("First State (Delayed)") },
            { FirstStateInstant, T("First State (Instant)") },
            { LastStateDelayed, T("Last State (Delayed)") },
            { LastStateInstant, T("Last State (Instant)") },
            { NextStateDelayed, T("Next State (Delayed)") },
            { NextStateInstant, T("Next State (Instant)") },
            { PreviousStateDelayed, T("Previous State (Delayed)") },
            { PreviousStateInstant, T("Previous State (Instant)") },

            { FirstSongDelayed, T("First Song (Delayed)") },
            { FirstSongInstant, T("First Song (Instant)") },
            { LastSongDelayed, T("Last Song (Delayed)") },
            { LastSongInstant, T("Last Song (Instant)") },
            { NextSongDelayed, T("Next Song (Delayed)") },
            { NextSongInstant, T("Next Song (Instant)") },
            { PreviousSongDelayed, T("Previous Song (Delayed)") },
            { PreviousSongInstant, T("Previous Song (Instant)") },

            { NextSongOrPartDelayed, T("Next Part or Song (Delayed)") },
            { NextSongOrPartInstant, T("Next Part or Song (Instant)") },
            { PreviousSongOrPartInstant, T("Previous Part or Song (Instant)") },
            { PreviousSongOrPartDelayed, T("Previous Part or Song (Delayed)") },

            { FirstSongPartDelayed, T("First Part (Delayed)") },
            { FirstSongPartInstant, T("First Part (Instant)") },
            { LastSongPartDelayed, T("Last Part (Delayed)") },
            { LastSongPartInstant, T("Last Part (Instant)") },
            { NextSongPartDelayed, T("Next Part (Delayed)") },
            { NextSongPartInstant, T("Next Part (Instant)") },
            { PreviousSongPartDelayed, T("Previous Part (Delayed)") },
            { PreviousSongPartInstant, T("Previous Part (Instant)") },

            { LoadSelectedSong, T("Load Selected Song") },

            { FirstPreset, T("First Preset") },
            { NextPreset, T("Next Preset") },
            { PreviousPreset, T("Previous Preset") },
            { LastPreset, T("Last Preset") },

            { SelectMasterTransport, T("Select Master Transport") },

            { StartRecording, T("Start Recording") },
            { StopRecording, T("Stop Recording") },
            { ToggleRecording, T("Toggle Recording") },
            { EnableAutoRecord, T("Enable Auto Record") },
            { DisableAutoRecord, T("Disable Auto Record") },
            { ToggleAutoRecord, T("Toggle Auto Record") },

            { TransposeUp, T("Transpose Up") },
            { TransposeDown, T("Transpose Down") },

            { ToggleMetronomeMeasureSound, T("Toggle Metronome Measure Sounds") },
            { TapTempo, T("Tap Tempo") },
            { FlashTempo, T("Flash Tempo") },
            { FlashTempoWhenStopped, T("Flash Tempo When Stopped") },
            { TapTempoSettings, T("Tap Tempo Settings") },

            { CountdownTimerShow, T("Countdown Timer - Show") },
            { CountdownTimerStart, T("Countdown Timer - Start") },
            { CountdownTimerRestart, T("Countdown Timer - Restart") },
            { CountdownTimerStop, T("Countdown Timer - Stop") },
            { CountdownTimerPause, T("Countdown Timer - Pause") },

        };
   
    }
}
