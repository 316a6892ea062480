using System;
using Topten.GuiKit;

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

        /// <summary>
        /// The licence holder the main window's title names: that of the current licence (the one
        /// the licence code has set as the current document); null while there is none.
        /// </summary>
        public static string LicenseeSecuredCheck => AppEnvironment.GetCurrentDocument()?.LicenseHolder;

        [STAThread]
        static int Main(string[] args)
        {
            // The command line: every argument is parsed before the first fault is reported
            CommandLineOptions.Instance = new CommandLineOptions();
            try
            {
                CommandLineOptions.Instance.ParseArguments(args);
            }
            catch (Exception x)
            {
                SharedSettingsChannel.Report(x.Message, null);
                return 1;
            }

            Application.Id = AppEnvironment.installFolderName;

            // Started as the crash reporter of an instance that crashed: show its report only
            if (CommandLineOptions.Instance.GetTimeoutTicks() != 0)
                return Application.Run(() => { CrashReporting.ShowCrashReport(); return 0; });

            // From here an unhandled exception starts the crash reporter
            CrashReporting.Install();

            // The DPI mode is fixed once, before the first window: the toolkit's own choice
            SystemMetrics.DpiMode = SystemMetrics.DpiMode;

            return Application.Run(() =>
            {
                Console.Error.WriteLine("The start is not there yet: the main window's parts are still held out of the build.");
                Shutdown();
                return 1;
            });
        }

        /// <summary>
        /// Undoes what the start set going, on the main window's close.
        /// </summary>
        public static void Shutdown()
        {
            CrashReporting.Uninstall();
        }
    }
}
