/*
 * Parses process arguments into read-only settings. ProcessArgs feeds each string to ProcessArg,
 * which treats anything starting with / or - as a switch and anything else as a file whose kind
 * Edition.ExtensionKind decides. Switches set flags or values on this object, file arguments fill
 * SongFile, SetListFile or LicenseFile, and any unrecognised input throws
 * InvalidOperationException instead of being skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using static Cantabile.Translation;

namespace Cantabile
{
    /// <summary>
    /// Represents command line arguments.
    /// </summary>
    public class CommandLine
    {
        public CommandLine()
        {
        }
        public static CommandLine Instance;

        public string Config
        {
            get;
            private set;
        }

        public bool RegServer
        {
            get;
            private set;
        }

        public bool RegServerOverwrite
        {
            get;
            private set;
        }

        public bool UnregServer
        {
            get;
            private set;
        }

        public string SongFile
        {
            get;
            private set;
        }

        public string SongState
        {
            get;
            private set;
        }

        public string SetListFile
        {
            get;
            private set;
        }

        public string LicenseFile
        {
            get;
            private set;
        }

        public bool ShowMinimized
        {
            get;
            private set;
        }

        public bool ShowMaximized
        {
            get;
            private set;
        }

        public bool PromptPlatform
        {
            get;
            private set;
        }

        public int EngineStartDelay
        {
            get;
            private set;
        }

        public bool HeadlessMode
        {
            get;
            private set;
        }

        public bool LiveMode
        {
            get;
            private set;
        }

        public string SettingsFolder
        {
            get;
            private set;
        }

        public uint FaultingPid
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns true for each argument it accepts, including null, which is ignored; as written
        /// it reports problems by throwing rather than by returning false.
        /// </summary>
        public bool ProcessArg(string arg)
        {
            if (arg == null)
                return true;

            // Any argument beginning with / or - is read as a switch even when it is a file path,
            // so such a path never reaches the file checks below.
            if (arg.StartsWith("/") || arg.StartsWith("-"))
            {
                // Strips one leading character, or two for --, then splits at the first colon
                // only: "/config:C:\x.cfg" gives s = "config" and argument = "C:\x.cfg". With no
                // colon, argument stays null.
                var s = arg.Substring(arg.StartsWith("--") ? 2 : 1);
                string argument = null;
                var colonIndex = s.IndexOf(':');
                if (colonIndex >= 0)
                {
                    argument = s.Substring(colonIndex + 1);
                    s = s.Substring(0, colonIndex);
                }

                // Only the switch name is lowercased, so /Config and /config match alike while the
                // argument keeps its case.
                switch (s.ToLower())
                {
                    case "config":
                        Config = argument;
                        break;

                    case "settingsfolder":
                        // Needs an argument: Path.GetFullPath throws on null, and it resolves a
                        // relative path against the current directory.
                        SettingsFolder = Path.GetFullPath(argument);
                        break;

                    // regserver and regserversafe differ only in RegServerOverwrite; if both
                    // appear, the later one decides it.
                    case "regserver":
                        RegServer = true;
                        RegServerOverwrite = true;
                        break;

                    case "regserversafe":
                        RegServer = true;
                        RegServerOverwrite = false;
                        break;

                    case "unregserver":
                        UnregServer = true;
                        RegServerOverwrite = true;
                        break;

                    case "state":
                        SongState = argument;
                        break;

                    case "minimized":
                        ShowMinimized = true;
                        break;

                    case "maximized":
                        ShowMaximized = true;
                        break;

                    case "promptplatform":
                        // On a 32-bit OS the switch is accepted, but PromptPlatform stays false.
                        if (!System.Environment.Is64BitOperatingSystem)
                            break;
                        PromptPlatform = true;
                        break;

                    case "dontstartengine":
                        // "-dontstartengine:500" stores 500; with no number or an unparsable one
                        // it stores -1, and with no switch at all the property stays 0.
                        if (argument != null && int.TryParse(argument, out int d))
                            EngineStartDelay = d;
                        else
                            EngineStartDelay = -1;
                        break;

                    case "headless":
                        HeadlessMode = true;
                        break;

                    case "livemode":
                        LiveMode = true;
                        break;

                    case "faulting_pid":
                        // uint.Parse throws if the argument is missing or is not a non-negative
                        // whole number.
                        FaultingPid = uint.Parse(argument);
                        break;

                    default:
                        throw new InvalidOperationException(string.Format("Unknown switch '{0}'", arg));
                }

                return true;
            }

            // Song file?
            var kind = Edition.ExtensionKind(arg);
            // Each file kind may appear once: a second file of the same kind throws, while one
            // song, one set list and one license together are allowed.
            if (kind == "cantabilesong")
            {
                if (SongFile != null)
                    throw new InvalidOperationException(T("Too many song files specified on command line"));

                SongFile = arg;
                return true;
            }

            if (kind == "cantabilesetlist")
            {
                if (SetListFile != null)
                    throw new InvalidOperationException("Too many set list files specified on command line");

                SetListFile = arg;
                return true;
            }

            if (kind == "cantabilelicense")
            {
                if (LicenseFile != null)
                    throw new InvalidOperationException("Too many set license files specified on command line");

                LicenseFile = arg;
                return true;
            }

            throw new InvalidOperationException(string.Format(T("Unknown command line option - don't know what to do with '{0}'"), arg));
        }

        public bool ProcessArgs(IEnumerable<string> args)
        {
            if (args == null)
                return true;

            foreach (var a in args)
            {
                // Stops at the first argument for which ProcessArg returns false; an exception
                // from ProcessArg leaves every earlier argument already applied to this object.
                if (!ProcessArg(a))
                    return false;
            }

            return true;
        }
    }
}
