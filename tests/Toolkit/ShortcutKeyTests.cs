using Topten.GuiKit;
using Xunit;

namespace Tests.Toolkit
{
    public class ShortcutKeyTests
    {
        // The profiler's keys are written CmdOrCtrl+: read as Ctrl, as Action+ is (they were dropped)
        [Fact]
        public void CmdOrCtrlReadsAsCtrl()
        {
            Assert.Equal(ShortcutKey.FormatToken(KeyModifier.Control, 'O'), ShortcutKey.ParseKeyToToken("CmdOrCtrl+O"));
        }
    }
}
