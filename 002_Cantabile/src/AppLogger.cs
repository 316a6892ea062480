/*
 * Routes log messages from managed code and from a native logger object through one level filter
 * and a replaceable Writer, which by default prints a timestamped, thread-tagged, indented line to
 * the console. The constructor registers Write as the native side's callback and starts the
 * elapsed-time clock. Level, default and thread-current flags are mirrored to native code through
 * numbered InvokeNative calls. The static helpers pick a logger with GetCurrent, preferring the
 * calling thread's logger over the process-wide default, and LogScope wraps a nested, indented
 * region in an opening and closing line.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class AppLogger : NativeHandleObject
{
    private long _startTime;
    private int _indent;

    /// <summary>
    /// ThreadStatic gives each thread its own slot, while _default below is one value shared by all
    /// threads.
    /// </summary>
    [ThreadStatic]
    private static AppLogger _threadCurrent;
    private static AppLogger _default;

    private bool _isThreadCurrent;
    private bool _isDefault;
    /// <summary>
    /// Held in a field so the delegate handed to native code stays reachable for as long as this
    /// logger does.
    /// </summary>
    private LogCallback _callback;

    [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
    private static extern uint GetCurrentThreadId();

    private LogLevel _level = LogLevel.Info;

    /// <summary>
    /// Write hands this every message that passes the level filter, still unformatted, so a
    /// replacement decides whether to call Format.
    /// </summary>
    public Action<AppLogger, LogLevel, string> Writer = (logger, level, message) => Console.WriteLine(logger.Format(level, message));

    public AppLogger() : base(NativeInterop.Interop_Construct(NativeFunction.Logger, 0))
    {
        _callback = new LogCallback(Write);
        InvokeNative(0, _callback);
        _startTime = Environment.TickCount64;
    }

    public long GetElapsed()
    {
        return Environment.TickCount64 - _startTime;
    }

    public LogLevel GetLevel()
    {
        return _level;
    }

    public void SetLevel(LogLevel level)
    {
        InvokeNative(1, (int)(_level = level));
    }

    public void Write(LogLevel level, string message)
    {
        // Messages whose level compares greater than the current one are dropped, so with the
        // default Info only Info and levels ordered before it reach Writer.
        if (level > GetLevel())
            return;
        Writer(this, level, message);
    }

    public int GetIndent()
    {
        return _indent;
    }

    public void SetIndent(int indent)
    {
        _indent = indent;
    }

    public string Format(LogLevel level, string message)
    {
        // Puts the elapsed milliseconds right-aligned in ten characters, the first letter of the
        // level name, the calling thread id and two spaces per indent step before the message; at
        // indent 2 that is four spaces.
        return $"{GetElapsed(),10}{StringDecoder.GetString(1410027600)}{level.ToString()[0]}{StringDecoder.GetString(1410027615)}{GetCurrentThreadId()}{StringDecoder.GetString(1410027623)}{new string(' ', GetIndent() * 2)}{message}";
    }

    public void Write(LogLevel level, string format, params object[] args)
    {
        // Checked before string.Format so filtered messages cost no formatting.
        if (level > GetLevel())
            return;
        Write(level, string.Format(format, args));
    }

    public static void LogError(string message, Exception ex)
    {
        GetCurrent().Write(LogLevel.Error, StringDecoder.GetString(1410027630), message, ex.ToString());
    }

    public static void Log(LogLevel level, string format, params object[] args)
    {
        GetCurrent().Write(level, format, args);
    }

    public static void Log(string message)
    {
        GetCurrent().Write(LogLevel.Info, message);
    }

    public static void Log(string format, params object[] args)
    {
        Log(LogLevel.Info, format, args);
    }

    public static void LogVerbose(string format, params object[] args)
    {
        Log(LogLevel.Verbose, format, args);
    }

    public static void LogErrorMessage(string format, params object[] args)
    {
        Log(LogLevel.Error, format, args);
    }

    public static void LogWarning(string format, params object[] args)
    {
        Log(LogLevel.Warning, format, args);
    }

    public static IDisposable Scope(string name)
    {
        return new LogScope(LogLevel.Info, GetCurrent(), name);
    }

    public static IDisposable VerboseScope(string name)
    {
        return new LogScope(LogLevel.Verbose, GetCurrent(), name);
    }

    public static AppLogger GetCurrent()
    {
        // Returns null when neither a thread logger nor a default has been set.
        return GetThreadCurrent() ?? GetDefault();
    }

    public static AppLogger GetThreadCurrent()
    {
        return _threadCurrent;
    }

    public static void SetThreadCurrent(AppLogger logger)
    {
        if (_threadCurrent == logger)
            return;

        if (_threadCurrent != null)
            _threadCurrent.SetIsThreadCurrent(false);

        _threadCurrent = logger;

        if (_threadCurrent != null)
            _threadCurrent.SetIsThreadCurrent(true);
    }

    public static AppLogger GetDefault()
    {
        return _default;
    }

    public static void SetDefault(AppLogger logger)
    {
        if (_default == logger)
            return;

        if (_default != null)
            _default.SetIsDefault(false);

        _default = logger;

        if (_default != null)
            _default.SetIsDefault(true);
    }

    private bool IsThreadCurrent()
    {
        return _isThreadCurrent;
    }

    private void SetIsThreadCurrent(bool value)
    {
        InvokeNative(2, _isThreadCurrent = value);
    }

    private bool IsDefault()
    {
        return _isDefault;
    }

    private void SetIsDefault(bool value)
    {
        InvokeNative(3, _isDefault = value);
    }

    private sealed class LogScope : IDisposable
    {
        private string _name;
        private long _startTime;
        private LogLevel _level;
        private AppLogger _logger;

        public LogScope(LogLevel level, AppLogger logger, string name)
        {
            _name = name;
            _startTime = logger.GetElapsed();
            _logger = logger;
            _level = level;
            // Indent is one counter on the logger, shared by every thread that logs through it;
            // the level filter applies only to this text, so the indent still changes when the
            // line is dropped.
            logger.Write(_level, StringDecoder.GetString(1410027564) + name);
            logger.SetIndent(logger.GetIndent() + 1);
        }

        public void Dispose()
        {
            // Decremented before writing so the closing line, with the milliseconds since the
            // scope began, lines up with the opening one; scopes must be disposed innermost first
            // to keep the indent balanced.
            _logger.SetIndent(_logger.GetIndent() - 1);
            _logger.Write(_level, $"{StringDecoder.GetString(1410027583)}{_name}{StringDecoder.GetString(1410057319)}{_logger.GetElapsed() - _startTime}{StringDecoder.GetString(1410027594)}");
        }
    }

    /// <summary>
    /// The message arrives from native code as a UTF-8 string.
    /// </summary>
    private delegate void LogCallback(LogLevel level, [MarshalAs(UnmanagedType.LPUTF8Str)] string message);
}
