using System;
using System.IO;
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
            DataDirectory.SetDataRoot(folder);
            try
            {
                var host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
                AppHost.SetCurrent(host);
                AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
                host.SetSongsFolder(Path.Combine(folder, "Gig songs"));

                host.ShutdownEngine();

                Assert.Contains("Gig songs", File.ReadAllText(host.GetSessionStatePath()));
            }
            finally
            {
                AppHost.SetCurrent(null);
                DataDirectory.ResetDataRoot();
                Directory.Delete(folder, true);
            }
        }
    }
}
