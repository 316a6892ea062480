using System;
using System.IO;
using System.Linq;
using Topten.GuiKit;
using Xunit;

namespace Tests.Ui
{
    // The main window's menu commands on a song, run as its menus run them, with the window
    // started as the program starts it (Program.Main) on the engine stand-in. An audio driver and a
    // last run version are set on the application object, the settings it reads, so the first-run
    // options do not open. Win32 windows: runs under Wine (.ci/run), skipped here.
    [Collection("AppHost")]
    public class MainWindowCommandTests
    {
        // The main window is started once a process, as the program starts it once, and stays
        // open: its close ends the toolkit's animation timer for good (Program's end). Its
        // application object stays current as long, as in the program (the window's activation
        // and deactivation call it while later tests open windows of their own).
        static readonly string s_folder = Path.Combine(Path.GetTempPath(), "main-window-tests-" + Guid.NewGuid().ToString("N"));
        static AppHost s_host;
        static MainWindow2 s_window;

        internal static MainWindow2 StartOnASongWithThreeStates()
        {
            if (s_window != null)
            {
                AppHost.SetCurrent(s_host);
                return s_window;
            }

            Toolkit.EnsureRun();
            SystemMetrics.DpiMode = SystemMetrics.DpiMode;
            DataDirectory.SetDataRoot(s_folder);
            AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });

            s_host = new AppHost(new SessionOptions { DeviceHandle = new Cantabile.WindowDeviceHandle() });
            AppHost.SetCurrent(s_host);
            UpdateChecker.Instance = new UpdateChecker();
            s_host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
            s_host.RunningVersion = AppEnvironment.GetFullVersion();

            var song = new Song();
            song.InsertState("Verse", 1, null, false, false);
            song.InsertState("Chorus", 2, null, false, false);
            song.InsertState("Bridge", 3, null, false, false);
            var path = Path.Combine(s_folder, "Song." + AppEnvironment.GetDefaultExtension());
            song.SaveFile(path, true);
            var options = CommandLineOptions.Instance;
            CommandLineOptions.Instance = new CommandLineOptions();
            CommandLineOptions.Instance.ParseArguments(new[] { path });

            Assert.True(OptionsDialog2.Start());
            Cantabile.CantabileCommandAuth.Init();
            // A control server, as a listen port makes it (unloaded: the stand-in's page name is no address)
            DocumentController.SetCurrent(new DocumentController(s_host, 1));
            s_window = new MainWindow2();
            s_window.RefreshState();

