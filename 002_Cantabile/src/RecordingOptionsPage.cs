/*
 * Builds an options page for recording and writes its edits back. CreateLayout reads current
 * values from the host's default recording set and from the recording settings object the host
 * returns, fills the editors with them and keeps each editor in a field. ApplyChanges later reads
 * those same fields and writes the values back to both places. CreateLayout therefore has to run
 * before ApplyChanges, since the fields stay null until the layout exists. The noise threshold is
 * stored as a fraction and shown as a percentage.
 */
using Cantabile.Core;
using Topten.GuiKit;

internal sealed class RecordingOptionsPage : OptionsPage
{
    /// <summary>
    /// The page title is passed to the base class already translated, like every other visible
    /// string here.
    /// </summary>
    public RecordingOptionsPage() : base(Localizer.Translate("Recording", null))
    {
    }

    /// <summary>
    /// Each editor is kept in a field as well as added to the layout, because ApplyChanges reads
    /// its current value from these fields rather than searching the view tree.
    /// </summary>
    CheckBox m_enableRecording;
    TextField m_recordingFolder;
    /// <summary>
    /// The Tokens button's menu gets this field through a lambda, so the menu reaches the field
    /// that exists when it opens, not a value captured at construction.
    /// </summary>
    TextField m_recordingFileNameTemplate;
    /// <summary>
    /// The three combo boxes are typed by enum, so SelectedItem can be written back to the settings
    /// without any conversion.
    /// </summary>
    ComboBox<MidiRecorderTimeFormat> m_midiFileTimeFormat;
    ComboBox<SampleType> m_audioFormat;
    ComboBox<WaveWriterFormat> m_waveFormat;
    /// <summary>
    /// Seconds, seconds and a percentage: the threshold editor shows the stored fraction multiplied
    /// by 100.
    /// </summary>
    DoubleField m_autoRecordTimeout;
    DoubleField m_minimumRecordingDuration;
    DoubleField m_audioAutoStopThreshold;
    CheckBox m_enableMidiLooping;
    /// <summary>
    /// Whole milliseconds, written back unchanged as integers.
    /// </summary>
    IntegerField m_recordingTimeAheadMs;
    IntegerField m_recordingUserLatencyMs;

