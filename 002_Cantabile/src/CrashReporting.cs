/*
 * Installs a crash handler for the running app, and on the reporter side turns a captured crash
 * into a report the user can review. Install creates the shared CrashDump, records the command
 * line and routes the toolkit's unhandled exceptions to it. Configure later adds licence details
 * to the same dump data, and Uninstall undoes Install. ShowCrashReport opens its own CrashDump and
 * waits for the capture to finish. It then bundles the dump, its data as JSON and any log and
 * diagnostic files into a report, shown in a modal window whose StoreUserDetails adds the user's
 * details.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Topten.GuiKit;
using Topten.JsonKit;

internal sealed partial class CrashReporting
{
    /// <summary>
    /// Set only by Install and cleared by Uninstall; null means crash handling is not installed,
    /// which makes Configure do nothing.
    /// </summary>
    private static CrashDump crashDump;

    public static bool Install()
    {
        // Calling Install again while installed changes nothing.
        if (crashDump != null)
        {
            return true;
        }

        // With a listen port on the command line, no dump is created and no handler is set, though
        // the call still reports success.
        if (CommandLineOptions.Instance.HasListenPort())
        {
            return true;
        }

        crashDump = new CrashDump();
        crashDump.SetData("commandLine", Environment.CommandLine);
        NativeBridge.ReleaseHandle(crashDump.SharedMemory);
        // Assigned last, so the handler can only run once crashDump exists.
        Application.ExceptionHandler = (Exception ex) => OnUnhandledException(ex);
        return true;
    }

    public static bool Uninstall()
    {
        if (crashDump == null)
        {
            return true;
        }

        // The handler is removed before the dump is disposed and cleared, so an exception in
        // between can't reach a null or disposed crashDump.
        Application.ExceptionHandler = null;
        NativeBridge.InitializeAudio();
        crashDump.Dispose();
        // Clearing it lets a later Install set everything up again.
        crashDump = null;
        return true;
    }

    /// <summary>
    /// An unhandled exception starts the crash reporter (which captures this process and ends it);
    /// when the reporter can't be started, the toolkit's own fatal path follows.
    /// </summary>
    private static bool? OnUnhandledException(Exception ex)
    {
        crashDump.StartCapture(ex);
        return null;
    }

    /// <summary>
    /// Puts what the report needs from the settings just loaded into the crash data: the licence
    /// holder and serial (the report's registration name and tag). The flag makes a crash show
    /// how to start the reporter instead of starting it.
    /// </summary>
    public static void Configure(bool debugReporter)
    {
        if (crashDump == null)
        {
            return;
        }

        crashDump.DebugCrashReporter = debugReporter;
        var license = AppEnvironment.GetCurrentDocument();
        // With no current document the registration entries are left out, and StoreUserDetails
        // then skips them as well.
        if (license != null)
        {
            crashDump.SetData("registrationName", license.LicenseHolder);
            crashDump.SetData("registrationTag", license.Serial);
        }
    }

    /// <summary>
    /// Raises an exception in native code, to try the crash reporting.
    /// </summary>
    public static void ThrowNativeException()
    {
        NativeBridge.StopAudio();
    }

    public static void ShowCrashReport()
    {
        Application.DefaultTheme.LoadPackage("App");
        var dump = new CrashDump();
        try
        {
            // When the capture doesn't finish within the command-line timeout, no report is built
            // or shown.
            if (dump.FinishCapture(CommandLineOptions.Instance.GetTimeoutTicks()))
            {
                var rep = new CrashReport();
                var now = DateTime.Now;
                // The stem holds the build number, the bitness and the local time, with each part
                // after the year zero-padded to two digits; for example hour 9, minute 5 and
                // second 7 end the stem in _09_05_07.
                var stem = $"Cantabile_{AppEnvironment.GetBuildNumber()}_{(Environment.Is64BitProcess ? "x64" : "x86")}_{now.Year}_{now.Month:00}_{now.Day:00}_{now.Hour:00}_{now.Minute:00}_{now.Second:00}";
                string tempDir = null;
                // processPath comes from the dump data; when it is present the report goes in its
                // Crash subfolder and the log files beside it are included.
                if (dump.Data.TryGetValue("processPath", out var p))
                {
                    tempDir = (string)p;
                    var dir = Path.Combine(tempDir, "Crash");
                    try
                    {
                        // A failure to create the folder is ignored; the report file name still
                        // points inside it.
                        Directory.CreateDirectory(dir);
                    }
                    catch
                    {
                    }
                    rep.FileName = Path.Combine(dir, stem) + @".ccr";
                }
                else
                {
                    rep.FileName = CrashReport.MakeFileName(Path.GetTempPath(), stem);
                }

                // All additions are grouped between BeginUpdate and EndUpdate.
                rep.BeginUpdate();
                // The dump entry takes the report's own file name stem, so a report X.ccr holds
                // X.dmp.
                rep.AddCrashDump(dump, Path.GetFileNameWithoutExtension(rep.FileName) + @".dmp");
                rep.AddTextFile(@"data.json", Json.Format(dump.Data));

                if(string.IsNullOrEmpty(tempDir) == false)
                {
                    rep.AddFile(Path.Combine(tempDir, "cantabile.log"));
                    rep.AddFile(Path.Combine(tempDir, @"Diagnostics/AudioProcessorBoot.txt"));
                    rep.AddFile(Path.Combine(tempDir, @"Diagnostics/CommandQueue.txt"));
                    rep.AddFile(Path.Combine(tempDir, @"Diagnostics/FatalError.txt"));
                    rep.AddFile(Path.Combine(tempDir, @"Diagnostics/Lua.txt"));
                    rep.AddFile(Path.Combine(tempDir, @"Diagnostics/NativePlugins.txt"));
                }

                rep.EndUpdate();

                Window win = new CrashReportWindow(rep);
                win.Topmost = true;
                win.DoModal();

                // The dump is disposed only after the modal window has closed.
                dump.Dispose();
            }
        }
        catch (Exception err)
        {
            // Any failure is shown as a fatal message with its stack trace and then rethrown
            // unchanged.
            MessageBox.Fatal(err.Message + "\n\n" + err.StackTrace);
            throw;
        }
    }

    private sealed class CrashReportWindow : CrashReporterGui
    {
        public CrashReportWindow(CrashReport report) : base(report, "Cantabile")
        {
            IconThemeClass = "icon_cantabile";
            SetIcon(new Image("eye"));

            // The email field starts with the address saved in user settings.
            Email = new UserSettings().GetEmailAddress();
        }

        protected override void StoreUserDetails()
        {
            // Gathers what the user entered into userdata.json; the architecture key holds the
            // build number.
            var js = new Dictionary<string, string>
            {
                { "email", Email },
                { "notes", UserNotes },
                { "architecture", AppEnvironment.GetBuildNumber().ToString() },
            };

            // Registration entries are copied only when present and stored as strings, as
            // Configure writes them.
            if(CrashReport.CrashDump.Data.TryGetValue("registrationTag", out var tag))
            {
                if(tag is string t)
                {
                    js.Add("registrationTag", t);
                }
            }

            if (CrashReport.CrashDump.Data.TryGetValue("registrationName", out var nm))
            {
                if (nm is string n)
                {
                    js.Add("registrationName", n);
                }
            }

            CrashReport.BeginUpdate();
            CrashReport.AddTextFile("userdata.json", Json.Format(js));
            CrashReport.EndUpdate();
        }
    }
}
