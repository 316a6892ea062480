global using OnscreenKeyboardControllerKind = Cantabile.Core.MidiCompositeEventKind;
using System;
using System.Linq;
namespace Cantabile.Core;
/// <summary>
/// Determines how transport loops behave (ie: whether or not the transport loop locator will jump playback when the transport time reaches an end loop marker)
/// </summary>
public enum LoopMode
{
    /// <summary>
    /// Values are implicit and follow declaration order, so inserting or reordering members changes
    /// the number of every later member.
    /// </summary>
    None,       // Never jump due to a loop end marker
    Auto,       // A-B loop enables automatically during play and disables automatically during stop
    Break,      // Deprecated, use Auto
    /// <summary>
    /// Playback still jumps at the loop end marker, and reaching the song end stops the transport.
    /// </summary>
    LoopOnce,   // Auto, with loop enabled - only stop when song ends
    Loop,       // Like LoopOnce, but continues looping after song ends
}

/// <summary>
/// Enumerates the different transport slave modes.
/// </summary>
public enum TransportSlaveMode
{
    /// <summary>
    /// Values are implicit, so keep this order to preserve the numbers.
    /// </summary>
    None,           // Not slaved to an external sync source
    Realtime,       // Slaved to MTC or MIDI clock
    MusicalTime,    // Slave to MTC or MIDI clock offset by the tempo meta event in the playlist
};


public enum PagingThreadMode
{
    Off,
    Normal,
    Aggressive,
}

public enum MultiProcessorMode
{
    SafeMode,
    Aggressive,
}

/// <summary>
/// Enumerates debug logging flags
/// </summary>
[Flags]
public enum DebugFlags
{
    None = 0,

    /// <summary>
    /// Each flag owns one bit, so flags can be combined with bitwise OR and tested independently.
    /// </summary>
    LogVerbose = (1 << 0),          // Enables verbose logging
    LogToFile = (1 << 1),           // Directs the log output from the engine to the cantabile.log file
    LogAppendFile = (1 << 2),		// Causes log to files to be appended

    LogFileWriteThrough = (1 << 3),	// Causes log files to be flushed after every write

    LogToConsole = (1 << 4),        // Directs engine log output to OutputDebugString

    GenerateCrashDump = (1 << 5),   // Generate a full crash dump on exit

    deprecated_IncludeDataSegmentsInCrashDump = (1 << 6),   // Include data/heap segments in the crash dump

    DisableSSE = (1 << 7),          // Disable SSE usage
    DisableSSE2 = (1 << 8),         // Disable SSE2 usage

    LogVstTimeInfo = (1 << 9),      // Log VST time info requests
    LogVstMidiEvents = (1 << 10),   // Log VST midi event inputs and outputs

    LogMidiInEvents = (1 << 11),    // Log MIDI in events
    LogMidiOutEvents = (1 << 12),   // Log MIDI out events

    DisableCleanShutdownCheck = (1 << 13),  // Disables the periodic ping from the engine to the host than ensures the host is still alive.  
                                            // With this flag the engine thru to run regardless of whether the host crashed or was abnormally terminated

    DisableAudioEngineTimeouts = (1 << 14), // Disables the audio engine's reset timeout when previous two timeouts occur with no successful render cycle.

    DisableDpiAware = (1 << 15),		// Disabled the process wide dpi aware settings - dpi aware windows will then be bitmap scaled by the system when displayed

    IgnoreAsioResetRequests = (1 << 16),	// Causes Cantabile to ignore ASIO reset requests

    AbortOnManagedException = (1 << 17),	// If set, a managed exception will trigger a crash dump and then terminate the engine process

    LogMidiDeviceManager = (1 << 18),       // Logs changes to MIDI devices make by the manager thread
    LogBindings = (1 << 19),                // Logs additional details about command bindings

    LogTimeInfo = (1 << 20),                // Logs the engines VST TimeInfo structure (this is the main sync mechanism between the engine and VST plugins - so this log can contain lots of data) - use with caution

    /// <summary>
    /// Bits 21 and 23 are skipped, so a new flag must not reuse a bit already assigned here.
    /// </summary>
    MidiInPortRecorder = (1 << 22),         // Enables recording incoming MIDI messages by port - used to investigate problems with mis-firing MIDI controllers

    PumpingSyncContext = (1 << 24),         // Enables simple message pump for cross-thread SysncContext.Send/Post - only used for debugging

    /// <summary>
    /// This is a combination of existing bits, not a separate bit, so testing it with HasFlag needs
    /// both bits set.
    /// </summary>
    Default = LogToFile | GenerateCrashDump,       // Default set of debug flags

    /// <summary>
    /// This is a combination of the logging and recorder bits that are costly enough to affect
    /// performance.
    /// </summary>
    PerformanceWarnings = LogVerbose | LogToConsole | LogVstTimeInfo | LogVstMidiEvents | LogMidiInEvents | LogMidiOutEvents | LogMidiDeviceManager | LogBindings | MidiInPortRecorder,
}

public enum MidiCompositeEventKind
{
    /// <summary>
    /// Values are given explicitly, so the gap at 34 to 35 is kept and new kinds must take unused
    /// numbers. The master device controls from 19 and the MMC commands from 23 count in the order
    /// of their sysex sub-ids and command numbers.
    /// </summary>
    None = 0,
    Note = 1,
    Controller = 2,
    ProgramChange = 3,
    PitchBend = 4,
    ChannelPressure = 5,

    NoteOff = 6,                    // Note off event
    NoteVelocity = 7,               // Note on event, but don't trigger all other Note* events (ie: don't trigger switches or buttons)
    /// <summary>
    /// With a velocity of exactly 0x7f the switch is enabled; any other velocity, including 0,
    /// disables it.
    /// </summary>
    NoteSwitch = 8,                 // Fires enable/disable for each note input Note Switch event for a note are enabled/disabled.  If velocity is 0x7f, switch will be enabled, otherwise disabled.
    ControllerButton = 9,   
    ControllerNonEdgeButton = 10,
    ControllerSwitch = 11,
    FineController = 12,            // Controller events with a 14-bit controller number

    BankedProgramChange = 13,       // Bank/Program number
    BankedProgramChangeMask = 14,   // Bank/Program number with bit mask for CC# 0 and 32

    RpnCoarse = 15,
    RpnFine = 16,            
    NRpnCoarse = 17,                
    NRpnFine = 18,           

    MasterVolume = 19,
    MasterBalance = 20,

    MasterFineTuning = 21,
    MasterCoarseTuning = 22,

    MmcStop = 23,
    MmcPlay = 24,
    MmcDeferredPlay = 25,
    MmcFastForward = 26,
    MmcRewind = 27,
    MmcRecordPunchIn = 28,
    MmcRecordPunchOut = 29,
    MmcRecordReady = 30,
    MmcPause = 31,
    MmcEject = 32,
    MmcChase = 33,

    /// <summary>
    /// Numbered 36 rather than 34, so it does not follow on from MmcChase.
    /// </summary>
    MmcReset = 36,

    ExecuteExternal = 37,

    SysEx = 38,

    TransportPlay = 39,
    TransportStop = 40,
    TransportPause = 41,

    SongSelect = 42,
    ClockStart = 43,
    ClockContinue = 44,
    ClockStop = 45,
};
