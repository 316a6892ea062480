/// <summary>
/// Holds a session header, timing ticks, counters and a completion byte.
/// </summary>
public struct SessionState
{
    public SessionHeader Header;
    public long StartTicks;
    public long EndTicks;
    public int Attempts;
    public int Retries;
    public byte Completed;

    public bool IsCompleted()
    {
        // Any nonzero byte counts as completed.
        return Completed != 0;
    }
}
