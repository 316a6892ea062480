using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests.Host
{
    // What the application object hands on: the primary gain curve the settings name to the
    // volume sliders, and the profiler's completed frames the current song and its item counts.
    [Collection("AppHost")]
    public class HostListenerTests : IDisposable
    {
        readonly AppHost _host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });

        public HostListenerTests()
        {
            AppHost.SetCurrent(_host);
            AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
        }

        public void Dispose()
        {
            _host.Dispose();
            AppHost.SetCurrent(null);
        }

        // A slider is a toolkit view: runs under Wine (.ci/run), skipped here.
        [Fact, Trait("Win32", "Wine")]
        public void ThePrimaryGainCurveNamedInTheSettingsReachesAVolumeSlider()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var slider = new GainSlider();
            slider.SetKind(ActivationMode2.Volume);

            _host.PrimaryGainControlCurveName = _host.PrimaryGainControlCurveName;

            Assert.Same(_host.GetPrimaryGainCurve(), GainSlider.GetScaleConfig());
            // The slider now takes its typed value in decibels: 0 dB is unity gain
            Assert.Equal(1.0, slider.InlineEditValueToPosition("0"));
        }

        [Fact]
        public void AProfilerFrameNamesTheCurrentSong()
        {
            var path = Path.Combine(Path.GetTempPath(), "profiler-tests-" + Guid.NewGuid().ToString("N") + ".song");
            new Song().SaveFile(path, true);
            Assert.True(_host.OpenSong(path, null));
            var frame = new ItemTree { Index2 = 1 };
            try
            {
                typeof(ProfilerReader).GetMethod("NotifyFrame", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_host.GetProfiler(), new object[] { frame });

                Assert.Equal(path, frame.Name);
                Assert.Contains(frame, _host.GetProfiler().GetItems());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
