/*
 * Builds the audio-plugin options page: check boxes that each switch one log-controller flag on or
 * off, two combo boxes tied to two AppHost integer settings, and a button that opens the plugin
 * cache's presets folder. CreateLayout sets every control's starting state from current AppHost
 * values while it builds the view tree. ApplyChanges writes everything back in one pass. The flags
 * are gathered from the ConditionalCheckBox instances in the tree and joined into one
 * ';'-separated list. The two combo selections go to SetProfilerLevel and
 * SetProfilerHistoryLength. CreateLayout must run before ApplyChanges, because the combo fields
 * and RootView only exist once the layout has been built.
 */
using System.Linq;
using Topten.GuiKit;

sealed partial class AudioOptionsPage : OptionsPage
{
    /// <summary>
    /// Kept as a field so ApplyChanges can read the selection. It shows 0 to 3 and is saved through
    /// SetProfilerLevel.
    /// </summary>
    ComboBox<int> cboMaxRetries;
    /// <summary>
    /// Kept as a field for ApplyChanges. It holds a value in seconds, read from and saved to the
    /// profiler history length.
    /// </summary>
    ComboBox<int> cboRetryDelay;

    public AudioOptionsPage() : base(Localizer.Translate("main_window.tabs.audio_plugins", null))
    {
    }

