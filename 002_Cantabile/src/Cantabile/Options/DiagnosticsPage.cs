/*
 * Shows the debug logging and troubleshooting switches and the audio engine profiler settings.
 * Each switch is a DebugCheckBox tied to one DebugFlags bit, and it reads its starting state from
 * the application's current flags when built. ApplyChanges rebuilds the whole flag set from the
 * boxes found under the page's root view and stores it. It marks a restart as needed when the
 * console logger was switched off, then copies the two profiler choices into the environment.
 */
using System;
using Topten.GuiKit;
using Cantabile.Tools;
using Cantabile.Core;
using System.Linq;

namespace Cantabile.Options
{
    class DiagnosticsPage : OptionsPage
    {
        public DiagnosticsPage() : base(Translation.T("Diagnostics"))
        {
        }

        /// <summary>
        /// Holds the profiler detail level, 0 to 3.
        /// </summary>
        ComboBox<int> _profilerLevel;
        /// <summary>
        /// Holds the profiler history length in seconds.
        /// </summary>
        ComboBox<int> _profilerHistoryLength;

        /// <summary>
        /// ApplyChanges finds the DebugCheckBox instances through the view tree instead of through
        /// fields, so none of them is kept here.
        /// </summary>
        public override View CreateLayout()
        {
            var flags = CantabileApp.Instance.DebugFlags;

            var panel = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),

