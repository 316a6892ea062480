using System;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Cantabile
{
    // The program's start. The classes it creates (command line, crash handling, the application
    // object, the main window) come into it as their parts come into the build.
    static class Program
    {
        /// <summary>
        /// True from the start until the main window's start has run; while it is, the main
        /// window defers a close request instead of closing.
        /// </summary>
        static bool s_initializing = true;

        public static bool IsInitializing()
        {
            return s_initializing;
        }

        static int Main(string[] args)
        {
            Console.Error.WriteLine("The start is not there yet: the main window's parts are still held out of the build.");
            return 1;
        }
    }
}
