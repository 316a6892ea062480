/*
 * A dialog for editing an ordered list of integers, each shown as a note number and, when a
 * ResourceIndex database is loaded, resolved to an instrument group and entry. Selecting a row
 * copies its value into the note editor and the combo boxes. Editing the note writes it back into
 * the selected row, and picking an instrument and intent builds a value from the group key and the
 * entry number. The _updating flag stops these handlers from feeding back into one another.
 * Callers fill the dialog with SetPrograms and LoadFile and read it back with GetPrograms and
 * GetFilePath.
 */
using System;
using System.IO;
using System.Linq;
using Topten.GuiKit;

sealed class ProgramListDialog : Dialog
{
    /// <summary>
    /// The mapping values in list order; each row is one integer.
    /// </summary>
    ListBox<int> _events;
    ComboBox<ResourceIndex.Group> _instrument;
    ComboBox<ResourceIndex.Entry> _intent;
    PathEditor _noteNumberEditor;
    /// <summary>
    /// Set while one handler pushes values into the other controls, so their change handlers don't
    /// write back.
    /// </summary>
    bool _updating;
    Button _delete;
    Button _moveUp;
    Button _moveDown;
    /// <summary>
    /// Null when no database is loaded; the combo boxes then hold only their null entry.
    /// </summary>
    ResourceIndex _mid;
    TextView _databaseStatus;

