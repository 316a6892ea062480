using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests.Host
{
    // What the application object hands on: the profiler's completed frames the current song and
    // its item counts (the primary gain curve's, a toolkit view's, is in the main window's tests).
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
