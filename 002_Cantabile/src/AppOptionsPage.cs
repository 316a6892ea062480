/*
 * Builds the general options page from grouped controls for appearance, tray behaviour, MIDI
 * number formatting, auto-save, version history and metronome sounds. Each control starts with the
 * current value read from MainWindow2.Instance or AppHost. CreateLayout builds the view tree and
 * stores each editable control in a field through Assign(out ...). ApplyChanges later reads those
 * fields and writes the values back, so CreateLayout must run before ApplyChanges. Some changes
 * also flag the main window for reloading. Helper methods supply the list contents and the
 * localized item text, and two nested combo box types handle the three-way auto-save choice and
 * the percentage UI scale.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Cantabile;
using Cantabile.Resources;
using Cantabile.Utils;
using Topten.GuiKit;

/// <summary>
/// Options page whose control fields are filled only by CreateLayout; every other instance method
/// here reads those fields and expects them to be set.
/// </summary>
sealed class AppOptionsPage : OptionsPage
{
    /// <summary>
    /// The base class receives the localized page title; no other state is set up until
    /// CreateLayout runs.
    /// </summary>
    public AppOptionsPage() : base(Localisation.OptionsGeneralPageTitle)
    {
    }


    /// <summary>
    /// Builds the whole view tree in one nested initializer. Assign(out field) stores each control
    /// as it is created. Event lambdas can refer to fields assigned later in the same initializer
    /// because they only run after construction has finished. Steps that need methods instead of
    /// initializer properties, such as the scale value and the DPI item list, are done after the
    /// tree exists.
    /// </summary>
    public override View CreateLayout()
    {
        var layout = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20, -5, 10, 10),
            InitSubViews =
            [
                new OffsetLabel(Localisation.OptionsAppearanceGroup),

                new GridLayout
                {
                    Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    MarginBottom = 5,
                    InitSubViews =
                    [
                        new Label(Localisation.OptionThemeLabel),
                        new ComboBox<string>()
                        {
                            Width = 180,
                            LoadItems = GetAvailableThemes().OrderBy(x=>x),
                            SelectedItem = MainWindow2.Instance.ThemeName,
                        }.Assign(out _editThemeSelection),

                        new Label(Localisation.OptionLanguageLabel),
                        new ComboBox<string>()
                        {
                            Width = 180,
                            FormatItem = x => TranslateLanguageName(x),
                            LoadItems = GetAvailableLanguages(),
                            SelectedItem = MainWindow2.Instance.Language,
                        }.Assign(out _editUILanguageSelection),

                        new Label(Localisation.OptionsUIScaleLabel),
                        new UiScaleComboBox(1).Assign(out _editUIScaleSelection),

                        new Label(Localisation.OptionsPortOrientation),
                        new ComboBox<bool>
                        {
                            Width=180,
                            FormatItem = x => x ? Localisation.OptionsPortOrientationHorizontal : Localisation.OptionsPortOrientationVertical,
                            LoadItems = [ false, true ],
                            SelectedItem = AppHost.GetInstance().PreferRoutingDiagram,
                        }.Assign(out _editPortOrientation),

                        new Label(Localisation.OptionsDpiModeLabel),
                        new ComboBox<DpiMode>
                        {
                            Width=180,
                            FormatItem = x => {
                                // Item text for the DPI mode combo; any value outside the three
                                // cases shows the System label. This combo gets no items here;
                                // they are added after construction, depending on which modes the
                                // system reports.
                                switch (x)
                                {
                                    case DpiMode.System:
                                        return Localisation.OptionsDpiModeSystem;
                                    case DpiMode.PerMonitor:
                                        return Localisation.OptionsDpiModePerMonitor;
                                    case DpiMode.PerMonitorV2:
                                        return Localisation.OptionsDpiModePerMonitorV2;
                                }
                                return Localisation.OptionsDpiModeSystem;
                            }
                        }.Assign(out _editDpiMode),
                    ]
                },

                new CheckBox(Localisation.OptionsUseOpenGLRendering)
                {
                    Checked = MainWindow2.Instance.EnableOpenGLRendering,
                }.Assign(out  _editEnableOpenGLRendering),

                new LinearLayout(Orientation.Horizontal)
                {
                    Height=AutoSize.WrapContent, Spacing=8,
                    InitSubViews = [
                        new CheckBox(Localisation.OptionsShowTrayIcon)
                        {
                            // The initial checked state comes from the current setting. The Click
                            // handler keeps minimize-to-tray enabled only while this box is
                            // checked, and it reads _editMinimizeToTray, which is assigned by the
                            // next initializer.
                            Checked = MainWindow2.Instance.ShowTrayIcon,
                            Click = ()=>{ _editMinimizeToTray.Enabled = _editShowTrayIcon.Checked; },
                        }.Assign(out  _editShowTrayIcon),

                        new CheckBox(Localisation.OptionsMinimizeToTray)
                        {
                            Checked = MainWindow2.Instance.MinimizeToTray,
                            Enabled = MainWindow2.Instance.ShowTrayIcon,
                        }.Assign(out  _editMinimizeToTray),
                    ]
                },

                new OffsetLabel(Localisation.OptionsMidiHandlingGroup),

                new GridLayout
                {
                    Columns =
                    [
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent },
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.FillParent },
                    ],
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    MarginBottom = 5,
                    InitSubViews =
                    [
                        new Label(Localisation.OptionsMidiBaseProgramNumber),
                        new ComboBox<int>
                        {
                            FormatItem = x => x==0 ? Localisation.OptionsMidiBaseProgramNumberZero : Localisation.OptionsMidiBaseProgramNumberOne,
                            LoadItems=new int[]{0,1},
                            SelectedItem = MainWindow2.Instance.Formatting.BaseProgramNumber,
                            Width = 200,
                        }.Assign(out _editBaseProgramNumber),

                        new Label(Localisation.OptionsMidiProgramNumberFormat),
                        new ComboBox<ProgramNumberFormat>
                        {
                            FormatItem = x => FormatProgramNumberFormat(x),
                            LoadItems = new ProgramNumberFormat[]
                            {
                                ProgramNumberFormat.Plain,
                                ProgramNumberFormat.SeparateBanks,
                                ProgramNumberFormat.CombinedBanks,
                                ProgramNumberFormat.ZeroPadded,
                            },
                            SelectedItem = MainWindow2.Instance.Formatting.ProgramNumberFormat,
                            Width = 200,
                        }.Assign(out _editProgramNumberFormat),

                        new Label(Localisation.OptionsMidiRpnFormat),
                        new ComboBox<RpnFormat>
                        {
                            FormatItem = x => FormatRpnFormat(x),
                            LoadItems = new RpnFormat[]
                            {
                                RpnFormat.Combined,
                                RpnFormat.Separate,
                                RpnFormat.ZeroPadded,
                            },
                            SelectedItem = MainWindow2.Instance.Formatting.RpnFormat,
                            Width = 200,
                        }.Assign(out _editRpnFormat),

                        new Label(Localisation.OptionsMidiOctaveOffset),
                        new ComboBox<int>
                        {
                            FormatItem = x => FormatMidiOctaveOffset(x),
                            LoadItems=new int[]{0,1,2},
                            SelectedItem = MainWindow2.Instance.Formatting.OctaveOffset,
                            Width = 200,
                        }.Assign(out _editOctaveOffset),

                        new Label(Localisation.OptionsDpSpmFormat),
                        new ComboBox<TempoFormat>
                        {
                            FormatItem = x => FormatTempoFormat(x),
                            LoadItems = new TempoFormat[]
                            {
                                TempoFormat.Auto,
                                TempoFormat.DP0,
                                TempoFormat.DP1,
                                TempoFormat.DP2,
                                TempoFormat.DP3,
                            },
                            SelectedItem = MainWindow2.Instance.Formatting.TempoFormat,
                            Width = 200,
                        }.Assign(out _editTempoFormat),
                    ]
                },

                new OffsetLabel(Localisation.OptionsAutoSaveGroup)
                {
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.Editor),
                },

                new GridLayout()
                {
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.Editor),
                    Columns = 
                    [
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent },
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.FillParent },
                    ],
                    Rows =
                    [
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent, alignment = Gravity.CentreVertical },
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent, alignment = Gravity.CentreVertical },
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent, alignment = Gravity.CentreVertical },
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent, alignment = Gravity.CentreVertical },
                    ],
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    MarginBottom = 5,
                    InitSubViews =
                    [
                        new Label(Localisation.OptionsAutoSaveSongs),
                        new AutoSaveChoice() { SelectedItem = MainWindow2.Instance.AutoSaveSongs }.Assign(out _editAutoSaveSongs), 

                        new Label(Localisation.OptionsAutoSaveSongFromMidi),
                        new AutoSaveChoice(false) { SelectedItem = MainWindow2.Instance.AutoSaveSongsFromMidi }.Assign(out _editAutoSaveSongFromMidi),

                        new Label(Localisation.OptionsAutoSaveSongFromSetList),
                        new AutoSaveChoice() { SelectedItem = MainWindow2.Instance.AutoSaveSongsFromSetList }.Assign(out _editAutoSaveSongFromSetList), 

                        new Label(Localisation.OptionsAutoSaveSetLists),
                        new AutoSaveChoice() { SelectedItem = MainWindow2.Instance.AutoSaveSetLists }.Assign(out _editAutoSaveSetLists),
                    ]
                },

                new CheckBox(Localisation.OptionsEnableVersionHistory)
                {
                    MarginTop = 5,
                    Checked = AppHost.GetInstance().SavePreviousVersions
                }.Assign(out _editSavePreviousVersions),

                new OffsetLabel(Localisation.OptionsMetronomeGroup),

                new GridLayout()
                {
                    Columns =
                    [
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent },
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.FillParent },
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent },
                    ],
                    Rows =
                    [
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent, alignment = Gravity.CentreVertical },
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent, alignment = Gravity.CentreVertical },
                        new GridMetrics(AutoSize.WrapContent, Gravity.Centre, 1) { size=AutoSize.WrapContent, alignment = Gravity.CentreVertical },
                    ],
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    MarginBottom = 5,
                    InitSubViews = 
                    [
                        new Label(Localisation.OptionMetronomeSounds),
                        new ComboBox<MetronomeSoundsKind>()
                        {
                            Width = 120,
                            FormatItem = x => 
                            {
                                // Item text for the metronome sound kind; Custom and any value
                                // other than Classic or Modern fall to the default branch and show
                                // the Custom label.
                                switch (x)
                                {
                                    case MetronomeSoundsKind.Classic:
                                        return Localisation.OptionMetronomeClassic;
                                    case MetronomeSoundsKind.Modern:
                                        return Localisation.OptionMetronomeModern;
                                    default:
                                        return Localisation.OptionMetronomeCustom;
                                }
                            },
                            LoadItems = new MetronomeSoundsKind[]
                            {
                                MetronomeSoundsKind.Classic,
                                MetronomeSoundsKind.Modern,
                                MetronomeSoundsKind.Custom,
                            },
                            SelectedItem = AppHost.GetInstance().GetMetronomeSoundsKind(),
                            SelectionChanged = ()=>MetronomeCustomSoundChanged(),
                        }.Assign(out _editMetronomeSoundsKind),
                        new View(),

                        new Label(Localisation.OptionMetronomeStrongBeatWave),
                        new TextField()
                        {
                            Width=AutoSize.FillParent,
                            Text = AppHost.GetInstance().GetMetronomeMeasureSound()
                        }.Assign(out _editMetronomeStrongBeat),
                        new Button(Localisation.ButtonBrowse)
                        {
                            Click = BrowseMetronomeStrongBeat
                        }.Assign(out _browseMetronomeStrongBeat),

                        new Label(Localisation.OptionMetronomeWeakBeatWave),
                        new TextField()
                        {
                            Width=AutoSize.FillParent,
                            Text = AppHost.GetInstance().GetMetronomeBeatSound()
                        }.Assign(out _editMetronomeSubdivision),
                        new Button(Localisation.ButtonBrowse)
                        {
                            Click = ()=>BrowseWavFile(_editMetronomeSubdivision)
                        }.Assign(out _browseMetronomeSubdivision),
                    ]
                },
            ]
        };

        // UI scale is set here, after construction, through SetScaleValue, which turns the stored
        // factor into a whole percentage. For example, 1.5 selects the 150 item.
        _editUIScaleSelection.SetScaleValue(MainWindow2.Instance.UIScale);

        // System is always offered and is always first. PerMonitor and PerMonitorV2 are added only
        // when SystemMetrics lists them as supported, so the list has one to three items.
        _editDpiMode.Items.Add(DpiMode.System);
        if (SystemMetrics.SupportedDpiModes.Contains(DpiMode.PerMonitor))
            _editDpiMode.Items.Add(DpiMode.PerMonitor);
        if (SystemMetrics.SupportedDpiModes.Contains(DpiMode.PerMonitorV2))
            _editDpiMode.Items.Add(DpiMode.PerMonitorV2);
        // If the stored DPI mode was not added to the list, the selection is left below zero. The
        // check that follows then falls back to index 0, which is always System.
        _editDpiMode.SelectedItem = MainWindow2.Instance.AppDpiMode;
        if (_editDpiMode.SelectedIndex < 0)
            _editDpiMode.SelectedIndex = 0;

        // Sets the enabled state of the custom sound paths and browse buttons to match the initial
        // sound kind, whether or not a change event fired during construction. All four controls
        // it touches exist by this point.
        MetronomeCustomSoundChanged();
        return layout;
    }

    /// <summary>
    /// Lazy sequence of language codes for the language combo. Null comes first and stands for the
    /// automatic choice: TranslateLanguageName shows it as the Auto label, and ApplyChanges stores
    /// it unchanged. "en" comes next, then one code per strings.*.json file in the entry assembly's
    /// directory.
    /// </summary>
    IEnumerable<string> GetAvailableLanguages()
    {
        yield return null;
        yield return "en";

        var path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        foreach (var f in Directory.EnumerateFiles(path, "strings.*.json"))
        {
            // Get the language
            var name = Path.GetFileNameWithoutExtension(f);
            // Strips the 8-character "strings." prefix from the file name, whose extension is
            // already removed. For example, strings.de.json becomes strings.de and then "de".
            yield return name.Substring(8);
        }
    }

    /// <summary>
    /// Display text for a language code. Null and "en" map to fixed localized labels. Any other
    /// code is matched against every .NET culture by two-letter, three-letter or full name, and the
    /// first match gives "NativeName (DisplayName)". If no culture matches, the raw code is
    /// returned.
    /// </summary>
    string TranslateLanguageName(string code)
    {
        if (code == null)
            return Localisation.OptionLanguageAuto;
        if (code == "en")
            return Localisation.OptionLanguageEnglish;

        var culture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(x => x.TwoLetterISOLanguageName == code || x.ThreeLetterISOLanguageName == code || x.Name == code);
        if (culture == null)
            return code;

        return $"{culture.NativeName} ({culture.DisplayName})";
    }

    /// <summary>
    /// Enables the two sound path fields and their browse buttons only when Custom is selected. It
    /// runs from the sound kind combo's SelectionChanged and once at the end of CreateLayout, and
    /// needs all five controls to be assigned.
    /// </summary>
    void MetronomeCustomSoundChanged()
    {
        var mode = _editMetronomeSoundsKind.SelectedItem == MetronomeSoundsKind.Custom;
        _editMetronomeSubdivision.Enabled = mode;
        _editMetronomeStrongBeat.Enabled = mode;
        _browseMetronomeStrongBeat.Enabled = mode;
        _browseMetronomeSubdivision.Enabled = mode;
    }

    /// <summary>
    /// Theme names are the keys of AppHost's known theme packages; CreateLayout sorts them
    /// alphabetically before loading the combo.
    /// </summary>
    IEnumerable<string> GetAvailableThemes()
    {
        return AppHost.GetInstance().KnownPackages(AppHost.PackageTypes.Theme).Keys;
    }

    /// <summary>
    /// Writes every control's value back to MainWindow2.Instance, its Formatting object and
    /// AppHost. The reload flag is only ever set to true here, never cleared. DPI mode and language
    /// set it directly, and the formatting step ORs its result with the flag's current state.
    /// </summary>
    public override void ApplyChanges()
    {
        // The old mode is captured before assigning, so the comparison after the assignment can
        // still detect a change and request a reload.
        var oldMode = MainWindow2.Instance.AppDpiMode;
        MainWindow2.Instance.AppDpiMode = _editDpiMode.SelectedItem;
        if (oldMode != MainWindow2.Instance.AppDpiMode)
            MainWindow2.Instance.SetReloading(true);
        
        MainWindow2.Instance.EnableOpenGLRendering = _editEnableOpenGLRendering.Checked;

        MainWindow2.Instance.MinimizeToTray = _editMinimizeToTray.Checked;
        MainWindow2.Instance.ShowTrayIcon = _editShowTrayIcon.Checked;

        MainWindow2.Instance.UIScale = _editUIScaleSelection.GetScaleValue();
        
        // Compared before the assignment below. Switching between null (automatic) and "en" also
        // counts as a change and requests a reload.
        if (MainWindow2.Instance.Language != _editUILanguageSelection.SelectedItem)
            MainWindow2.Instance.SetReloading(true);
        
        MainWindow2.Instance.Language = _editUILanguageSelection.SelectedItem;

        // The theme is only applied when a non-null name differs from the current one. The package
        // is loaded before the name is recorded, so ThemeName is only updated after LoadPackage
        // has been called.
        if (MainWindow2.Instance.ThemeName != _editThemeSelection.SelectedItem && _editThemeSelection.SelectedItem!=null)
        {
            MainWindow2.Instance.Theme.LoadPackage(_editThemeSelection.SelectedItem);
            MainWindow2.Instance.ThemeName = _editThemeSelection.SelectedItem;
        }

        // All five formatting values are written into the shared Formatting object first, so
        // HasChanges sees them all at once.
        var pstate = MainWindow2.Instance.Formatting;
        pstate.BaseProgramNumber = _editBaseProgramNumber.SelectedItem;
        pstate.ProgramNumberFormat = _editProgramNumberFormat.SelectedItem;
        pstate.RpnFormat = _editRpnFormat.SelectedItem;
        pstate.TempoFormat = _editTempoFormat.SelectedItem;
        pstate.OctaveOffset = _editOctaveOffset.SelectedItem;
        var mainWindow = MainWindow2.Instance;
        // The non-short-circuit OR evaluates both sides and keeps any reload already requested by
        // the DPI or language steps. A formatting change adds to that request instead of replacing
        // it.
        mainWindow.SetReloading(mainWindow.IsReloading() | pstate.HasChanges());

        var app = AppHost.GetInstance();
        // Both custom sound paths are saved whatever kind is selected. Paths typed for Custom are
        // kept in the text fields and persisted even when Classic or Modern is chosen.
        app.SetMetronomeSoundsKind(_editMetronomeSoundsKind.SelectedItem);
        app.SetMetronomeMeasureSound(_editMetronomeStrongBeat.Text);
        app.SetMetronomeBeatSound(_editMetronomeSubdivision.Text);

        // The auto-save values are written even when their group is hidden because the Editor
        // feature is off. Those controls were still created and seeded with the current values, so
        // in that case they write back what they read.
        MainWindow2.Instance.AutoSaveSongs = _editAutoSaveSongs.SelectedItem;
        MainWindow2.Instance.AutoSaveSongsFromMidi = _editAutoSaveSongFromMidi.SelectedItem;
        MainWindow2.Instance.AutoSaveSongsFromSetList = _editAutoSaveSongFromSetList.SelectedItem;
        MainWindow2.Instance.AutoSaveSetLists = _editAutoSaveSetLists.SelectedItem;
        
        
        AppHost.GetInstance().SavePreviousVersions = _editSavePreviousVersions.Checked;
        
        AppHost.GetInstance().PreferRoutingDiagram = _editPortOrientation.SelectedItem;
    }

    /// <summary>
    /// Passes offset + 3 as the format argument of the localized middle-C text, so the offsets 0, 1
    /// and 2 offered by the combo show 3, 4 and 5.
    /// </summary>
    string FormatMidiOctaveOffset(int offset) => string.Format(Localisation.OptionsMidiOctaveOffsetMiddleC, offset + 3);
    /// <summary>
    /// Item text for program number formats; Plain and any unlisted value use the Plain label.
    /// </summary>
    string FormatProgramNumberFormat(ProgramNumberFormat format)
    {
        switch (format)
        {
            case ProgramNumberFormat.CombinedBanks:
                return Localisation.OptionsMidiProgramNumberFormatCombinedBanks;
            case ProgramNumberFormat.SeparateBanks:
                return Localisation.OptionsMidiProgramNumberFormatSeparateBanks;
            case ProgramNumberFormat.ZeroPadded:
                return Localisation.OptionsMidiProgramNumberFormatZeroPadded;
            default:
                return Localisation.OptionsMidiProgramNumberFormatPlain;
        }
    }
    /// <summary>
    /// Item text for tempo decimal places; Auto and any unlisted value use the Auto label.
    /// </summary>
    string FormatTempoFormat(TempoFormat format)
    {
        switch (format)
        {
            case TempoFormat.DP0:
                return Localisation.OptionsDpSpmDP0;
            case TempoFormat.DP1:
                return Localisation.OptionsDpSpmDP1;
            case TempoFormat.DP2:
                return Localisation.OptionsDpSpmDP2;
            case TempoFormat.DP3:
                return Localisation.OptionsDpSpmDP3;
            default:
                return Localisation.OptionsDpSpmAuto;
        }
    }
    /// <summary>
    /// Item text for RPN formats; Combined and any unlisted value use the Combined label.
    /// </summary>
    string FormatRpnFormat(RpnFormat format)
    {
        switch (format)
        {
            case RpnFormat.Separate:
                return Localisation.OptionsMidiRpnFormatSeparate;
            case RpnFormat.ZeroPadded:
                return Localisation.OptionsMidiRpnFormatZeroPadded;
            default:
                return Localisation.OptionsMidiRpnFormatCombined;
        }
    }

    // UI fields
    ComboBox<string> _editThemeSelection;
    ComboBox<string> _editUILanguageSelection;
    UiScaleComboBox _editUIScaleSelection;
    ComboBox<DpiMode> _editDpiMode;
    ComboBox<bool> _editPortOrientation;
    CheckBox _editEnableOpenGLRendering;
    CheckBox _editShowTrayIcon;
    CheckBox _editMinimizeToTray;
    CheckBox _editSavePreviousVersions;
    /// <summary>
    /// The four auto-save controls hold bool? values, where true and false are explicit Always and
    /// Never choices and null is the Default choice.
    /// </summary>
    AutoSaveChoice _editAutoSaveSongs;
    AutoSaveChoice _editAutoSaveSongFromMidi;
    AutoSaveChoice _editAutoSaveSongFromSetList;
    AutoSaveChoice _editAutoSaveSetLists;
    ComboBox<int> _editBaseProgramNumber;
    ComboBox<ProgramNumberFormat> _editProgramNumberFormat;
    ComboBox<RpnFormat> _editRpnFormat;
    ComboBox<TempoFormat> _editTempoFormat;
    ComboBox<int> _editOctaveOffset;
    /// <summary>
    /// The sound kind combo controls whether the two path fields and the two browse buttons below
    /// are enabled; see MetronomeCustomSoundChanged.
    /// </summary>
    ComboBox<MetronomeSoundsKind> _editMetronomeSoundsKind;
    TextField _editMetronomeStrongBeat;
    TextField _editMetronomeSubdivision;
    Button _browseMetronomeStrongBeat;
    Button _browseMetronomeSubdivision;

    /// <summary>
    /// Three-way auto-save combo. true shows Always, false shows Never and null shows Default, and
    /// the items are listed in that order. Passing false leaves out the null item; CreateLayout
    /// does this only for the songs-from-MIDI setting.
    /// </summary>
    sealed class AutoSaveChoice : ComboBox<bool?>
    {
        public AutoSaveChoice(bool supportsDefaultOption = true)
        {
            FormatItem = x => x switch
            {
                null => Localisation.OptionDefault,
                true => Localisation.OptionAlways,
                false => Localisation.OptionNever,
            };
            if (supportsDefaultOption)
                LoadItems = [ true, false, null];
            else
                LoadItems = [ true, false ];
        }
        
    }

    /// <summary>
    /// Combo of whole percentages used for the UI scale. It converts between the stored scale
    /// factor and the selected percentage item.
    /// </summary>
    sealed class UiScaleComboBox : ComboBox<int>
    {
        public UiScaleComboBox(double minScale)
        {
            // Enumerable.Range(5, 16) gives 5 to 20, and multiplying by 10 gives the sixteen items
            // 50, 60, ..., 200.
            Items.AddRange(Enumerable.Range(5, 16).Select(x => x * 10));
            Width = 180;
        }

        /// <summary>
        /// Shows the integer item with a percent sign; for example, 120 shows as "120%".
        /// </summary>
        protected override string OnFormatItem(int value)
        {
            return $"{value}%";
        }

        /// <summary>
        /// Converts the selected percentage back into a factor; for example, 120 gives 1.2.
        /// </summary>
        public double GetScaleValue()
        {
            return this.SelectedItem / 100.0f;
        }

        /// <summary>
        /// Adding 0.5 before the int cast rounds positive factors to the nearest percent instead of
        /// truncating. For example, 1.249 gives 125.4 and then 125, and 1.5 gives 150.5 and then
        /// 150.
        /// </summary>
        public void SetScaleValue(double scale)
        {
            SelectedItem = (int)(scale * 100 + 0.5);
        }
    }

    /// <summary>
    /// Opens a file dialog for an audio file and writes the chosen path into the given text field.
    /// The dialog starts at the path already in the field, and the filter list pairs each localized
    /// label with its pattern for wav, mp3 and flac files.
    /// </summary>
    void BrowseWavFile(TextField destination)
    {
        var dlg = new FileDialog
        {
            LoadFileTypes = [
                Localisation.NAudioWaveForm, "*.wav",
                Localisation.MPEGAudioLayer3File, "*.mp3",
                Localisation.FlacFile, "*.flac",
            ],
            FileName = destination.Text,
        };
        // When PromptForFile returns false, the method returns here and the text field and focus
        // stay as they were.
        if (!DialogHelpers.PromptForFile(dlg))
            return;

        destination.Text = dlg.FileName;
        destination.TakeFocus(true);
    }

    /// <summary>
    /// Method form of the strong-beat browse action, used directly as that button's Click handler;
    /// the weak-beat button uses an inline lambda for the same call.
    /// </summary>
    void BrowseMetronomeStrongBeat() => BrowseWavFile(_editMetronomeStrongBeat);
}
