using System;
using System.Linq;
using Xunit;

namespace Tests.Engine
{
    // The program's session class on the engine stand-in (stubs/Engine).
    [Collection("AppHost")]
    public class SessionTests
    {
        sealed class DeviceHandle : PerformanceSession.IAudioDeviceHandle
        {
            public nint GetWindowHandle() => 0;
            public void OnActivateRequested() { }
            public void OnTickRequested() { }
            public nint RegisterNativeCallback(int count, bool enabled, Action<nint> callback) => 0;
            public void ReleaseNativeHandle(nint handle) { }
            public void OnPlayRequested() { }
            public void OnStopRequested() { }
        }

        [Fact]
        public void StartsOnTheStandInDriverKeepsTheTransportTempoAndStops()
        {
            // The logger is silenced before the session is created.
            AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
            var session = new PerformanceSession(new SessionOptions { DeviceHandle = new DeviceHandle() });
            try
            {
                session.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
                session.Start();
                Assert.True(session.IsRunning());

                var metronome = new MetronomeSettings();
                session.GetTransport().GetItems().Add(metronome);
                // The metronome is added and made current before the tempo is set, so the song
                // position reports its tempo.
                session.GetTransport().SetCurrentItem(metronome);
                metronome.SetTempo(133.5);
                Assert.Equal(133.5, session.GetTransport().GetSongPosition().Tempo);

                session.Stop();
                Assert.False(session.IsRunning());
            }
            finally
            {
                // Disposed in finally so a failed assertion still releases the session.
                session.Dispose();
            }
        }

        [Fact]
        public void SettingsLoadReadsNoDriverAsTheNullBackendAndMovesAWasapiIdToTheInstanceId()
        {
            var session = new PerformanceSession(new SessionOptions { DeviceHandle = new DeviceHandle() });
            try
            {
                // A file with no driver in it loads; the spec then reads as the Null backend.
                Topten.JsonKit.Json.ParseInto("{}", session.GetSettingsJsonProxy());
                Assert.Equal(AudioBackendKind.Null, session.GetAudioDriver().GetDeviceType());

                // An older WASAPI output spec keeps its device id in "id"; it moves to the instance id.
                Topten.JsonKit.Json.ParseInto("{ \"audioDriver\": { \"type\": \"WASAPIOut\", \"id\": \"dev1\", \"name\": \"Speakers\" } }", session.GetSettingsJsonProxy());
                var driver = session.GetAudioDriver();
                Assert.Equal(AudioBackendKind.WASAPIOut, driver.GetDeviceType());
                // The id is emptied once its value has moved to the instance id.
                Assert.Equal(string.Empty, driver.GetId());
                Assert.Equal("Speakers", driver.GetName());
                Assert.Equal("dev1", driver.GetInstanceId());
            }
            finally
            {
                session.Dispose();
            }
        }
    }
}
