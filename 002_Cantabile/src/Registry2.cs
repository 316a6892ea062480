/// <summary>
/// Raises the entries event with the given name and log level for each registration.
/// </summary>
internal sealed class Registry2
{
    public PrioritizedEvent2<string, LogLevel> entries = new PrioritizedEvent2<string, LogLevel>();

    public void Register(string name, LogLevel level)
    {
        entries.Raise(name, level);
    }
}
