using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Topten.GuiKit;
using Xunit;

namespace Tests.Start
{
    // The main window's close as the program runs it (its entry point, Program.Main, on the engine
    // stand-in): after a requested restart (as the options ask for one) the program is started
    // again, after an ordinary close nothing is. The program runs once a process: under Wine each
    // test runs in a process of its own (.ci/run, trait Win32=WineMain); skipped here.
    [Collection("AppHost")]
    public class RestartTests
    {
        // Runs the program on settings that hold a driver (no first-run options), closes its main
        // window once its message loop is idle, and gives the command lines it started.
        static List<string> RunAndClose(Action<MainWindow2> close)
        {
            var folder = Path.Combine(Path.GetTempPath(), "restart-tests-" + Guid.NewGuid().ToString("N"));
            DataDirectory.SetDataRoot(folder);
            var started = new List<string>();
            try
            {
                AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
                var host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
                AppHost.SetCurrent(host);
                host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
                host.ShutdownEngine();
                AppHost.SetCurrent(null);

                MainWindow2.Exec = (commandLine, directory) => started.Add(commandLine);
                Action idle = null;
                idle = () =>
                {
                    if (MainWindow2.Instance == null)
                        return;
                    Application.EnterIdle -= idle;
                    close(MainWindow2.Instance);
                };
                Application.EnterIdle += idle;
                Assert.Equal(0, typeof(AppHost).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
            }
            finally
            {
                DataDirectory.ResetDataRoot();
                Directory.Delete(folder, true);
            }
            return started;
        }

        [Fact, Trait("Win32", "WineMain")]
        public void TheCloseAfterARequestedRestartStartsTheProgramAgain()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var started = RunAndClose(window => window.RequestRestart());
            Assert.Equal(new[] { "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"" }, started);
        }

        [Fact, Trait("Win32", "WineMain")]
        public void AnOrdinaryCloseStartsNothing()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var started = RunAndClose(window =>
            {
                window.PromptBeforeExit = false;
                window.OnClose();
            });
            Assert.Empty(started);
        }
    }
}
