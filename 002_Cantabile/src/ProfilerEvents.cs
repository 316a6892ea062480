using System.Runtime.InteropServices;

/// <summary>
/// The kinds of profiling event the engine queues for ProfilerReader: a thread switch, a load
/// peak, a frame's start and end, calls and named scopes entered and left.
/// </summary>
public enum EventKind
{
    Thread,
    Peak,
    Frame,
    FrameEnd,
    CallEnter,
    CallLeave,
    ScopeEnter,
    ScopeLeave,
    ScopeNext,
}

/// <summary>
/// One profiling event as CounterHost.ReadEvents hands it over: its kind, its time, its argument
/// (thread id, peak, tick or session) and the native name it refers to.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct NativeEvent
{
    public EventKind Kind;
    public ulong Time;
    public nint Param;
    public nint Name;
}