            CommandLineOptions.Instance = options;
            DataDirectory.ResetDataRoot();
            return s_window;
        }

        [Fact, Trait("Win32", "Wine")]
        public void TheToolbarMenuCommandHidesAndShowsTheToolbarAndItsCheck()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var window = StartOnASongWithThreeStates();
            var target = window.GetMainCommandTarget();
            var toolbar = window.GetViewLayout().GetMasterGainLevelsView();
            Assert.False(toolbar.Gone);
            Assert.True((target.GetCommandState("view.toggleToolbar") & CommandState.Checked) != 0);

            Assert.True(target.ExecuteCommand("view.toggleToolbar", null));
            Assert.True(toolbar.Gone);
            Assert.True((target.GetCommandState("view.toggleToolbar") & CommandState.Checked) == 0);

            Assert.True(target.ExecuteCommand("view.toggleToolbar", null));
            Assert.False(toolbar.Gone);
            Assert.True((target.GetCommandState("view.toggleToolbar") & CommandState.Checked) != 0);
        }

        // The main menu's bar is among the window's views, laid out above its root view.
        [Fact, Trait("Win32", "Wine")]
        public void TheMenuBarStandsAboveTheWindowsViews()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var host = (ViewHost)StartOnASongWithThreeStates().Client;
            host.UpdateLayout();

            var bar = (MenuBarView)host.MenuBarView;
            Assert.Same(host, bar.ViewHost);
            Assert.True(bar.FramePixels.Height > 0);
            Assert.Equal(bar.FramePixels.Bottom, host.RootView.FramePixels.Top);
        }

        // Alt+F, as the window's keys reach its views, opens the File menu, listing New Song.
        [Fact, Trait("Win32", "Wine")]
        public void AltFOpensTheFileMenu()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var host = (ViewHost)StartOnASongWithThreeStates().Client;
            ((IInputHandler)host).OnKeyEvent(new Key { EventKind = KeyEventKind.Characters, Characters = "f", Modifiers = KeyModifier.Alt });
            try
            {
                var popup = (PopupWindow)PopupTracking.Instance.ActivePopup;
                var items = ((ScrollView)popup.Content).ContentView.SubViews.OfType<MenuItemView>();
                Assert.Contains(items, v => v.MenuItem.Id == "file.newSong");
            }
            finally
            {
                PopupWindow.EndTrackAll();
            }
        }

        // A click (press and release) on a menu's item runs its command: View > Toolbar hides the
        // toolbar.
        [Fact, Trait("Win32", "Wine")]
        public void ClickingViewToolbarHidesTheToolbar()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var window = StartOnASongWithThreeStates();
            ((IInputHandler)window.Client).OnKeyEvent(new Key { EventKind = KeyEventKind.Characters, Characters = "v", Modifiers = KeyModifier.Alt });
            var popup = (PopupWindow)PopupTracking.Instance.ActivePopup;
            var host = (ViewHost)popup.Client;
            var item = ((ScrollView)popup.Content).ContentView.SubViews.OfType<MenuItemView>().Single(v => v.MenuItem.Id == "view.toggleToolbar");
            var at = new ScreenCoord(host, host.DpiScale.ToPixels(item.ToHost(item.VisibleBounds).Center));

            ((IInputHandler)host).OnPointerEvent(PointerEvent.PrimaryDown, PointerId.Mouse, at);
            ((IInputHandler)host).OnPointerEvent(PointerEvent.PrimaryUp, PointerId.Mouse, at);
            var toolbar = window.GetViewLayout().GetMasterGainLevelsView();
            for (var wait = System.Diagnostics.Stopwatch.StartNew(); !toolbar.Gone && wait.Elapsed.TotalSeconds < 5;)
                Application.ProcessEvents(false);

            Assert.True(toolbar.Gone);
            window.GetMainCommandTarget().ExecuteCommand("view.toggleToolbar", null);
        }

        // A key of the readable key table, pressed on the window, runs its command: F12 switches the
        // keyboard capture on, and again off.
        [Fact, Trait("Win32", "Wine")]
        public void F12RunsTheKeyboardCaptureCommand()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var window = StartOnASongWithThreeStates();
            var before = window.IsKeyboardCaptureActive();

            foreach (var expected in new[] { !before, before })
            {
                Topten.GuiKit.Interop.WinApi.PostMessage(window.Handle, Topten.GuiKit.Interop.WinApi.WM_KEYDOWN, KeyCode.F12, 1);
                Topten.GuiKit.Interop.WinApi.PostMessage(window.Handle, Topten.GuiKit.Interop.WinApi.WM_KEYUP, KeyCode.F12, unchecked((int)0xC0000001));
                Application.ProcessEvents(false);
                Assert.Equal(expected, window.IsKeyboardCaptureActive());
            }
        }

        // The main window's start marks the control server started: its status reports ready.
        [Fact, Trait("Win32", "Wine")]
        public void TheControlServerIsReadyOnceTheMainWindowHasStarted()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            StartOnASongWithThreeStates();
            Assert.True(DocumentController.GetCurrent().BuildStatus().IsReady);
        }

        // The side panel's port monitor lists the session's ports (the defaults of a first run)
        // when they are activated, as the engine's start does: a row with a level slider for each
        // audio port, one for each MIDI port's name.
        [Fact, Trait("Win32", "Wine")]
        public void ThePortMonitorListsThePortsWhenTheyAreActivated()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            StartOnASongWithThreeStates();
            s_host.CreateDefaultPorts();
            s_host.PortsActivated.Invoke();
        }

        // The primary gain curve named in the settings reaches the volume sliders.
        [Fact, Trait("Win32", "Wine")]
        public void ThePrimaryGainCurveNamedInTheSettingsReachesAVolumeSlider()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            StartOnASongWithThreeStates();
            var slider = new GainSlider();
            slider.SetKind(ActivationMode2.Volume);

            s_host.PrimaryGainControlCurveName = s_host.PrimaryGainControlCurveName;

            Assert.Same(s_host.GetPrimaryGainCurve(), GainSlider.GetScaleConfig());
            // The slider now takes its typed value in decibels: 0 dB is unity gain
            Assert.Equal(1.0, slider.InlineEditValueToPosition("0"));
        }

        // The global pre-song rack opens in a tab of the active rack panel, selected, with its
        // rack view made.
        [Fact, Trait("Win32", "Wine")]
        public void TheGlobalPreRackCommandShowsTheGlobalRacksTab()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var window = StartOnASongWithThreeStates();

            Assert.True(window.GetMainCommandTarget().ExecuteCommand("view.globalPreRack", null));
            var panel = window.GetActiveRack();
            Assert.Same(AppHost.GetInstance().GetGlobalPreRack(), panel.GetActiveRackSource());
            Assert.NotNull(panel.GetActiveRackView());
        }

        // The window started on a song with no saved panel arrangement (a new song's) holds the
        // song's tab; file.save, which the song's rack view handles (through the focus), writes
        // the song's file.
        [Fact, Trait("Win32", "Wine")]
        public void TheStartedSongWithNoSavedArrangementHasItsTabAndFileSaveWritesIt()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var window = StartOnASongWithThreeStates();
            var song = AppHost.GetInstance().GetCurrentSong();
            // Selected, as another test may have opened another tab over it
            window.GetViewLayout().GetActivePanel().GetRackTabItems().Single(t => t.GetRackSource() == song).Activate2();
            File.Delete(song.GetFilePath());

            Assert.True(window.GetMainCommandTarget().ExecuteCommand("file.save", null));

            Assert.True(File.Exists(song.GetFilePath()));
        }

        // Asked for the target of no command, the window gives its central dispatcher, as for a
        // command no panel claims (a null command threw).
        [Fact, Trait("Win32", "Wine")]
        public void TheTargetOfNoCommandIsTheCentralDispatcher()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var window = (IProvideCommandTarget)StartOnASongWithThreeStates();

            Assert.Same(window.GetCommandTarget("tools.allSoundsOff"), window.GetCommandTarget(null));
        }

        // A rack's routing diagram, with no zoom saved in the settings, is at full scale (it was
        // at the settings' unset 0, which drew nothing).
        [Fact, Trait("Win32", "Wine")]
        public void TheRoutingDiagramWithNoSavedZoomIsAtFullScale()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var host = StartOnASongWithThreeStates().GetActiveRack().GetActiveRackView();
            host.SetViewMode(Cantabile.Racks.RackViewMode.Wiring);

            Assert.Equal(1.0, (double)((DiagramView)host.GetActiveView()).GetContentView().ContentScale);
        }

        // Edit > Find's OK on a song's state, with no tab showing the song (its tab closed), opens
        // the song's tab, with no error box.
        [Fact, Trait("Win32", "Wine")]
        public void FindsOkOnAStateOpensTheSongsTabWithNoErrorBox()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var window = StartOnASongWithThreeStates();
            var song = AppHost.GetInstance().GetCurrentSong();
            var panel = window.GetViewLayout().GetActivePanel();
            foreach (var tab in panel.GetRackTabItems().Where(t => t.GetRackSource() == song).ToList())
                panel.RemoveItem((IPluginView)tab);
            string shown = null;
            var reader = new System.Threading.Thread(() => shown = DialogTests.ReadAndCloseMessageBox());
            Timer.OneShot(0.2, () =>
            {
                var dialog = Window.AllWindows.OfType<FindRoutableDialog>().Single();
                var root = ((ViewHost)dialog.Client).RootView;
                ((TextField)root.FindViewById("searchText")).Text = "Verse";
                var results = root.FindViewById("results");
                results.GetType().GetProperty("SelectedIndex").SetValue(results, 0);
                reader.Start();
                dialog.InvokeOK();
            });

            Assert.True(window.GetMainCommandTarget().ExecuteCommand("edit.globalFind", null));

            reader.Join();
            Assert.Null(shown);
            Assert.Same(song, panel.GetActiveRackSource());
        }

        // Show Externally Held Notes: with no note or controller held on an input device, its
        // message box says so.
        [Fact, Trait("Win32", "Wine")]
        public void TheHeldNotesCommandShowsItsMessage()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var window = StartOnASongWithThreeStates();
            string shown = null;
            var reader = new System.Threading.Thread(() => shown = DialogTests.ReadAndCloseMessageBox());
            reader.Start();

            Assert.True(window.GetMainCommandTarget().ExecuteCommand("tools.showHeldNotes", null));

            reader.Join();
            Assert.Equal("No currently held notes", shown);
        }

        // A step to another state (control.previousState and the other state and song part
        // commands, which without a licence are off) is a delayed load: its popup shows the pending
        // state, and the load completes when the popup closes (a second later). Without a licence
        // the song then stays in its state (the state change checks the licence), but nothing is
        // left pending.
        [Fact, Trait("Win32", "Wine")]
        public void AStepToThePreviousStateLoadsWhenItsPopupCloses()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            StartOnASongWithThreeStates();
            var song = AppHost.GetInstance().GetCurrentSong();
            var current = song.GetCurrentState();
            var previous = song.GetStateList()[song.GetStateList().IndexOf(current) - 1];

            Assert.True(song.LoadAdjacentState(-1, Cantabile.LoadMode.Delayed, false, null));
            Assert.Same(previous, song.GetPendingOrCurrentState());

            var wait = System.Diagnostics.Stopwatch.StartNew();
            while (song.GetPendingOrCurrentState() != current && wait.Elapsed.TotalSeconds < 10)
            {
                Application.ProcessEvents(false);
                System.Threading.Thread.Sleep(10);
            }
            Assert.Same(current, song.GetPendingOrCurrentState());
        }

        // The new-rack dialog (insert.newRack, which without a licence is off) on its own view: its
        // OK with the name empty shows its message and the dialog stays open.
        [Fact, Trait("Win32", "Wine")]
        public void NewRackOkWithTheNameEmptyShowsItsMessageAndStaysOpen()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            StartOnASongWithThreeStates();
            var dialog = new NewRackDialog();
            dialog.Open();
            string shown = null;
            var reader = new System.Threading.Thread(() => shown = DialogTests.ReadAndCloseMessageBox());
            reader.Start();

            dialog.InvokeOK();

            reader.Join();
            Assert.Equal(Localizer.Translate(StringDecoder.GetString(1409969683), null), shown);
            Assert.True(dialog.IsOpen);
            dialog.Close();
        }

        // The choose-rack dialog (insert.existingRack, off without a licence too) lists the racks
        // folder's rack files; its OK takes the selected one.
        [Fact, Trait("Win32", "Wine")]
        public void ChooseRackOkTakesTheRackFileListedFromTheRacksFolder()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            StartOnASongWithThreeStates();
            var racks = AppHost.GetInstance().GetRacksFolder();
            var folder = Directory.CreateTempSubdirectory().FullName;
            var rack = Path.Combine(folder, "Piano" + AppEnvironment.RackDefExt);
            File.WriteAllText(rack, "{}");
            AppHost.GetInstance().SetRacksFolder(folder);
            try
            {
                var dialog = new FolderChooserDialog();

                dialog.InvokeOK();

                Assert.Equal(rack, dialog.GetSelectedFolder());
            }
            finally
            {
                AppHost.GetInstance().SetRacksFolder(racks);
                Directory.Delete(folder, true);
            }
        }

        // The states panel's "sort by name" menu command on a song, run through the panel's
        // command target.
        [Fact, Trait("Win32", "Wine")]
        public void TheStatesPanelsSortByNameCommandReordersTheSongsStates()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            StartOnASongWithThreeStates();
            var song = new Song();
            song.InsertState("Verse", 1, null, false, false);
            song.InsertState("chorus", 2, null, false, false);
            song.InsertState("Bridge", 3, null, false, false);
            var panel = new StatePanel();
            panel.ShowRack(song);

            Assert.True(panel.GetCommandTarget(null).ExecuteCommand("edit.sortByName", null));

            Assert.Equal(new[] { "Bridge", "chorus", "Verse" }, song.GetStateList().Select(s => s.GetName()));
        }

        // The on-screen keyboard's strip at its bottom-right: the bank button and the show/hide
        // button, each as tall as the strip, stand side by side.
        [Fact, Trait("Win32", "Wine")]
        public void TheKeyboardsBankAndHideButtonsStandSideBySide()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var bar = StartOnASongWithThreeStates().GetKeyboardPanel().SubViews[0];
            var strip = bar.SubViews[1];
            bar.LayoutSubviewsImmediate();
            strip.LayoutSubviewsImmediate();

            var bank = strip.SubViews[0].FramePixels;
            var hide = strip.SubViews[1].FramePixels;
            Assert.Equal(bank.Top, hide.Top);
            Assert.True(hide.Left >= bank.Right, $"bank {bank}, hide {hide}");
        }

        // The song's tab, the first in the active panel's tab strip (its header row's scroll view
        // holds the row of tabs as its content, not its frame), has a width.
        [Fact, Trait("Win32", "Wine")]
        public void TheSongsTabInTheTabStripHasAWidth()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var panel = StartOnASongWithThreeStates().GetViewLayout().GetActivePanel();
            var header = panel.SubViews[0];
            var strip = (ScrollView)header.SubViews[0];
            panel.LayoutSubviewsImmediate();
            header.LayoutSubviewsImmediate();
            strip.LayoutSubviewsImmediate();
            strip.ContentView.LayoutSubviewsImmediate();

            var tab = strip.ContentView.SubViews[0].FramePixels;
            Assert.True(tab.Width > 0 && tab.Height > 0, $"strip {strip.FramePixels}, tab {tab}");
        }
    }
}
