/*
 * Detects an unclean previous exit by means of a marker file, pid.txt in the settings folder,
 * which holds the process id. Start runs at launch: if the file exists it shows this dialog, where
 * the user can tick options that switch off startup steps. On OK those choices are copied into the
 * public static flags for later startup code to read; Cancel makes Start return false. Start then
 * rewrites the file and Stop deletes it on a clean shutdown, so a file left behind means a crash
 * or another running instance. Both methods do nothing in dump mode or when the DisableCrashCheck
 * debug flag is set.
 */
using Cantabile.Dialogs;
using Topten.GuiKit;
using System.Linq;
using System.IO;

namespace Cantabile.Dialogs
{
    class CrashCheckDialog : Dialog
    {
        /// <summary>
        /// These flags stay false unless the user confirms the dialog with the matching boxes
        /// ticked; only OnOK sets them.
        /// </summary>
        public static bool DontStartAudioEngine;
        public static bool DontReloadSong;
        public static bool DontReloadSettings;
        public static bool DontRescanPlugins;
        public static bool DisableOpenGLRendering;

        CheckBox _checkBoxDontStartEngine;
        CheckBox _checkBoxDontReloadSong;
        CheckBox _checkBoxDontReloadSettings;
        CheckBox _checkBoxDontRescanPlugins;
        CheckBox _checkBoxDisableOpenGLRendering;


        /// <summary>
        /// Returns false only when the dialog is cancelled. If the file cannot be written, the
        /// error is swallowed and startup goes on without a marker, so the next run would not
        /// detect an unclean exit.
        /// </summary>
        public static bool Start()
        {
            // Headless mode we don't do any checking
            if (CommandLineOptions.Instance.GetDump())
                return true;

            // Debug flags
            if ((CantabileApp.Instance.DebugFlags & DebugFlags.DisableCrashCheck) != 0)
                return true;

            // Crash check file found means previous exit didn't happen cleanly
            //  .. whether its a crash, or another instance is running
            if (File.Exists(CrashCheckFile))
            {
                // Show Crash Check Dialog
                if (!new CrashCheckDialog().DoModal())
                    return false;
            }

            // Write the crash check file
            try
            {
                // Overwrites any old marker with the current process id on the first line,
                // followed by an explanatory line. The format string goes through Translation.T.
                File.WriteAllText(CrashCheckFile, string.Format(Translation.T("{0}\nExistence of this file indicates Cantabile is either running, or didn't shutdown cleanly"), System.Diagnostics.Process.GetCurrentProcess().Id));
            }
            catch
            {
                // ignored
            }


            return true;
        }

        /// <summary>
        /// The early return is needed because CrashCheckFile reads
        /// CantabileApp.Instance.SettingsFolder, and Path.Combine throws on a null path.
        /// </summary>
        public static void Stop()
        {
            // Not if not fully initialized
            if (CantabileApp.Instance == null || CantabileApp.Instance.SettingsFolder == null)
                return;     

            // Headless mode we don't do any crash checking
            if (CommandLineOptions.Instance.GetDump())
                return;

            // Debug flags
            if ((CantabileApp.Instance.DebugFlags & DebugFlags.DisableCrashCheck) != 0)
                return;

            // Remove the crash chack file
            try
            {
                // Deleting the file is what marks this exit as clean. If the delete fails, the
                // next start shows the dialog.
                File.Delete(CrashCheckFile);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// The path is rebuilt on each use from the current settings folder, so the app instance
        /// and its SettingsFolder must already be set.
        /// </summary>
        static string CrashCheckFile
        {
            get
            {
                return Path.Combine(CantabileApp.Instance.SettingsFolder, "pid.txt");
            }
        }


        public CrashCheckDialog()
        {
            Title = Translation.T("Cantabile Crash Recovery");

            Content = new LinearLayout(Orientation.Horizontal)
            {
                Spacing = 10,
                Padding = 10,

                InitSubViews = new View[]
                {
                    new ImageView("CantabileIcon.png", Gravity.TopCenter)
                    {
                        Width = 48, 
                        Height = 48,
                        MarginTop = 5,
                    },

                    new LinearLayout() 
                    { 
                        Spacing = 8,
                        InitSubViews = new View[]
                        {
                            new TextView { Text = Translation.T("The last time Cantabile was run it didn't shutdown cleanly.") },
                            new TextView 
                            { 
                                Text = Translation.T("If you're having trouble restarting, you might like to use the following\noptions to disable normal startup functionality and regain control."),
                                MarginTop = -5,
                            },

                            // Options
                            new LinearLayout()
                            {
                                MarginLeft = 10,
                                InitSubViews = new View[]
                                {
                                    _checkBoxDontStartEngine = new CheckBox(Translation.T("Don't start the audio &engine")),
                                    _checkBoxDontReloadSong = new CheckBox(Translation.T("Don't reload the last &song")),
                                    _checkBoxDontRescanPlugins = new CheckBox(Translation.T("Don't scan &plugin folders")),
                                    _checkBoxDontReloadSettings = new CheckBox(Translation.T("&Don't reload any settings (last resort, all settings will be lost)")),
                                    _checkBoxDisableOpenGLRendering = new CheckBox(Translation.T("Disable &GPU accelerated rendering")),
                                }
                            },

                            new OKCancelButtons(),
                        }
                    },

                }
            };
        }

        /// <summary>
        /// Gives focus to the first Button that AllSubViews yields. First throws if the content
        /// holds no Button.
        /// </summary>
        protected override void OnWillOpen()
        {
            (Content as View).AllSubViews().OfType<Button>().First().TakeFocus(false);
        }

        /// <summary>
        /// Flags are copied only here, so Cancel leaves them at their earlier values.
        /// </summary>
        protected override void OnOK()
        {
            DontStartAudioEngine = _checkBoxDontStartEngine.Checked;
            DontReloadSong = _checkBoxDontReloadSong.Checked;
            DontRescanPlugins = _checkBoxDontRescanPlugins.Checked;
            DontReloadSettings = _checkBoxDontReloadSettings.Checked;
            DisableOpenGLRendering = _checkBoxDisableOpenGLRendering.Checked;
            base.OnOK();
        }
    }
}
