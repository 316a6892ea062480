using System.Linq;
using Topten.GuiKit;
using Xunit;

namespace Tests.Ui
{
    [Collection("AppHost")]
    public class PopupMenuTests
    {
        // The profiler's more button pops up its menu of the window's commands: its item shows the
        // command's check and runs it (a popped-up menu's command items went nowhere)
        [Fact, Trait("Win32", "Wine")]
        public void APoppedUpItemRunsAndChecksItsWindowsCommand()
        {
            Assert.SkipUnless(System.OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            MainWindowCommandTests.StartOnASongWithThreeStates();
            ProfilerHost.ShowWindow();
            var more = ((View)Window.AllWindows.OfType<ProfilerHost>().Single().Content).SubViews[0].SubViews.OfType<Button>().Last();
            try
            {
                foreach (var check in new[] { false, true })
                {
                    more.OnTrackPopup();
                    var popup = (PopupWindow)PopupTracking.Instance.ActivePopup;
                    var item = (MenuItem)((ScrollView)popup.Content).ContentView.SubViews.OfType<MenuItemView>().Single(v => v.MenuItem.Id == "profilerWindow.topNodes").MenuItem;
                    PopupWindow.EndTrackAll();
                    Assert.Equal(check, item.Checked);
                    item.RaiseClick();
                }
            }
            finally
            {
                ProfilerHost.CloseWindow();
            }
        }

        // Each item of the profiler's more menu names a command its window handles (Untitled, a
        // new live profile, named a command nothing handled)
        [Fact, Trait("Win32", "Wine")]
        public void EveryItemOfTheProfilersMoreMenuNamesACommandOfItsWindow()
        {
            Assert.SkipUnless(System.OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            MainWindowCommandTests.StartOnASongWithThreeStates();
            ProfilerHost.ShowWindow();
            var profiler = Window.AllWindows.OfType<ProfilerHost>().Single();
            var more = ((View)profiler.Content).SubViews[0].SubViews.OfType<Button>().Last();
            try
            {
                more.OnTrackPopup();
                var popup = (PopupWindow)PopupTracking.Instance.ActivePopup;
                var ids = ((ScrollView)popup.Content).ContentView.SubViews.OfType<MenuItemView>().Select(v => v.MenuItem.Id).ToList();
                PopupWindow.EndTrackAll();
                Assert.All(ids, id => Assert.True(((CommandDispatcher)profiler.GetCommandTarget()).IsKnownCommand(id), id));
            }
            finally
            {
                ProfilerHost.CloseWindow();
            }
        }
    }
}
