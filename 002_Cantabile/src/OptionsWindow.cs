/*
 * Shows the modal application settings dialog and stops and restarts the engine and services
 * around it, so that changed settings take effect. ShowOptions records the running state and
 * plugin search paths, then runs the dialog. On OK it saves state, reapplies settings, rescans
 * plugins if the paths changed, and may restart the app. The constructor builds either a short
 * first-run page set or the full set with feature-gated pages, then selects the requested or
 * last-used page. That page is stored again on OK or close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

//------------------
// # App Settings
sealed class OptionsWindow : OptionsDialog
{
    public static void ShowOptions(Type selectedPage, object selectedPageParam, bool first)
    {
        OptionsDialog2.FifthOptionChecked = false;
        MainWindow2.Instance.SetReloading(false);
        AppHost.GetInstance().StopEngine();

        // Read after the engine stops but before the services stop. A stored engine startup
        // exception also counts, so services come back afterwards even after a failed engine
        // start.
        bool wasRunning = AppHost.GetInstance().IsServerRunning() || AppHost.GetInstance().GetEngineStartupException() != null;

        AppHost.GetInstance().StopServices();

        // Remember the plugin search paths
        var catalog = AppHost.GetInstance().GetPluginCache();
        string searchPaths = catalog.GetSearchPaths();

        // Show it
        var dlg = new OptionsWindow(selectedPage, selectedPageParam, first)
        {
            MinimumSize = new Size(first ? 655 : 800, first ? 570 : 610),
            Size = new Size(800, 610),
        };
        if (dlg.DoModal())
        {
            AppHost.GetInstance().SavePersistedState();
            // Settings are saved before they are applied, so the reporter and host see the
            // values just saved.
            CrashReporting.Configure(false);
            AppHost.GetInstance().RefreshRackState();

            // Compared with the paths captured before the dialog, so plugins are rescanned only
            // when the paths changed.
            if (catalog.GetSearchPaths() != searchPaths)
            {
                catalog.ScanPlugins(true);
            }

            // When the restart is confirmed the method returns here, leaving engine and services
            // stopped.
            if (MainWindow2.Instance.IsReloading() && MessageBox.PromptYesNo(Localizer.Translate(StringDecoder.GetString(1409956277), null)))
            {
                MainWindow2.Instance.RequestRestart();
                return;
            }
        }

        // Reached after a cancel or a declined restart; services restart only if they were running
        // before.
        if (wasRunning)
        {
            AppHost.GetInstance().StartServices();
        }

        AppHost.GetInstance().StartEngine();
        MainWindow2.Instance.NotifyMidiRouteChanged();
    }

    public object target;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="selectedPage">The initial page to be selected</param>
    /// <param name="first">Whether this is the "first run" options window</param>
    public OptionsWindow(Type selectedPage, object selectedPageParam, bool first) : base(first)
    {
        target = selectedPageParam;

        if (first)
        {
            Pages = new OptionsPage[]
            {
                new AboutPage2(),
                new AudioSettingsPage(),
                new ListOptionsPage(),
                new MidiOptionsPage(),
                new Cantabile.Options.PluginsPage(),
            };
            Title = string.Format(Localizer.Translate(StringDecoder.GetString(1409956258), null), AppEnvironment.documentsFolderName);
            return;
        }

        // Build list of pages
        var pages = new List<OptionsPage>()
        {
            new AppOptionsPage(),
            new AudioSettingsPage(),
            new ListOptionsPage(),
            new MidiOptionsPage(),
            new Cantabile.Options.PluginsPage(),
            new StartupOptionsPage(),
            new PathsOptionsPage(),
            new PlaybackOptionsPage(),
            new PaletteOptionsPage(),
            new ShortcutKeysPage(),
            new SystemOptionsPage(),
            new AudioOptionsPage(),
            new AboutPage()
        };

        if (AppEnvironment.IsFormatEnabled(FeatureFlag.MidiClock))
        {
            // Each feature-gated page is inserted at the position of the named page, so it appears
            // before that page.
            pages.Insert(EnumerableExtensions.FindIndex(pages, x => x is Cantabile.Options.PluginsPage), new MidiClockOptionsPage());
        }

        if (AppEnvironment.IsFormatEnabled(FeatureFlag.Recording))
        {
            pages.Insert(EnumerableExtensions.FindIndex(pages, x => x is StartupOptionsPage), new RecordingOptionsPage());
            pages.Insert(EnumerableExtensions.FindIndex(pages, x => x is SystemOptionsPage), new ExtraOptionsPageTwo());
        }

        // Set pages
        Pages = pages.ToArray();

        // Select page
        if (selectedPage == null)
        {
            // With no requested type, the page whose title matches the stored last page is
            // selected; no match gives an index of -1.
            var page = Pages.FirstOrDefault(x => x.Title == MainWindow2.Instance.LastSelectedOptionsPage);
            SelectedPageIndex = Array.IndexOf(Pages, page);
        }
        else
        {
            var page = Pages.FirstOrDefault(x => x.GetType() == selectedPage);
            SelectedPageIndex = Array.IndexOf(Pages, page);
        }
    }

    void SaveLastSelectedPage()
    {
        // Skipped in wizard mode, so the stored last page is left as it was.
        if (!WizardMode)
        {
            MainWindow2.Instance.LastSelectedOptionsPage = Pages[SelectedPageIndex].Title;
        }
    }

    protected override void OnOK()
    {
        SaveLastSelectedPage();
        base.OnOK();
    }

    public override void OnClose()
    {
        SaveLastSelectedPage();
        base.OnClose();
    }

    protected override void OnWillOpen()
    {
        // Placement is restored before the window opens and saved again in OnWillClose.
        Placement = MainWindow2.Instance.OptionsWindowPlacement;
        base.OnWillOpen();
    }

    protected override void OnWillClose()
    {
        MainWindow2.Instance.OptionsWindowPlacement = Placement;
        base.OnWillClose();
    }
}
