using System;
using Xunit;

namespace Tests.Engine
{
    // The session's numbered message variables (VariableEventHub) on the engine stand-in (stubs/Engine).
    public class VariableHubTests
    {
        /// <summary>
        /// Every member does nothing or returns zero, which is enough for the session to be created
        /// here.
        /// </summary>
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
        public void AVariableWrittenBeforeTheSessionPortsComeUpThrows()
        {
            var session = new PerformanceSession(new SessionOptions { DeviceHandle = new DeviceHandle() });
            try
            {
                // No session ports have come up yet, so the first variable is not available and
                // writing to it throws.
                var hub = VariableEventHub.Create(session, 1, 1);
                var name = hub.VariableNames()[0];
                Assert.False(hub.IsAvailable(name));
                Assert.Throws<InvalidOperationException>(() => hub.Write(name, new byte[] { 0x90, 60, 100 }, null));
            }
            finally
            {
                session.Dispose();
            }
        }
    }
}
