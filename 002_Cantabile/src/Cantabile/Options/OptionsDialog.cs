/*
 * Runs the modal options dialog, either as the full settings dialog or as a first-run wizard with
 * fewer pages. While the dialog is open, Show stops the network server and the audio engine.
 * Afterwards it saves the settings, rescans plugins if the plugin path changed, and may offer a
 * restart. Otherwise it brings the engine and server back up and notifies listeners. The dialog
 * remembers the last page by its title so it can reopen on that page.
 */
using Cantabile.Environment;
using Cantabile.Guis;
using Cantabile.Plugins;
using System;
using System.Linq;
using Topten.GuiKit;


namespace Cantabile.Options
{
    class OptionsDialog : Topten.GuiKit.OptionsDialog
    {
        public static void Show(Type showPageType, bool wizard = false)
        {
            MainWindow.Instance.RestartNeeded = false;

            // The server and engine stay stopped for the whole time the dialog is open, and both
            // are started again below.
            CantabileApp.Instance.NetworkServer.Stop();

            // An engine that failed to start also counts as running, so closing the dialog tries
            // to start it again.
            bool engineWasRunning = CantabileApp.Instance.Environment.IsStarted || CantabileApp.Instance.EngineStartError != null;
            CantabileApp.Instance.StopEngine();

            var pdb = CantabileApp.Instance.PluginDatabase;
            // The path is captured before the dialog opens so a change to it can trigger a rescan.
            string enabledVstPluginPath = pdb.EnabledVstPluginPath;

            var dlg = new OptionsDialog(showPageType, wizard);
            dlg.MinimumSize = new Size(wizard ? 655 : 800, wizard ? 520 : 560);

            if (dlg.DoModal())
            {
                CantabileApp.Instance.OnSettingsChanged();
                CantabileApp.Instance.SaveSettings();

                if (pdb.EnabledVstPluginPath != enabledVstPluginPath)
                {
                    // Only runs when OK was pressed and the enabled plugin path actually changed.
                    pdb.Scan(true);
                }

                // Restart needed?
                if (MainWindow.Instance.RestartNeeded && Topten.GuiKit.MessageBox.PromptYesNo(Translation.T("Cantabile needs to restart to apply some changes to settings.  Restart now?")))
                {
                    MainWindow.Instance.Restart();
                    // Returns early, so neither the engine nor the network server is started again
                    // in this process.
                    return;
                }
            }

            // This path also runs after Cancel, so closing the dialog without changes still
            // restores the engine.
            if (engineWasRunning)
            {
                CantabileApp.Instance.StartEngine();
            }
            else if (CantabileApp.Instance.Song!=null)
            {
                // Update racks just in case loopback ports were enabled/disabled
                CantabileApp.Instance.RouteManager.StartUpdate("options changed");
                CantabileApp.Instance.RouteManager.EndUpdate();
            }

            CantabileApp.Instance.NetworkServer.Start();
            
            MainWindow.Instance.FireOptionsChanged();
        }

        public OptionsDialog(Type showPageType, bool wizard) : base(wizard)
        {
            if (wizard)
            {
                Pages = new OptionsPage[] 
                {
                    new WelcomePage(),
                    new AudioEnginePage(),
                    new AudioPortsPage(),
                    new MidiPortsPage(),
                    new PluginsPage(),
                };

                // The wizard keeps neither a preselected page nor a remembered page.
                Title = string.Format(Translation.T("Welcome to {0}"), Edition.ApplicationName);
            }
            else
            {
                var pages = new System.Collections.Generic.List<OptionsPage>() 
                {
                    new GeneralPage(),
                    new AudioEnginePage(),
                    new AudioPortsPage(),
                    new MidiPortsPage(),
                    new PluginsPage(),
                    new StartupPage(),
                    new FileLocationsPage(),
                    new KeyboardPage(),
                    new ColorsPage(),
                    new HotKeysPage(),
                    new MiscPage(),
                    new DiagnosticsPage(),
                    new AboutPage(),
                };

                // Insert record page before startup page
                if (Edition.Has(Feature.AudioRecording))
                {
                    // Add recording page
                    pages.Insert(pages.IndexWhere(x => x is StartupPage), new RecordingPage());
                    // Each index is looked up again after the previous insert has shifted the
                    // list, so ExternalToolsPage lands just before MiscPage.
                    pages.Insert(pages.IndexWhere(x => x is MiscPage), new ExternalToolsPage());
                }

                Pages = pages.ToArray();
                if (showPageType == null)
                {
                    // Default to showing last selected page
                    var page = Pages.FirstOrDefault(x => x.Title == MainWindow.Instance.LastSelectedOptionsPage);
                    // The saved title is matched against page titles. If no page matches, page is
                    // null and the index is -1.
                    SelectedPageIndex = Array.IndexOf(Pages, page);
                }
                else
                {
                    // An exact type match is required, so a subclass of showPageType is not
                    // selected.
                    var page = Pages.FirstOrDefault(x => x.GetType() == showPageType);
                    SelectedPageIndex = Array.IndexOf(Pages, page);
                }
            }

        }

        void SaveSelectedPage()
        {
            // Wizard sessions do not overwrite the remembered page.
            if (!WizardMode)
            {
                // The title is stored because the constructor matches the remembered page by
                // title.
                MainWindow.Instance.LastSelectedOptionsPage = Pages[SelectedPageIndex].Title;
            }
        }

        protected override void OnOK()
        {
            // The selected page is recorded on both OK and close, so it is remembered however the
            // dialog ends.
            SaveSelectedPage();
            base.OnOK();
        }

        public override void OnClose()
        {
            SaveSelectedPage();
            base.OnClose();
        }
    }
}
