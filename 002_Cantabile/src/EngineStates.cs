/// <summary>
/// The shape an oscillator plays; the oscillator starts on shape 3.
/// </summary>
public enum Waveform
{
}

/// <summary>
/// Where a native recorder is (Recorder2.GetState): ready for Open or Begin, opened, started,
/// recording, or with a take pending.
/// </summary>
public enum RecorderState
{
    Ready,
    Opened,
    Started,
    Recording,
    Pending,
}

/// <summary>
/// The lists a native collection hands out by index (NativeCollection.QueryHandles: index -1 gives
/// the count); the numbers are the collection's native calls.
/// </summary>
internal enum QueryKind
{
    Handles = 4,
    AuxHandles = 5,
}

/// <summary>
/// The processor a plugin module is built for, as the engine reads it from the module's file
/// (Plugin.GetModulePlatform).
/// </summary>
public enum ModulePlatform
{
}
