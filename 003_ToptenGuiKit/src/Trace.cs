/*
 * Writes trace lines, prefixed with the timer tick count, to a replaceable sink that defaults to
 * the log.
 */
using System;
using System.Diagnostics;
using Topten.GuiKit.Logging;

namespace Topten.GuiKit
{
    static class Trace
    {
        public static Action<string> OnWriteLine = Log.WriteLine;

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are removed unless the
        /// calling build defines GUIKIT_TRACE.
        /// </summary>
        [Conditional("GUIKIT_TRACE")]
        public static void WriteLine(string line)
        {
            OnWriteLine($"[{Timer.TickCount}]: {line}");
        }
    }
}