    public ProgramListDialog()
    {
        Title = Localizer.Translate("Edit Note Mapping", null);
        Resizeable = true;

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews =
            [
                new Label(Localizer.Translate("Use this dialog to map notes from a selected MIDI instrument to Cantabile sounds:", null)),
                _events = new()
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    MinHeight = 120,
                    MinWidth = 510,
                    Columns = 
                    [
                        new Topten.GuiKit.ColumnHeaders.Column(Localizer.Translate("Note", null), 90),
                        new Topten.GuiKit.ColumnHeaders.Column(Localizer.Translate("Instrument Selection", null), 390),
                    ],
                    SelectionChanged = SelectionChanged,
                    FormatSubItem = MappedInstrumentFormatItem,
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    Gravity = Gravity.CenterVertical | Gravity.Left,
                    Spacing = 5,
                    InitSubViews =
                    [
                        new Button(Localizer.Translate("Insert", null)) { Click = InsertMapping },
                        _delete = new Button(Localizer.Translate("Delete", null)) { Click = DeleteMapping },
                        _moveUp = new Button("Move Up") { Click = MoveUp },
                        _moveDown = new Button("Move Down") { Click = MoveDown },
                    ],
                },

                new GroupBox(Localizer.Translate("Mapping", null))
                {
                    Height = AutoSize.WrapContent,
                    ContentView = new LinearLayout(Orientation.Vertical)
                        {
                            InitSubViews =
                            [
                                new GridLayout()
                                {
                                    RowSpacing = 5,
                                    ColumnSpacing = 8,
                                    Columns = 
                                    [
                                        new GridMetrics(AutoSize.WrapContent) { size = AutoSize.WrapContent },
                                        new GridMetrics(AutoSize.WrapContent) { size = AutoSize.WrapContent },
                                    ],

                                    InitSubViews =
                                    [
                                        new Label(Localizer.Translate("Note:", null)),
                                        _noteNumberEditor = new PathEditor()
                                        {
                                            TextChanged = ContentModified,
                                        },
                                        new Label(Localizer.Translate("Instrument:", null)),
                                        _instrument = new ComboBox<ResourceIndex.Group>()
                                        {
                                            FormatItem = x => x?.Title ?? Localizer.Translate("(no selection)", null),
                                            Width = 280,
                                            SelectionChanged = InstrumentSelected,
                                        },
                                        new Label(Localizer.Translate("Intent:", null)),
                                        _intent = new ComboBox<ResourceIndex.Entry>()
                                        {
                                            FormatItem = x => x?.Text ?? Localizer.Translate("(no selection)", null),
                                            Width = 280,
                                            SelectionChanged = () =>
                                            {
                                                // Ignore selection changes made by
                                                // SelectedMappingChanged while it syncs the combo
                                                // boxes.
                                                if (_updating)
                                                    return;

                                                // Get selected group & entry
                                                var group = _instrument.SelectedItem;
                                                var entry = _intent.SelectedItem;
                                                if (group!=null && entry!=null)
                                                {
                                                    // The group key goes above the low 7 bits, which
                                                    // hold the entry number: key 2 with number 5 gives 2
                                                    // * 128 + 5 = 261. ContentModified then stores this
                                                    // value in the selected row.
                                                    _noteNumberEditor.WriteValue(group.Key << 7 | entry.Number);
                                                    ContentModified();
                                                }
                                            }
                                        },
                                    ],
                                }
                            ]
                        }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    InitSubViews =
                    [
                        _databaseStatus = new TextView(Localizer.Translate("No database selected", null)){ Width = AutoSize.FillParent },
                        new Button(Localizer.Translate("Select", null))
                        {
                            Click = SelectDatabase,
                        },
                        new Button(Localizer.Translate("Clear", null))
                        {
                            Click = () => LoadDatabase(null),
                        }
                    ]
                },

                new OKCancelButtons(),
            ]
        };

        // Sets up the button states and the empty combo lists, then syncs the editor;
        // SelectionChanged does nothing while no row is selected.
        _events.SelectedIndex = 0;
        OnSelectedMappingChanged();
        UpdateInstrumentList();
        SelectionChanged();
    }

    public string GetFilePath()
    {
        return _mid?.GetFilePath();
    }

    public void LoadFile(string path)
    {
        LoadDatabase(path);
    }

    public int[] GetPrograms()
    {
        // Returns the current row order, including any inserts and moves.
        return _events.Items.ToArray();
    }

    public void SetPrograms(int[] mapping)
    {
        // Replaces all rows and selects the first one if there is one, so that the editor and
        // combo boxes show it.
        _events.LoadItems = mapping;
        if (_events.Items.Count > 0)
            _events.SelectedIndex = 0;
        SelectionChanged();
    }

    protected override void OnOK()
    {
        base.OnOK();
    }

    void SelectionChanged()
    {
        // The guard covers both the editor write and the combo sync, so neither ContentModified
        // nor the intent handler writes into the row while it is only being shown.
        if (_events.SelectedIndex < 0 || _updating)
            return;

        _updating = true;
        _noteNumberEditor.WriteValue(_events.SelectedItem);
        SelectedMappingChanged(_events.SelectedItem);
        _updating = false;
        OnSelectedMappingChanged();
    }

    void ContentModified()
    {
        if (_events.SelectedIndex < 0 || _updating)
            return;

        _updating = true;
        // Stores the editor's value in the selected row, then re-syncs the combo boxes under the
        // same guard.
        _events.Items[_events.SelectedIndex] = _noteNumberEditor.ReadValue();
        SelectedMappingChanged(_events.SelectedItem);
        _updating = false;
    }

    void SelectedMappingChanged(int noteAndChannel)
    {
        if (_mid==null)
            return;

        // Setup combo boxes
        var (group, entry) = _mid.FindEntry(noteAndChannel);
        // The instrument is reassigned only when it differs, because InstrumentSelected rebuilds
        // the intent list and clears its selection; the entry is then chosen from the rebuilt
        // list.
        if (_instrument.SelectedItem!=group)
        {
            _instrument.SelectedItem = group;
            InstrumentSelected();
        }

        _intent.SelectedItem = entry;
    }

    void InstrumentSelected()
    {
        var group = _instrument.SelectedItem;
        _intent.Items.Clear();
        // A leading null item keeps "(no selection)" available for every group.
        _intent.Items.Add(null);
        _intent.SelectedItem = null;
        if (group!=null)
        {
            _intent.Items.AddRange(group.Entries);
        }
    }

    void OnSelectedMappingChanged()
    {
        var index = _events.SelectedIndex;
        var count = _events.Items.Count;
        // Delete needs at least two rows, so Delete can't empty the list. Example: with 3 rows and
        // row 2 selected, Move Up is on and Move Down is off, because 2 + 1 < 3 is false.
        _delete.Enabled = index >= 0 && count > 1;
        _moveUp.Enabled = index > 0;
        _moveDown.Enabled = index >= 0 && index + 1 < count;
    }

    void InsertMapping()
    {
        // With no selection, a copy of the last row is appended, or the editor's value if the list
        // is empty; otherwise the selected row is copied just below it. Example: [10, 20] with row
        // 0 selected becomes [10, 10, 20] with row 1 selected.
        var index = _events.SelectedIndex;
        if (index < 0)
        {
            // On an empty list the number currently in the editor is added instead.
            _events.Items.Add(_events.Items.Count > 0 ? _events.Items[_events.Items.Count - 1] : _noteNumberEditor.ReadValue());
            _events.SelectedIndex = _events.Items.Count - 1;
        }
        else
        {
            _events.Items.Insert(index + 1, _events.Items[index]);
            _events.SelectedIndex = index + 1;
        }
        OnSelectedMappingChanged();
    }

    void DeleteMapping()
    {
        var index = _events.SelectedIndex;
        if (index >= 0 && _events.Items.Count > 1)
        {
            _events.Items.RemoveAt(index);
            // The same index stays selected when a row moves up into it, otherwise the row before
            // it: [a, b, c] with row 2 deleted becomes [a, b] with row 1 selected.
            if (index < _events.Items.Count)
                _events.SelectedIndex = index;
            else
                _events.SelectedIndex = index - 1;
        }

        OnSelectedMappingChanged();
    }

    void MoveUp()
    {
        var index = _events.SelectedIndex;
        if (index > 0)
        {
            _events.Items.Move(index, index - 1);
        }
        OnSelectedMappingChanged();
    }

    void MoveDown()
    {
        var index = _events.SelectedIndex;
        if (index >=0 && index + 1 < _events.Items.Count)
        {
            _events.Items.Move(index, index + 1);
        }
        OnSelectedMappingChanged();
    }

    void UpdateInstrumentList()
    {
        // Resets the status text and both combo boxes to lists with only a null item; LoadDatabase
        // calls this first, so a null or failed load leaves this empty state.
        _databaseStatus.Text = Localizer.Translate("No database selected", null);
        _instrument.Items.Clear();
        _intent.Items.Clear();

        // Add null items
        _instrument.Items.Add(null);
        _intent.Items.Add(null);

        _instrument.SelectedItem = null;
        _intent.SelectedItem = null;
    }

    void LoadDatabase(string path)
    {
        try
        {
            UpdateInstrumentList();

            // Load database
            _mid = ResourceIndex.TryLoad(path);

            // Setup instrument pickers
            if (_mid==null)
            {
                // A null result from TryLoad keeps the reset state and the "No database selected"
                // text.
                _databaseStatus.Text = Localizer.Translate("No database selected", null);
                return;
            }

            _instrument.Items.AddRange(_mid.Groups);
            // Syncs the combo boxes to the value now in the editor, then redraws every row so the
            // second column shows the resolved names.
            SelectedMappingChanged(_noteNumberEditor.ReadValue());

            _events.UpdateAllItems();
            _databaseStatus.Text = string.Format("Using database: {0}", Path.GetFileName(_mid.GetFilePath()));
        }
        catch (Exception x)
        {
            // Any failure while loading resets the controls and reports the path in an error box.
            UpdateInstrumentList();
            MessageBox.Error(string.Format(Localizer.Translate("Failed to open MIDI instrument database:\n{0}", null), path), x);
        }
    }

    void SelectDatabase()
    {
        // LoadFileTypes alternates a description with its file pattern.
        var dlg = new FileDialog()
        {
            LoadFileTypes =
            [
                Localizer.Translate("Cantabile Instrument Database Files", null),
                "*.mid",
                Localizer.Translate("Program List Files", null),
                "*.*",
                Localizer.Translate("Text Files", null),
                "*.txt",
                Localizer.Translate("All Files", null),
                "*.*"
            ],
        };
        // Starts the file picker at the current database file, if one is loaded.
        if (_mid!=null)
            dlg.FileName = _mid.GetFilePath();
        if (!DialogHelpers.PromptForFile(dlg))
            return;
        LoadDatabase(dlg.FileName);
    }

    string MappedInstrumentFormatItem(int li, int si)
    {
        // Column 0 shows the formatted number. Column 1 shows "entry (group)" when the value
        // resolves to both a group and an entry, and "(no sound selected)" otherwise.
        if (si == 0)
            return ProgramNumbers.Format(li);

        if (_mid != null)
        {
            var (group, entry) = _mid.FindEntry(li);
            if (group != null && entry != null)
            {
                return string.Format("{0} ({1})", entry.Text, group.Title);
            }
        }
        return "(no sound selected)";
    }
}
