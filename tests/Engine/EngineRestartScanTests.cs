using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Engine
{
    // Tools > Run Audio Engine off and on, then Tools > Scan Plugin Folders (Full), as the main
    // window's commands run them. A full scan collects garbage; the finalizers then free the
    // runtime's reflection stubs (dynamic methods), which under Wine ended the process ("Internal
    // CLR error") while the runtime kept code in double-mapped memory (W^X): the Wine runs turn
    // that off (tools/start, .ci/run). Runs under Wine in .ci/run, skipped here.
    [Collection("AppHost")]
    public class EngineRestartScanTests
    {
        [Fact, Trait("Win32", "Wine")]
        public void EngineOffOnAndFullScansLeaveTheProcessRunning()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var folder = Path.Combine(Path.GetTempPath(), "scan-tests-" + Guid.NewGuid().ToString("N"));
            DataDirectory.SetDataRoot(folder);
            var host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
            try
            {
                AppHost.SetCurrent(host);
                AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
                host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
                host.StartEngine();
                host.StopEngine();
                host.StartEngine();
                for (int scan = 0; scan < 2; scan++)
                {
                    Assert.True(host.GetPluginCache().ScanPlugins(false));
                    GC.WaitForPendingFinalizers();
                }
                Assert.True(host.IsEngineRunning());
            }
            finally
            {
                host.StopEngine();
                host.Dispose();
                AppHost.SetCurrent(null);
                DataDirectory.ResetDataRoot();
                Directory.Delete(folder, true);
            }
        }
    }
}
