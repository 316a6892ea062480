using System;

namespace Topten.GuiKit.Logging
{
    /// <summary>
    /// The toolkit's diagnostic log: each line goes to the trace listeners with the time it was written
    /// </summary>
    public static class Log
    {
        public static void WriteLine(string line)
        {
            System.Diagnostics.Trace.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {line}");
        }

        public static void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }
    }
}
