using System;
using Topten.GuiKit;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Cantabile
{
    // The program's start: the command line, crash handling, the application object, then the
    // main window on the toolkit's message loop.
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

            // The application object: the session, its settings and documents
            SetDataRoot(CommandLineOptions.Instance);
            var host = new AppHost(new SessionOptions { DeviceHandle = new WindowDeviceHandle() });
            AppHost.SetCurrent(host);
            UpdateChecker.Instance = new UpdateChecker();
            MonitorState.TryStart(host, CommandLineOptions.Instance);
            LoadControlServer(host, CommandLineOptions.Instance);

            return Application.Run(() =>
            {
                // The last run didn't end cleanly: the crash check is asked first
                if (!OptionsDialog2.Start())
                {
                    Shutdown();
                    return 0;
                }

                // The commands of the features the edition lacks are turned off before any menu is built
                CantabileCommandAuth.Init();

                // Plugin scans show their progress in a window of their own
                Cantabile.PluginScanProgressDialog.Init(host.GetPluginCache());

                // The main window: settings, first-run options, the engine, the set list and song;
                // then the control server is started and a close asked for meanwhile is carried out
                var window = new MainWindow2();
                s_initializing = false;
                window.RefreshState();
                return window;
            });
        }

        /// <summary>
        /// The data root the command line names: set before the application object reads its
        /// folders, it holds the settings and the plugin folders.
        /// </summary>
        internal static void SetDataRoot(CommandLineOptions options)
        {
            if (options.GetRootDirectory() != null)
                DataDirectory.SetDataRoot(options.GetRootDirectory());
        }

        /// <summary>
        /// With a listen port, the local control server on that port's page is made current and
        /// listens; the main window's start marks it started, the close unloads it.
        /// </summary>
        internal static void LoadControlServer(AppHost host, CommandLineOptions options)
        {
            if (!options.HasListenPort())
                return;

            DocumentController.SetCurrent(new DocumentController(host, options.GetListenPort().Value));
            DocumentController.GetCurrent().Load();
        }

        /// <summary>
        /// Undoes what the start set going, on the main window's close (whose OnWillClose has
        /// already saved the settings and shut the engine down).
        /// </summary>
        public static void Shutdown()
        {
            OptionsDialog2.DeleteCachedFile();
            DocumentController.GetCurrent()?.Unload();
            MonitorState.Stop();
            CrashReporting.Uninstall();
        }
    }

    // The session's device handle in the windowed program: the driver is given the main window's
    // handle, the engine's requests are taken on the UI thread, its ticks while the UI thread waits
    // on it (NativeHost.Run) carry on the UI thread's pending work (input held back), and its timed
    // callbacks (a delay in milliseconds, repeating or once) run on the UI thread's timers.
    sealed class WindowDeviceHandle : PerformanceSession.IAudioDeviceHandle
    {
        readonly System.Collections.Generic.Dictionary<nint, Timer> _timers = new System.Collections.Generic.Dictionary<nint, Timer>();
        nint _lastHandle;

        public nint GetWindowHandle() => MainWindow2.Instance?.Handle ?? 0;
        public void OnActivateRequested() => UIThread.Callback(() => NativeHost.Current?.Activate());
        public void OnTickRequested() => Application.ProcessEvents(true);

        public nint RegisterNativeCallback(int count, bool enabled, Action<nint> callback)
        {
            nint handle = ++_lastHandle;
            _timers[handle] = new Timer(count / 1000.0, () =>
            {
                if (!enabled)
                    ReleaseNativeHandle(handle);
                callback(handle);
            });
            return handle;
        }

        public void ReleaseNativeHandle(nint handle)
        {
            if (_timers.Remove(handle, out var timer))
                timer.Stop();
        }

        public void OnPlayRequested() => UIThread.Callback(() => AppHost.GetInstance().GetTransport().Play());
        public void OnStopRequested() => UIThread.Callback(() => AppHost.GetInstance().GetTransport().Next());
    }
}
