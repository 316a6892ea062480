/// <summary>
/// How much a log message matters; the later levels are the more verbose, and a logger drops
/// messages above its own level (AppLogger).
/// </summary>
public enum LogLevel
{
    Error,
    Warning,
    Info,
    Verbose,
}
