using System;
using Topten.GuiKit;
using Xunit;

namespace Tests.Toolkit
{
    // The toolkit's windows as they open and close. Win32 windows: runs under Wine (.ci/run),
    // skipped here.
    [Collection("AppHost")]
    public class WindowTests
    {
        // Closing a window tells its client that the window did close (before the client is freed).
        [Fact, Trait("Win32", "Wine")]
        public void ClosingAWindowTellsItsClientThatItClosed()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            Tests.Ui.Toolkit.EnsureRun();
            var client = new ClosingClient(new View { Width = 100, Height = 50 });
            var window = new Window { Client = client };
            window.Open();

            window.Close();
            Assert.True(client.DidClose);
        }

        class ClosingClient : ViewHost
        {
            public ClosingClient(View rootView) : base(rootView)
            {
            }

            public bool DidClose;

            protected override void OnWindowDidHide() => DidClose = true;
        }
    }
}