    /// <summary>
    /// Builds the page as a vertical stack of sections headed by OffsetLabels and fills every
    /// editor from the settings as they stand now. The grids list their subviews in row order,
    /// label first, in groups matching the declared column count (three, two, three and three), so
    /// adding a row means adding a complete group in that order.
    /// </summary>
    public override View CreateLayout()
    {
        // The host is asked for its settings each time the layout is built, so the editors show a
        // snapshot taken here; nothing in this page refreshes them afterwards.
        var settings = AppHost.GetInstance();
        // The master switch, folder and file name come from DefaultRecordingSet, while the
        // formats, timings and MIDI options come from this object; ApplyChanges splits its writes
        // the same way.
        var recordingSet = settings.GetRecordingSettings();

        return new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20, -5, 10, 10),
            InitSubViews =
            {
                // Master enable
                new OffsetLabel(Localizer.Translate("Master", null)),
                (m_enableRecording = new CheckBox(Localizer.Translate("Enable Recording", null)) { Checked = settings.DefaultRecordingSet.IsEnabled() }),

                // Files
                new OffsetLabel(Localizer.Translate("Files", null)),
                new GridLayout()
                    {
                        Columns = new GridMetrics[] { 
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.WrapContent },
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.FillParent}, 
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.WrapContent }},
                        ColumnSpacing = 10,
                        RowSpacing = 8,
                        Height = AutoSize.WrapContent,
                        InitSubViews =
                        {
                            new Label(Localizer.Translate("Folder:", null)),
                            (m_recordingFolder = new TextField() { Width = AutoSize.FillParent, Text = settings.DefaultRecordingSet.GetRecordingFolder() }),
                            new Button(Localizer.Translate("Browse...", null))
                            {
                                Width = 90,
                                Click = () =>
                                {
                                    // The folder dialog is built on each click, with only its
                                    // title set before it is shown.
                                    var dlg = new FileDialog
                                    {
                                        Title = Localizer.Translate("Select Recording Folder", null)
                                    };
                                    // The text field changes only when the prompt returns true;
                                    // otherwise the typed path stays as it was.
                                    if (DialogHelpers.PromptFolderDialog(dlg))
                                    {
                                        // The chosen folder goes into the text field only; nothing
                                        // is saved until ApplyChanges copies the field into the
                                        // default recording set.
                                        m_recordingFolder.Text = dlg.Folder;
                                        // Focus is moved to the field after the path is filled in.
                                        m_recordingFolder.TakeFocus(false);
                                    }
                                }
                            },
                            new Label(Localizer.Translate("File name:", null)),
                            (m_recordingFileNameTemplate = new TextField() { Width = AutoSize.FillParent, Text = settings.DefaultRecordingSet.RecordingFileNameFormat}),
                            new Button("Tokens...")
                            {
                                PopupMenu = EditorMenu2.CreateTextFieldMenu(() => m_recordingFileNameTemplate),
                                PopupMenuAlignment = Gravity.Left,
                            }
                        }
                    },

                // Info
                new TextView(Localizer.Translate("Tokens allowed in the recording filename template: %date%, %time%, %datetime%, %number%", null))
                {
                    MarginTop = 20,
                    Gravity = Gravity.CenterY | Gravity.Left,
                    Width = AutoSize.FillParent,
                },

                // Formats
                new OffsetLabel(Localizer.Translate("Formats", null)),
                new GridLayout()
                    {
                        Columns = new GridMetrics[] { 
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.WrapContent },
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.FillParent}, }, 
                        ColumnSpacing = 10,
                        RowSpacing = 8,
                        Height = AutoSize.WrapContent,
                        InitSubViews =
                        {
                            new Label(Localizer.Translate("MIDI time format:", null)),
                            (m_midiFileTimeFormat = new ComboBox<MidiRecorderTimeFormat>()
                            { 
                                Width = 180,
                                FormatItem = (a) =>
                                {
                                    // Turns each time format into the translated text shown in the
                                    // list. The list order comes from LoadItems, not from this
                                    // switch, so RealtimeCompatible is listed first even though it
                                    // is the last case here.
                                    switch (a)
                                    {
                                        case MidiRecorderTimeFormat.MusicalAbsolute:
                                            return Localizer.Translate("Musical (absolute)", null);
                                        case MidiRecorderTimeFormat.MusicalRelative:
                                            return Localizer.Translate("Musical (relative)", null);
                                        case MidiRecorderTimeFormat.RealtimeSmpte:
                                            return Localizer.Translate("Realtime (SMPTE)", null);
                                        case MidiRecorderTimeFormat.RealtimeCompatible:
                                            return Localizer.Translate("Realtime (compatible)", null);
                                    }
                                    // Any value without a case gets null, so a new enum member
                                    // added to LoadItems needs a case here as well to get a label.
                                    return null;
                                },
                                LoadItems = new MidiRecorderTimeFormat[]
                                {
                                    MidiRecorderTimeFormat.RealtimeCompatible,
                                    MidiRecorderTimeFormat.RealtimeSmpte,
                                    MidiRecorderTimeFormat.MusicalAbsolute,
                                    MidiRecorderTimeFormat.MusicalRelative
                                },
                                SelectedItem = recordingSet.MidiTimeFormat,
                            }),

                            new Label(Localizer.Translate("Audio sample type:", null)),
                            (m_audioFormat = new ComboBox<SampleType>()
                            { 
                                Width = 180,
                                FormatItem = (a) =>
                                {
                                    // Maps each sample type to its translated label by bit depth,
                                    // telling the two 32-bit types apart as integer and float; the
                                    // LSB types listed here are the only ones offered.
                                    switch (a)
                                    {
                                        case SampleType.Int16LSB:
                                            return Localizer.Translate("16-Bit", null);
                                        case SampleType.Int24LSB:
                                            return Localizer.Translate("24-Bit", null);
                                        case SampleType.Int32LSB:
                                            return Localizer.Translate("32-Bit (integer)", null);
                                        case SampleType.Float32LSB:
                                            return Localizer.Translate("32-bit (float)", null);
                                        case SampleType.Float64LSB:
                                            return Localizer.Translate("64-Bit (float)", null);
                                    }
                                    // Null for any sample type outside the five cases above.
                                    return null;
                                },
                                LoadItems = new SampleType[]
                                {
                                    SampleType.Int16LSB,
                                    SampleType.Int24LSB,
                                    SampleType.Int32LSB,
                                    SampleType.Float32LSB,
                                    SampleType.Float64LSB,
                                },
                                SelectedItem = recordingSet.AudioFormat,
                            }),

                            new Label(Localizer.Translate("Audio file format:", null)),
                            (m_waveFormat = new ComboBox<WaveWriterFormat>()
                            { 
                                Width = 180,
                                FormatItem = (a) =>
                                {
                                    // Three container choices, offered in the same order as these
                                    // cases, with Auto shown as Automatic.
                                    switch (a)
                                    {
                                        case WaveWriterFormat.Auto:
                                            return Localizer.Translate("Automatic", null);
                                        case WaveWriterFormat.Wave:
                                            return Localizer.Translate("Wave", null);
                                        case WaveWriterFormat.Wave64:
                                            return Localizer.Translate("Wave64", null);
                                    }
                                    // Any other value falls through to null.
                                    return null;
                                },
                                LoadItems = new WaveWriterFormat[]
                                {
                                    WaveWriterFormat.Auto,
                                    WaveWriterFormat.Wave,
                                    WaveWriterFormat.Wave64,
                                },
                                SelectedItem = recordingSet.WaveFormat,
                            }),
                        }
                    },

                // Behaviour Options
                new OffsetLabel(Localizer.Translate("Behavior Options", null)),
                new GridLayout()
                {
                        Columns = new GridMetrics[] {
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.WrapContent },
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.WrapContent },
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.WrapContent},
                        }, 
                        ColumnSpacing = 10,
                        RowSpacing = 3,
                        Height = AutoSize.WrapContent,
                        InitSubViews =
                        {
                            new Label(Localizer.Translate("Automatically stop after:", null)),
                            (m_autoRecordTimeout = new DoubleField()
                            {
                                HasSpinner = true,
                                Width = 70,
                                Format = "0.00",
                                Step = 0.1,
                                Value = recordingSet.AutoRecordTimeout,
                                MinValue = 0.1,
                            }),
                            new TextView(Localizer.Translate("seconds", null)),

                            new Label(Localizer.Translate("Discard recordings less than:", null)),
                            (m_minimumRecordingDuration = new DoubleField()
                            {
                                HasSpinner = true,
                                Width = 70,
                                Format = "0.00",
                                Step = 0.1,
                                Value = recordingSet.MinimumRecordingLength,
                                MinValue = 0.1,
                            }),
                            new TextView(Localizer.Translate("seconds", null)),

                            new Label(Localizer.Translate("Auto-stop audio threshold:", null)),
                            (m_audioAutoStopThreshold = new DoubleField()
                            {
                                HasSpinner = true,
                                Width = 70,
                                Format = "0.00",
                                Step = 0.05,
                                Value = recordingSet.AudioNoiseThreshold * 100,
                                MinValue = 0
                            }),
                            new TextView("%" ),
                        }
                },

                // MIDI files...
                new OffsetLabel(Localizer.Translate("MIDI File Options", null)),
                (m_enableMidiLooping = new CheckBox(Localizer.Translate("Import MIDI Loops", null)) { Checked = recordingSet.EnableMidiLooping}),
                new GridLayout
                { 
                        Columns = new GridMetrics[] {
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.WrapContent },
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.WrapContent },
                            new GridMetrics(AutoSize.WrapContent, Gravity.CenterY, 1, 0, double.MaxValue) { size = AutoSize.WrapContent},
                        }, 
                        ColumnSpacing = 10,
                        RowSpacing = 3,
                        Height = AutoSize.WrapContent,
                        MarginTop = 5,
                        InitSubViews =
                        {
                            new Label(Localizer.Translate("Recording time ahead:", null)),
                            (m_recordingTimeAheadMs = new IntegerField
                            {
                                Width = 70,
                                Value = recordingSet.RecordingTimeAheadMs,
                                MinValue = 0
                            }),
                            new TextView(Localizer.Translate("ms", null)),

                            new Label(Localizer.Translate("User latency:", null)),
                            (m_recordingUserLatencyMs = new IntegerField
                            {
                                Width = 70,
                                Value = recordingSet.RecordingUserLatencyMs,
                                MinValue = 0
                            }),
                            new TextView(Localizer.Translate("ms", null)),
                        }
                },
            }
        };
    }

    /// <summary>
    /// Writes every editor back where CreateLayout read it from: the master switch and the file
    /// settings to the host and its default recording set, the rest to the recording settings.
    /// </summary>
    public override void ApplyChanges()
    {
        // Fetched again rather than reused from CreateLayout, so the writes land on whatever
        // objects the host returns at apply time.
        var settings = AppHost.GetInstance();
        var recordingSet = settings.GetRecordingSettings();

        // The master switch and the folder go through setter methods on the default set, while the
        // file name template is assigned as a property.
        settings.DefaultRecordingSet.SetEnabled(m_enableRecording.Checked);
        settings.DefaultRecordingSet.SetRecordingFolder(m_recordingFolder.Text);
        settings.DefaultRecordingSet.RecordingFileNameFormat = m_recordingFileNameTemplate.Text;
        // Selections are written back as the enum values they hold; the combo boxes offer no
        // choices other than those loaded in CreateLayout.
        recordingSet.MidiTimeFormat = m_midiFileTimeFormat.SelectedItem;
        recordingSet.AudioFormat = m_audioFormat.SelectedItem;
        recordingSet.WaveFormat = m_waveFormat.SelectedItem;
        // The double editors are narrowed to float. No range check is made here; the only bounds
        // are the MinValue settings given to the editors in CreateLayout, 0.1 seconds for both
        // durations.
        recordingSet.AutoRecordTimeout = (float)m_autoRecordTimeout.Value;
        recordingSet.MinimumRecordingLength = (float)m_minimumRecordingDuration.Value;
        // The editor shows the threshold as a percentage.
        recordingSet.AudioNoiseThreshold = (float)(m_audioAutoStopThreshold.Value / 100);
        // Looping and both millisecond values are copied as they are, with the editors' MinValue
        // of 0 as the only lower bound on the two integers.
        recordingSet.EnableMidiLooping = m_enableMidiLooping.Checked;
        recordingSet.RecordingTimeAheadMs = m_recordingTimeAheadMs.Value;
        recordingSet.RecordingUserLatencyMs = m_recordingUserLatencyMs.Value;
    }

    /// <summary>
    /// Adds nothing of its own to the base class's load handling.
    /// </summary>
    public override void OnDidLoad()
    {
        base.OnDidLoad();
    }
}