    public override View CreateLayout()
    {
        return new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20, -5, 10, 10),
            InitSubViews = new View[]
            {
                new OffsetLabel(Localizer.Translate("options.audio_plugin_tabs.loading", null)),

                new LinearLayout(Orientation.Horizontal)
                {
                    MarginTop = 15,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[]
                    {
                        new LinearLayout(Orientation.Vertical)
                        {
                            // Two side-by-side columns of flag check boxes. Each box's flag name
                            // comes from StringDecoder.GetString, and none of them is reversed.
                            Height = AutoSize.WrapContent,
                            Width = AutoSize.WrapContent,
                            InitSubViews = new View[]
                            {
                                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.load_embedded_10_32", null), StringDecoder.GetString(1410011749), false),
                                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.load_embedded_10_32_apts", null), StringDecoder.GetString(1409945869), false),
                                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.load_native_10_64", null), StringDecoder.GetString(1410011728), false),
                                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.load_native_8_12", null), StringDecoder.GetString(1409984902), false),
                            }
                        },
                        new LinearLayout(Orientation.Vertical)
                        {
                            Height = AutoSize.WrapContent,
                            Width = AutoSize.WrapContent,
                            MarginLeft = 15,
                            InitSubViews = new View[]
                            {
                                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.load_32_10_embedded", null), StringDecoder.GetString(1410071591), false),
                                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.load_64_10_native", null), StringDecoder.GetString(1409945968), false),
                                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.load_8_12_native", null), StringDecoder.GetString(1410006392), false),
                                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.load_vst3_variants_native", null), StringDecoder.GetString(1410006465), false),
                                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.load_builtin_native", null), StringDecoder.GetString(1410006829), false),
                                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.load_other_vst2", null), StringDecoder.GetString(1410006858), false),
                            }
                        }
                    }
                },

                new Button(Localizer.Translate("options.audio_plugin_tabs.open_settings_folder", null))
                {
                     MarginTop = 15,
                     Click = () =>
                     {
                         // Opens, in the system shell, the folder returned by the plugin cache's
                         // GetPresetsFolder.
                         Platform.OpenFolderInShell(AppHost.GetInstance().GetPluginCache().GetPresetsFolder());
                     }
                },

                new OffsetLabel(Localizer.Translate("options.audio_plugin_tabs.instantiation", null)),

                new GridLayout
                {
                    Height = AutoSize.WrapContent,
                    Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                    ColumnSpacing = 10,
                    RowSpacing = 5,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate("options.audio_plugin_tabs.max_retries", null)),
                        cboMaxRetries = new ComboBox<int>()
                        {
                            FormatItem = x =>
                            {
                                // Maps each of the four loaded values to its own localized
                                // caption. Any value outside 0 to 3, such as a stored setting that
                                // is not in LoadItems, shows as "?".
                                switch (x)
                                {
                                    case 0:
                                        return Localizer.Translate("options.audio_plugin_tabs.max_retries_fail_create_failed", null);
                                    case 1:
                                        return Localizer.Translate("options.audio_plugin_tabs.max_retries_fail_create_1", null);
                                    case 2:
                                        return Localizer.Translate("options.audio_plugin_tabs.max_retries_fail_create_2", null);
                                    case 3:
                                        return Localizer.Translate("options.audio_plugin_tabs.max_retries_fail_create_3", null);
                                    default:
                                        return "?";
                                }
                            },
                            LoadItems = new int[] { 0, 1, 2, 3 },
                            SelectedItem = AppHost.GetInstance().GetProfilerLevel(),
                        },
                        new Label(Localizer.Translate("options.audio_plugin_tabs.retry_delay", null)),
                        cboRetryDelay = new ComboBox<int>()
                        {
                            FormatItem = x =>
                            {
                                // Values below 3600 are shown as x / 60 in the seconds format
                                // string. For example, 300 gives 5, 900 gives 15 and 1800 gives
                                // 30.
                                if (x / 60 < 60)
                                {
                                    return string.Format(Localizer.Translate("options.audio_plugin_tabs.retry_delay_fmt_s", null), x / 60);
                                }
                                else
                                {
                                    // From 3600 up, whole hours are shown using integer division.
                                    // For example, 3600 gives 1 with the singular unit, and 7200
                                    // gives 2 with the plural unit.
                                    int val = x / 3600;
                                    return $"{val} {(val == 1 ? Localizer.Translate("options.audio_plugin_tabs.retry_delay_unit_hour", null) : Localizer.Translate("options.audio_plugin_tabs.retry_delay_unit_hours", null))}";
                                }
                            },
                            LoadItems = new int[] { 300, 900, 1800, 3600, 7200 },
                            SelectedItem = AppHost.GetInstance().GetProfilerHistoryLength(),
                        }
                    }
                },

                new OffsetLabel(Localizer.Translate("options.audio_plugin_tabs.failed_plugins", null)),

                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.fail_all_retries", null), StringDecoder.GetString(1410007959), true),
                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.fail_clear_on_start", null), StringDecoder.GetString(1410014996), false),
                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.fail_on_anyone", null), StringDecoder.GetString(1410006418), false),
                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.fail_on_cantabile", null), StringDecoder.GetString(1410043620), false),
                new ConditionalCheckBox(Localizer.Translate("options.audio_plugin_tabs.fail_on_cantabile_blocked", null), StringDecoder.GetString(1409946376), false),
            },
        };
    }

    /// <summary>
    /// Rebuilds the log controller's enabled-flag string from the page's check boxes, then stores
    /// the two combo selections. SelectedItem is read directly, so both combos must hold a
    /// selection.
    /// </summary>
    public override void ApplyChanges()
    {
        // Flags are rebuilt only from the check boxes on this page
        var flags = RootView.AllSubViews(false).OfType<ConditionalCheckBox>().Select(x => x.GetSelectedValue()).Where(x => x != null);
        // Flag names are joined with ';'. Null results from boxes that do not ask for their flag
        // are filtered out before the join, so they add no empty entries.
        AppHost.GetInstance().GetLogController().SetEnabledFlags(string.Join(";", flags));

        // The max-retries selection is stored through SetProfilerLevel, the same value the combo
        // was loaded from.
        AppHost.GetInstance().SetProfilerLevel(cboMaxRetries.SelectedItem);
        // The retry-delay selection, in seconds, is stored through SetProfilerHistoryLength.
        AppHost.GetInstance().SetProfilerHistoryLength(cboRetryDelay.SelectedItem);
    }

    sealed partial class ConditionalCheckBox : CheckBox
    {
        /// <summary>
        /// Log-controller flag name that this box switches.
        /// </summary>
        string _content;
        /// <summary>
        /// When true, a checked box means the flag is off.
        /// </summary>
        bool _reverse;

        /// <summary>
        /// Sets the initial checked state from whether the flag is currently enabled, inverted when
        /// the box is reversed. For example, with reverse true and the flag enabled, the box starts
        /// unchecked.
        /// </summary>
        public ConditionalCheckBox(string caption, string content, bool reverse) : base(caption)
        {
            _content = content;
            _reverse = reverse;
            bool enabled = AppHost.GetInstance().GetLogController().IsFlagEnabled(content);
            Checked = _reverse ? !enabled : enabled;
        }

        /// <summary>
        /// Returns the flag name when the flag should be enabled, or null when it should not. The
        /// answer is the checked state passed through the same inversion the constructor uses.
        /// </summary>
        public string GetSelectedValue()
        {
            // For a reversed box, an unchecked state means the flag must stay enabled, so its name
            // is returned.
            if (_reverse)
            {
                if (Checked)
                    return null;
                else
                    return _content;
            }
            else
            {
                // For a normal box, checked means enabled.
                if (Checked)
                    return _content;
                else
                    return null;
            }
        }
    }
}
