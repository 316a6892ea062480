using System;
using Topten.GuiKit;
using Xunit;

namespace Tests.Ui
{
    // Tools > Run Audio Engine off and on, then Tools > Scan Plugin Folders (Full), run as the main
    // window's menu runs them. A full scan collects garbage; the finalizers then free the runtime's
    // reflection stubs (dynamic methods), which under Wine ended the process ("Internal CLR error")
    // while the runtime kept its code in double-mapped memory (W^X), now off for the Wine runs
    // (tools/start, .ci/run). Win32 windows: runs under Wine (.ci/run), skipped here.
    [Collection("AppHost")]
    public class EngineRestartScanTests
    {
        [Fact, Trait("Win32", "Wine")]
        public void EngineOffOnAndFullScansLeaveTheProgramRunning()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var target = MainWindowCommandTests.StartOnASongWithThreeStates().GetMainCommandTarget();
            foreach (var running in new[] { false, true })
            {
                Assert.True(target.ExecuteCommand("tools.startStopEngine", null));
                Assert.Equal(running, (target.GetCommandState("tools.startStopEngine") & CommandState.Checked) != 0);
            }
            for (int scan = 0; scan < 2; scan++)
            {
                Assert.True(target.ExecuteCommand("tools.scanPluginsFull", null));
                GC.WaitForPendingFinalizers();
            }
            Assert.True(AppHost.GetInstance().IsEngineRunning());
        }
    }
}
