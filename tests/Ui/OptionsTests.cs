using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Topten.GuiKit;
using Xunit;

namespace Tests.Ui
{
    // Tools > Options as the main window opens it, on the engine stand-in, with the settings in a
    // folder of the test's own. Win32 windows: runs under Wine in a process of its own
    // (Tests.exe -trait Win32=WineAlone): after the other Wine tests' main window the options
    // window's modal loop never runs the test's action (not found yet); skipped here.
    [Collection("AppHost")]
    public class OptionsTests
    {
        // Opens the options as Tools > Options does and, once the window is up, runs the action on
        // it; the window is then closed (Cancel) if the action left it open. True if it ended with
        // OK; shown: the first message other than the restart question.
        static bool ShowOptions(Action<OptionsWindow> action, out string shown)
        {
            Exception error = null;
            bool accepted = false;
            bool done = false;
            string message = null;
            var reader = new Thread(() => message = ReadAndCloseMessageBoxes(() => Volatile.Read(ref done)));
            reader.IsBackground = true;
            reader.Start();
            Topten.GuiKit.Timer.OneShot(0.2, () =>
            {
                var window = Window.AllWindows.OfType<OptionsWindow>().Single();
                try
                {
                    action(window);
                }
                catch (Exception x)
                {
                    error = x;
                }
                accepted = error == null && window._modalSession.IsCancelled;
                if (!accepted)
                    window.InvokeClose();
            });
            OptionsWindow.ShowOptions(null, null, false);
            Volatile.Write(ref done, true);
            reader.Join();
            shown = message;
            if (error != null)
                throw new Exception("in the options window", error);
            return accepted;
        }

        // The program's start as far as the main window, with the settings in a folder of their
        // own. The engine host is one a thread: where another test's program holds it, this is
        // skipped.
        static AppHost Start(string folder)
        {
            Assert.SkipWhen(NativeHost.Current != null, "another test's program holds this thread's engine host");
            Toolkit.EnsureRun();
            DataDirectory.SetDataRoot(folder);
            CommandLineOptions.Instance ??= new CommandLineOptions();
            var host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
            AppHost.SetCurrent(host);
            UpdateChecker.Instance ??= new UpdateChecker();
            new MainWindow2();
            host.LoadPersistedState();
            DataDirectory.ResetDataRoot();
            return host;
        }

        static void Stop(AppHost host, string folder)
        {
            AppHost.SetCurrent(null);
            host.Dispose();
            Directory.Delete(folder, true);
        }

        // A setting changed on the page the options open at (General), OK: it is in the settings
        // file and a load of the settings reads it back.
        [Fact, Trait("Win32", "WineAlone")]
        public void ASettingChangedOnTheGeneralPageIsSavedAndLoadsBack()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var folder = Path.Combine(Path.GetTempPath(), "options-tests-" + Guid.NewGuid().ToString("N"));
            var host = Start(folder);
            try
            {
                var main = MainWindow2.Instance;
                bool before = main.MinimizeToTray;
                File.Delete(host.GetSessionStatePath());
                Assert.True(ShowOptions(window =>
                {
                    var page = window.Pages[window.SelectedPageIndex];
                    Assert.IsType<AppOptionsPage>(page);
                    var box = page.RootView.AllSubViews(true).OfType<CheckBox>().Single(x => x.Text == Cantabile.Resources.Localisation.OptionsMinimizeToTray);
                    box.Checked = !before;
                    window.InvokeOK();
                }, out string shown));
                Assert.Null(shown);

                Assert.Equal(!before, main.MinimizeToTray);
                Assert.True(File.Exists(host.GetSessionStatePath()));
                main.MinimizeToTray = before;
                host.LoadPersistedState();
                Assert.Equal(!before, main.MinimizeToTray);
                main.MinimizeToTray = before;
            }
            finally
            {
                Stop(host, folder);
            }
        }

