public sealed partial class NativeProxy
{
    /// <summary>
    /// The state the engine's worker threads are put in.
    /// </summary>
    public enum ExecutionState
    {
        Default,
        Idle,
    }

    /// <summary>
    /// How the engine's worker threads are scheduled.
    /// </summary>
    public enum ExecutionMode
    {
        Realtime = 1,
    }
}
