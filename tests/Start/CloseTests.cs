using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Start
{
    // The main window's close (AppHost.ShutdownEngine): the settings are saved before the
    // documents close and the host is torn down.
    [Collection("AppHost")]
    public class CloseTests
    {
        [Fact]
        public void ClosingSavesTheSettings()
        {
            var folder = Path.Combine(Path.GetTempPath(), "close-tests-" + Guid.NewGuid().ToString("N"));
            // Settings are written under this temporary folder. The finally block puts the data
            // root back.
            DataDirectory.SetDataRoot(folder);
            try
            {
                var host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
                AppHost.SetCurrent(host);
                // A writer that discards everything keeps the test output quiet.
                AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
                host.SetSongsFolder(Path.Combine(folder, "Gig songs"));

                host.ShutdownEngine();

                // ShutdownEngine wrote the session state, including the songs folder.
                Assert.Contains("Gig songs", File.ReadAllText(host.GetSessionStatePath()));
            }
            finally
            {
                // Cleared so the next test in the "AppHost" collection starts with no current
                // host.
                AppHost.SetCurrent(null);
                DataDirectory.ResetDataRoot();
                Directory.Delete(folder, true);
            }
        }

        // The driver chosen (in the options) is saved with the settings on the close, and a new
        // application object's load of them (the next start's) has it: no first-run options.
        [Fact]
        public void TheChosenDriverIsSavedAndLoadsIntoANewApplicationObject()
        {
            var folder = Path.Combine(Path.GetTempPath(), "close-tests-" + Guid.NewGuid().ToString("N"));
            DataDirectory.SetDataRoot(folder);
            AppHost host = null;
            try
            {
                var driver = AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut);
                // Two hosts on the same data root. Only the first chooses a driver and closes, and
                // the second plays the next start.
                for (int start = 0; start < 2; start++)
                {
                    host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
                    AppHost.SetCurrent(host);
                    AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
                    if (start == 0)
                    {
                        host.SetAudioDriver(driver);
                        host.ShutdownEngine();
                    }
                }
                // A new host has no driver until it loads the saved state.
                Assert.Null(host.GetAudioDriver());
                host.LoadPersistedState();
                Assert.True(driver.IsSameAs(host.GetAudioDriver()));
                // The close also saves the version it ran as.
                Assert.NotNull(host.GetLastRunVersion());
            }
            finally
            {
                // The second host was never shut down, so it is disposed here.
                host?.Dispose();
                AppHost.SetCurrent(null);
                DataDirectory.ResetDataRoot();
                Directory.Delete(folder, true);
            }
        }
    }
}