        // Every page built (its controls filled from the settings), then OK: every page takes its
        // controls back without a message. The shortcut keys are one of the user's own: the
        // built-in ones are hidden strings here, which name no key.
        [Fact, Trait("Win32", "WineAlone")]
        public void EveryPageBuildsAndOkAppliesThemAll()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var folder = Path.Combine(Path.GetTempPath(), "options-tests-" + Guid.NewGuid().ToString("N"));
            var host = Start(folder);
            try
            {
                host.ShownUserWarnings |= Cantabile.UserWarnings.WasapiIsInputOnly;
                var keys = MainWindow2.Instance.ShortcutKeys.ToList();
                MainWindow2.Instance.ShortcutKeys.Clear();
                MainWindow2.Instance.ShortcutKeys.Add(new ShortcutKey("Ctrl+Shift+O", "tools.options"));
                bool accepted = ShowOptions(window =>
                {
                    for (int i = 0; i < window.Pages.Length; i++)
                        window.EnsurePageLoaded(i);
                    window.InvokeOK();
                }, out string shown);
                MainWindow2.Instance.ShortcutKeys.Clear();
                MainWindow2.Instance.ShortcutKeys.AddRange(keys);
                Assert.Null(shown);
                Assert.True(accepted);
            }
            finally
            {
                Stop(host, folder);
            }
        }

        // The MIDI clock page built and applied with nothing changed on it: the clock and MTC ports,
        // the sensitivity, the two switches and the MTC format stay as the settings had them.
        // Its lists are Win32 views: runs under Wine with the options tests, skipped here.
        [Fact, Trait("Win32", "WineAlone")]
        public void TheMidiClockPageAppliedUnchangedKeepsItsSettings()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            Assert.SkipWhen(NativeHost.Current != null, "another test's program holds this thread's engine host");
            Toolkit.EnsureRun();
            var host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
            AppHost.SetCurrent(host);
            try
            {
                host.GetMidiInputClockDevices().Add("Keys In");
                host.GetMidiOutputClockDevices().Add("Drums Out");
                host.GetMidiOutputMtcDevices().Add("Recorder Out");
                host.SetMidiClockSensitivity(MidiClockSensitivity.Slow);
                host.SetMidiClockIgnoreStartIfAlreadyPlaying(true);
                host.SetMidiClockWhileStopped(true);
                host.SetMidiMtcFrameRateFormat(3);

                var page = new MidiClockOptionsPage();
                page.CreateLayout();
                page.OnDidLoad();
                page.ApplyChanges();

                Assert.Equal(new[] { "Keys In" }, host.GetMidiInputClockDevices());
                Assert.Equal(new[] { "Drums Out" }, host.GetMidiOutputClockDevices());
                Assert.Equal(new[] { "Recorder Out" }, host.GetMidiOutputMtcDevices());
                Assert.Equal(MidiClockSensitivity.Slow, host.GetMidiClockSensitivity());
                Assert.True(host.GetMidiClockIgnoreStartIfAlreadyPlaying());
                Assert.True(host.GetMidiClockWhileStopped());
                Assert.Equal(3, host.GetMidiMtcFrameRateFormat());
            }
            finally
            {
                AppHost.SetCurrent(null);
                host.Dispose();
            }
        }

        // Until done, waits for message boxes, notes their texts and closes them: the question
        // whether to restart now is answered No, any other message is closed with OK.
        static string ReadAndCloseMessageBoxes(Func<bool> done)
        {
            string restart = Localizer.Translate(StringDecoder.GetString(1409956277), null);
            string shown = null;
            while (!done())
            {
                for (var box = DialogTests.FindWindowExW(IntPtr.Zero, IntPtr.Zero, "#32770", null); box != IntPtr.Zero; box = DialogTests.FindWindowExW(IntPtr.Zero, box, "#32770", null))
                {
                    string longest = DialogTests.MessageText(box);
                    if (longest.Length > 0)
                    {
                        DialogTests.PostMessageW(box, 0x0111, longest == restart ? 7 : 1, IntPtr.Zero);
                        if (longest != restart)
                            shown ??= longest;
                    }
                }
                Thread.Sleep(50);
            }
            return shown;
        }
    }
}