                InitSubViews =
                {
                    new OutsetTitleLabel(Translation.T("Logging")),

                    new LinearLayout(Orientation.Horizontal)
                    {
                        MarginTop =  15,
                        Height = Length.Auto,
                        InitSubViews =
                        {
                            // Left column
                            new LinearLayout(Orientation.Vertical)
                            {
                                Height = Length.Auto,
                                Width = Length.Auto,
                                InitSubViews =
                                {
                                    new DebugCheckBox(Translation.T("&Write log file"), DebugFlags.LogToFile),
                                    new DebugCheckBox(Translation.T("&Append existing log file"), DebugFlags.LogAppend),
                                    new DebugCheckBox(Translation.T("Log file write t&hrough"), DebugFlags.LogWriteThrough),

                                    new DebugCheckBox(Translation.T("&Console logger"), DebugFlags.Console),

                                    new DebugCheckBox(Translation.T("&Verbose logging"), DebugFlags.Verbose),
                                }
                            },

                            // Right column
                            new LinearLayout(Orientation.Vertical)
                            {
                                Height = Length.Auto,
                                Width = Length.Auto,
                                MarginLeft = 15,
                                InitSubViews =
                                {
                                    new DebugCheckBox(Translation.T("Log VST &MIDI events"), DebugFlags.VstMidiActivity),

                                    new DebugCheckBox(Translation.T("Log Bindings"), DebugFlags.LogBindings),

                                    new DebugCheckBox(Translation.T("Log MIDI &in events"), DebugFlags.MidiInPortActivity),

                                    new DebugCheckBox(Translation.T("Log MIDI o&ut events"), DebugFlags.MidiOutPortActivity),

                                    new DebugCheckBox(Translation.T("Log MIDI device scans"), DebugFlags.LogMidiScans),
                                }
                            }
                        },
                    },

                    // Custom
                    new Button(Translation.T("Open Settings &Folder"))
                    {
                        MarginTop = 15,
                        Click = () => Platform.OpenFolderInShell(CantabileApp.Instance.SettingsFolder),
                    },

                    // Profiler
                    new OutsetTitleLabel(Translation.T("Audio Engine Profiling")),

                    new GridLayout()
                    {
                        Height = Length.Auto,
                        Columns = GridMetrics.Repeat(2, Length.Auto),
                        ColumnSpacing = 10,
                        RowSpacing = 5,

                        InitSubViews =
                        {
                            new Label(Translation.T("Detail Level:")),
                            (_profilerLevel = new ComboBox<int>()
                            {
                                FormatItem = x => 
                                {
                                    // Any level outside 0 to 3 shows as "NA".
                                    switch (x)
                                    {
                                        case 0: return Translation.T("0 - Disabled");
                                        case 1: return Translation.T("1 - Normal");
                                        case 2: return Translation.T("2 - Detailed");
                                        case 3: return Translation.T("3 - Over the top");
                                    }
                                    return "NA";
                                },
                                LoadItems = new int[] { 0, 1, 2, 3 },
                                SelectedItem = CantabileApp.Instance.Environment.ProfilerLevel,
                            }),

                            new Label(Translation.T("History Length:")),
                            (_profilerHistoryLength = new ComboBox<int>()
                            {
                                FormatItem = x => 
                                {
                                    // Values are seconds and use integer division. Anything under
                                    // an hour shows as minutes, so 300, 900 and 1800 read as 5, 15
                                    // and 30 minutes.
                                    if (x / 60 < 60)
                                    {
                                        return string.Format(Translation.T("{0} minutes"), (x / 60));
                                    }
                                    else
                                    {
                                        // 3600 gives 1 and the singular "hour", and 7200 gives 2
                                        // "hours". A value that is not a whole number of hours is
                                        // truncated, so 5400 would read as 1 hour.
                                        var hours = x / 3600;
                                        return string.Format("{0} {1}", hours, hours == 1 ? Translation.T("hour") : Translation.T("hours"));
                                    }
                                },
                                LoadItems = new int[] { 300, 900, 1800, 3600, 7200 },
                                SelectedItem = CantabileApp.Instance.Environment.ProfilerHistoryLength,
                            }),
                        },
                    },

                    // Troubleshooting
                    new OutsetTitleLabel(Translation.T("Troubleshooting")),

                    new DebugCheckBox(Translation.T("Chec&k for clean shutdown"), DebugFlags.CheckCrashRecovery, true),

                    new DebugCheckBox(Translation.T("&Generate crash dumps"), DebugFlags.CrashDumps),
                    new DebugCheckBox(Translation.T("Include &data segments in crash dumps"), DebugFlags.CrashDumpIncludesDataSegments) { MarginLeft = 15 },
                    new DebugCheckBox(Translation.T("Enable MIDI-In port recorder"), DebugFlags.GlobalRecorder),

                    new DebugCheckBox(Translation.T("Ignore ASIO &Reset Requests"), DebugFlags.IgnoreAsioResetRequest),
                    new DebugCheckBox(Translation.T("Abort on managed e&xception"), DebugFlags.FatExceptions),
                    new DebugCheckBox(Translation.T("Disable Audio Engine &Timeouts (for debugging only)"), DebugFlags.NoAudioEngineTimeouts),
                },
            };
            return panel;
        }

        /// <summary>
        /// The old flags are read before being replaced so the method can tell when the console
        /// logger went from on to off. Only that direction sets RestartNeeded; switching the
        /// console on does not.
        /// </summary>
        public override void ApplyChanges()
        {
            // Get existing flags
            var existing = CantabileApp.Instance.DebugFlags;

            // Build new flags
            DebugFlags newFlags = 0;
            // Starts from zero and ORs in each box's contribution, so any DebugFlags bit that has
            // no checkbox on this page ends up cleared.
            foreach (var cb in RootView.AllSubViews(false).OfType<DebugCheckBox>())
            {
                // CheckedFlag already handles inverted boxes, so a checked inverted box adds
                // nothing here.
                newFlags |= cb.CheckedFlag;
            }

            // Save new flags
            CantabileApp.Instance.DebugFlags = newFlags;

            // Did we just turn off the console?
            if ((existing & DebugFlags.Console) != 0 && (newFlags & DebugFlags.Console) == 0)
            {
                // Yep, turned off, needs a restart
                MainWindow.Instance.RestartNeeded = true;
            }

            // Apply profiler settings
            CantabileApp.Instance.Environment.ProfilerLevel = _profilerLevel.SelectedItem;
            // Both combo values go straight to the environment: the level as 0 to 3 and the
            // history length in seconds.
            CantabileApp.Instance.Environment.ProfilerHistoryLength = _profilerHistoryLength.SelectedItem;
        }

        /// <summary>
        /// A checkbox bound to a single DebugFlags bit. Normally checked means the bit is set. When
        /// inverted, as for the clean shutdown check, checked means the bit is clear.
        /// </summary>
        class DebugCheckBox : CheckBox
        {
            private DebugFlags _flag;
            private bool _inverted;

            public DebugCheckBox(string caption, DebugFlags flag, bool inverted = false)
                : base(caption)
            {
                _flag = flag;
                _inverted = inverted;

                if (_inverted)
                {
                    // Inverted: the box starts checked while the bit is clear in the current
                    // flags.
                    Checked = (CantabileApp.Instance.DebugFlags & flag) == 0;
                }
                else
                {
                    Checked = (CantabileApp.Instance.DebugFlags & flag) != 0;
                }
            }

            public DebugFlags CheckedFlag
            {
                get
                {
                    // Gives the bit this box contributes to the new flag set. A normal box gives
                    // the flag when checked and 0 otherwise; an inverted box does the reverse, so
                    // unticking the clean shutdown check yields DebugFlags.CheckCrashRecovery.
                    if (_inverted)
                    {
                        return Checked ? 0 : _flag;
                    }
                    else
                    {
                        return Checked ? _flag : 0;
                    }
                }
            }
        }

    }
}
