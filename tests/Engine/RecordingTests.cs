using System.Linq;
using Xunit;

namespace Tests.Engine
{
    // The recorder joins the engine's clock at the engine's start (AppHost.Start) and leaves it
    // before the stop. Recording is a licensed feature and the tests run without a licence: the
    // start leaves the recorder off the clock, and the engine stops cleanly.
    [Collection("AppHost")]
    public class RecordingTests
    {
        [Fact]
        public void WithoutALicenceTheEnginesStartLeavesTheRecorderOffTheClock()
        {
            var host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
            AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
            AppHost.SetCurrent(host);
            try
            {
                host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
                host.StartEngine();
                Assert.Null(host.GetEngineStartupException());
                Assert.Empty(host.GetClock().GetItems().OfType<Recorder>());

                host.StopEngine();
                Assert.False(host.IsEngineRunning());
            }
            finally
            {
                host.Dispose();
                AppHost.SetCurrent(null);
            }
        }
    }
}
