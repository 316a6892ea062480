namespace Cantabile
{
    /// <summary>
    /// The program's record of errors, written to the toolkit's log.
    /// </summary>
    static class Log
    {
        /// <summary>
        /// Logs an error that was caught, with where it was thrown.
        /// </summary>
        public static void Exception(string message, System.Exception x)
        {
            Topten.GuiKit.Logging.Log.WriteLine("{0}\n{1}\n{2}\n", message, x.Message, x.StackTrace);
        }

        public static void WriteError(string format, params object[] args)
        {
            Topten.GuiKit.Logging.Log.WriteLine(format, args);
        }
    }
}
