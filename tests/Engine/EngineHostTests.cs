using System;
using System.Linq;
using Xunit;

namespace Tests.Engine
{
    // The engine layer on the engine stand-in (stubs/Engine).
    public class EngineHostTests
    {
        sealed class Listener : NativeHost.INativeListener
        {
            public bool Opened, Closed;
            public void OnActivateRequested() { }
            public void OnTickRequested() { }
            public void OnNativeOpened() { Opened = true; }
            public void OnNativeClosed() { Closed = true; }
            public nint RegisterNativeCallback(int count, bool enabled, Action<nint> callback) => 0;
            public void ReleaseNativeHandle(nint handle) { }
        }

        [Fact]
        public void HostOpensRunsPostedWorkAndCloses()
        {
            var listener = new Listener();
            // The constructor makes this host Current; disposing it clears Current again.
            using (var host = new NativeHost(listener))
            {
                Assert.Same(host, NativeHost.Current);
                host.Open();
                Assert.True(listener.Opened);
                Assert.True(host.IsRunning());

                // Posted work runs on the host's loop, which Run pumps until the condition holds.
                int ran = 0;
                host.Post(() => ran++);
                // Run pumps the loop until the posted action has run once.
                host.Run(() => ran == 1);
                Assert.Equal(1, ran);

                // Close reports OnNativeClosed and stops the loop; the using still disposes the
                // host afterwards.
                host.Close();
                Assert.True(listener.Closed);
                Assert.False(host.IsRunning());
            }
            Assert.Null(NativeHost.Current);
        }

        [Fact]
        public void SecondHostOnOneThreadIsRefused()
        {
            using (var host = new NativeHost(new Listener()))
            {
                // Only one host per thread: a second one is refused while the first is alive.
                Assert.Throws<InvalidOperationException>(() => new NativeHost(new Listener()));
            }
        }

        [Fact]
        public void AudioDeviceOpensOnTheListedDriver()
        {
            using (var host = new NativeHost(new Listener()))
            {
                // The list starts with the Null entry, then the drivers the engine reports.
                var infos = AudioDevice.GetAvailableDrivers();
                Assert.Equal(AudioBackendKind.Null, infos[0].GetDeviceType());
                var info = infos.Single(i => i.GetDeviceType() == AudioBackendKind.WASAPIOut);

                var device = new AudioDevice(0, info);
                Assert.True(device.IsActive());
                Assert.Equal(new[] { 44100, 48000, 96000 }, device.GetIds());
                Assert.Equal(new[] { 64, 128, 256, 512, 1024 }, device.FetchIds());
                Assert.Equal(2, device.GetInputChannels().Length);
                Assert.All(device.GetInputChannels(), c => Assert.True(c.IsInput()));
                Assert.Equal(2, device.GetOutputChannels().Length);

                device.SetBufferSize(128);
                // The size set through SetBufferSize reads back unchanged.
                Assert.Equal(128, device.ReadCapacity());
                // Disposed inside the using so the device is released before its host.
                device.Dispose();
            }
        }

        [Fact]
        public void AudioDeviceThatCannotOpenThrows()
        {
            using (var host = new NativeHost(new Listener()))
            {
                // No listed driver matches this Asio entry, so opening it throws instead of giving
                // an inactive device.
                Assert.Throws<ProgramException>(() => new AudioDevice(0, new DeviceInfo(AudioBackendKind.Asio, "none", "none", null)));
            }
        }
    }
}
