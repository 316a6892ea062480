/*
 * Edits a note map filter, which holds a channel mask and, for each of the 128 note numbers, a
 * list of notes that it is redirected to. A list box of source notes and a text field of target
 * notes are kept in step by two handlers. A selection change loads the selected notes' common
 * targets into the field, and a text edit writes the parsed values to every selected note. The
 * _updatingFromControl flag keeps these two directions apart, so refilling the field from code is
 * not written back into the model. A drop-down menu offers presets, bulk fills, clipboard copy and
 * paste, and file load and save, each followed by a refresh of the list and the field.
 */
using System;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;

/// <summary>
/// An editor for the note mapping
/// </summary>
public sealed class NoteMapEditor : ViewUpdater
{
    /// <summary>
    /// The filter being edited; every read or write of note targets and the channel mask goes
    /// through it.
    /// </summary>
    NoteMapFilter DataModel;
    /// <summary>
    /// Set while this class fills Target itself, so that UpdateWhenTextChanged ignores any text
    /// change this causes.
    /// </summary>
    bool _updatingFromControl = false;
    ChannelMaskPicker ChannelGui;
    TextView NoteInLabel;
    IntegerListTextField Target;
    ListBox<int> NoteMapSource;

    /// <summary>
    /// The cast throws InvalidCastException unless the parent is a NoteMapFilter.
    /// </summary>
    public NoteMapEditor(FilterItemBase parent) : base(parent)
    {
        DataModel = (NoteMapFilter)parent;
    }

    /// <summary>
    /// Build the note map preset menu
    /// </summary>
    public Menu BuildPresetMenu()
    {
        // The preset file is read each time this runs, and CreateView calls it while building the
        // drop-down.
        var m = new Menu(Localizer.Translate("", null));

        // Get the menu definition file
        var file = AppHost.GetInstance().FindResourceFile(Paths.NoteMapFile);
        // A missing file leaves the submenu empty, and an entry with an empty name becomes a
        // separator instead of a command.
        if (file != null)
        {
            // Load if file present
            var menu = Json.ParseFile<ScaleDefinition[]>(file);

            // Add each item
            foreach (var item in menu)
            {
                // Separator?
                if (item.Name == "")
                {
                    m.Items.Add(new MenuSeparator());
                    continue;
                }

                // Create command...
                var menu_item = new MenuItem(item.Name, null);
                m.Items.Add(menu_item);
                // foreach gives each iteration its own item, so every command keeps its own
                // preset, whose intervals are each offset by 1000 before formatting. The flag is
                // not set here, so if FormatValues raises TextChanged, UpdateWhenTextChanged
                // applies the preset to all selected notes.
                menu_item.Clicked = (a) =>
                {
                    Target.FormatValues(item.Intervals.Select(x => x + 1000).ToArray());
                };
            }
        }

        // Done
        return m;
    }

    /// <summary>
    /// Stores the channel picker, list box, label and text field in fields as they are created, so
    /// that the handlers and ApplyViewState can compare against them and update them. The list
    /// holds note numbers 0-127, and FormatRedirect fills its second column.
    /// </summary>
    public override View CreateView()
    {
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[] {
                new Label(Localizer.Translate("", null)),

                (ChannelGui = new ChannelMaskPicker() {
                    ChangedCallback = SafeApply,
                }),

                new LinearLayout(Orientation.Horizontal) {
                    Spacing = 10,
                    InitSubViews = new View[] {
                        (NoteMapSource = new ListBox<int>() {
                            Width = 250,
                            Height = AutoSize.FillParent,
                            MarginBottom = 10,
                            MultiSelect=true,
                            Columns=new[] {
                                new Column(Localizer.Translate("", null), 90),
                                new Column(Localizer.Translate("", null), 90),
                            },
                            FormatSubItem=FormatRedirect,
                            LoadItems=Enumerable.Range(0, 128), 
                            SelectionChanged=UpdateAfterSelectionChanged,
                            SelectedIndex=0,
                        }),

                        new LinearLayout(Orientation.Vertical) {
                            Spacing = 5,
                            Width = AutoSize.FillParent,
                            InitSubViews = new View[] {

                                (NoteInLabel = new Label(Localizer.Translate("", null)) {
                                    Width = AutoSize.FillParent
                                }),

                                (Target = new IntegerListTextField() {
                                    TextChanged = UpdateWhenTextChanged,
                                }),

                                new Button(Localizer.Translate("", null)) {
                                    MarginTop = 20,
                                    HasDropArrow = true,
                                    PopupMenuAlignment = Gravity.Bottom,
                                    PopupMenu = new Menu(null)
                                    {
                                        InitItems = new MenuBase[]
                                        {
                                            BuildPresetMenu(),
                                            new MenuSeparator(),
                                            new MenuItem(Localizer.Translate("Linear", null), null)
                                            {
                                                Clicked=(a) => {
                                                    // Maps each note to itself, which FormatRedirect
                                                    // shows as <as-is>.
                                                    for (int i = 0; i < 128; i++)
                                                    {
                                                        DataModel.SetNoteTargets((byte)i, new int[] { i });
                                                    }
                                                    // The model was changed directly, so every row and
                                                    // the target field must be redrawn by hand.
                                                    NoteMapSource.UpdateAllItems();
                                                    UpdateAfterSelectionChanged();
                                                },
                                            },
                                            new MenuItem(Localizer.Translate("NoGo (disable all notes)", null), null)
                                            {
                                                Clicked=(a) => {
                                                    for (int i = 0; i < 128; i++)
                                                    {
                                                        DataModel.SetNoteTargets((byte)i, new int[0]);
                                                    }
                                                    NoteMapSource.UpdateAllItems();
                                                    UpdateAfterSelectionChanged();
                                                },
                                            },
                                            new MenuSeparator(),
                                            new MenuItem(Localizer.Translate("Copy Mapping to Clipboard", null), null)
                                            {
                                                Clicked=(a) => {
                                                    // Copies the whole map as JSON under a private
                                                    // format name, which the paste item tests for.
                                                    var db = new DataBundle();
                                                    db.Add("cantabile-json/usb-note-map", Json.Format(DataModel.NoteMap));
                                                    db.SetClipboard();
                                                },
                                            },
                                            new MenuItem(Localizer.Translate("Apply Mapping from Clipboard", null), null)
                                            {
                                                MenuOpening = (a) => {
                                                    // Runs as the menu opens, so the paste item is
                                                    // enabled only when the clipboard holds a copied
                                                    // map.
                                                    var db = DataBundle.FromClipboard();
                                                    a.Enabled = db.QueryFormat("cantabile-json/usb-note-map");
                                                },
                                                Clicked=(a) => {
                                                    // The format is checked again because the clipboard
                                                    // can change between opening the menu and clicking.
                                                    // JSON that parses to null leaves the map unchanged.
                                                    var db = DataBundle.FromClipboard();
                                                    if (!db.QueryFormat("cantabile-json/usb-note-map"))
                                                        return;
                                                    var noteMap = Json.Parse<int[][]>(db.GetData<string>("cantabile-json/usb-note-map"));
                                                    if (noteMap==null)
                                                        return;
                                                    DataModel.NoteMap = noteMap;
                                                    NoteMapSource.UpdateAllItems();
                                                    UpdateAfterSelectionChanged();
                                                },
                                            },
                                            new MenuSeparator(),
                                            new MenuItem(Localizer.Translate("Load Mapping from File...", null), null)
                                            {
                                                Clicked=(a) => {
                                                    var dlg = new FileDialog();
                                                    dlg.LoadFileTypes = new string[] {
                                                        Localizer.Translate("USB Note Map", null), "*.cant-usb-note-map",
                                                        Localizer.Translate("All Files", null), "*.*",
                                                    };
                                                    if (!DialogHelpers.PromptForFile(dlg))
                                                        return;

                                                    // Two formats are accepted. The first is a JSON
                                                    // array of target arrays. If parsing that throws,
                                                    // the file is read as a JSON array of single values,
                                                    // each becoming a one-note list, so [60, 62] loads
                                                    // as [[60], [62]]. A null result from either parse
                                                    // cancels quietly, and an exception from the second
                                                    // parse or from applying the map reaches the outer
                                                    // catch and is shown.
                                                    try
                                                    {
                                                        int[][] json;
                                                        try
                                                        {
                                                            // Standard JSON
                                                            json = Json.ParseFile<int[][]>(dlg.FileName);
                                                            if (json == null)
                                                                return;
                                                        }
                                                        catch
                                                        {
                                                            // Try byte[] format
                                                            var bytes = Json.ParseFile<byte[]>(dlg.FileName);
                                                            if (bytes == null)
                                                                return;

                                                            json = bytes.Select(x => new int[] { x }).ToArray();
                                                        }

                                                        DataModel.NoteMap = json;
                                                        NoteMapSource.UpdateAllItems();
                                                        UpdateAfterSelectionChanged();
                                                    }
                                                    catch(Exception x)
                                                    {
                                                        MessageBox.Error(string.Format(Localizer.Translate("Failed to load '{0}'", null), dlg.FileName), x);
                                                    }
                                                },
                                            },
                                            new MenuItem(Localizer.Translate("Save Mapping to File...", null), null)
                                            {
                                                Clicked=(a) => {
                                                    // The map is written as the plain int[][] JSON that
                                                    // the first load branch reads.
                                                    var dlg = new FileDialog();
                                                    dlg.LoadFileTypes = new string[] {
                                                        Localizer.Translate("USB Note Map", null), "*.cant-usb-note-map",
                                                        Localizer.Translate("All Files", null), "*.*",
                                                    };
                                                    if (!DialogHelpers.PromptForFileWithOption(dlg))
                                                        return;

                                                    try
                                                    {
                                                        Json.WriteFile(dlg.FileName, DataModel.NoteMap);
                                                    }
                                                    catch (Exception x)
                                                    {
                                                        MessageBox.Error(string.Format(Localizer.Translate("Failed to save '{0}'", null), dlg.FileName), x);
                                                    }
                                                },
                                            }
                                        }
                                    }
                                },
                            }
                        },
                    },
                },
            },
        };
    }

    /// <summary>
    /// Refreshes the target field for the current selection first, then the channel picker from the
    /// model.
    /// </summary>
    protected override void UpdateView()
    {
        UpdateAfterSelectionChanged();
        ChannelGui.SetChannelMask(DataModel.ChannelMask);
    }

    /// <summary>
    /// Only the channel mask is copied back here, because note targets are written to the model as
    /// soon as the text and menu handlers run.
    /// </summary>
    protected override void ApplyChanges()
    {
        DataModel.ChannelMask = ChannelGui.GetChannelMask();
    }

    /// <summary>
    /// A note-on aimed at the list selects that note and scrolls to it. A note-on aimed at the
    /// target field replaces its contents with that single note. Messages from the channel picker
    /// stop here, and all others are passed to the base class.
    /// </summary>
    public override void ApplyViewState(View source, MidiMessage message)
    {
        // Ignore messages from the channel picker
        if (source == ChannelGui)
            return;

        if (message.IsNoteOn())
        {
            if (source == NoteMapSource)
            {
                NoteMapSource.SelectedItem = message.GetData1Value();
                NoteMapSource.EnsureIndexVisible(NoteMapSource.SelectedItem);
            }

            if (source == Target)
            {
                // The flag stops any TextChanged raised by FormatValues from applying the value,
                // and the explicit call that follows applies it exactly once to every selected
                // note.
                _updatingFromControl = true;
                Target.FormatValues(new int[] { message.GetData1Value() });
                _updatingFromControl = false;
                UpdateWhenTextChanged();
            }
        }

        base.ApplyViewState(source, message);
    }

    /// <summary>
    /// Shows a target list only when every selected note shares it. For example, notes mapped to
    /// [64, 60] and [60, 64] match after sorting, so the field shows those two notes, while adding
    /// a note mapped to [62] clears the field. With nothing selected, the field is only disabled
    /// and keeps its text.
    /// </summary>
    void UpdateAfterSelectionChanged()
    {
        Target.Enabled = NoteMapSource.SelectedCount > 0;

        if (NoteMapSource.SelectedCount > 0)
        {
            // Display the mapping is in the text box...
            if (NoteMapSource.SelectedCount == 1)
            {
                NoteInLabel.Text = string.Format(Localizer.Translate("Redirected Notes (received by your musical device {0}):", null), NoteNumbers.FormatNote(NoteMapSource.SelectedIndex));
            }
            else
            {
                NoteInLabel.Text = string.Format(Localizer.Translate("{0} Receiving Devices Selected", null), NoteMapSource.SelectedCount);
            }

            var sels = NoteMapSource.SelectedIndices;
            // Sorting lets SameIndices, which is order-sensitive, treat the same set of targets as
            // equal.
            int[] TargetRedirect = DataModel.GetNoteTargets((byte)sels[0]).OrderBy(a => a).ToArray();
            for (int i=1; i<sels.Length; i++)
            {
                var t = DataModel.GetNoteTargets((byte)sels[i]).OrderBy(a => a).ToArray();
                if (!SameIndices(TargetRedirect, t))
                {
                    TargetRedirect = null;
                    break;
                }
            }

            // An empty list stands for mixed targets. The flag set around the refill keeps this
            // empty display from being written back, which would otherwise clear every selected
            // note.
            if (TargetRedirect == null)
                TargetRedirect = new int[] { };

            // Update target box
            _updatingFromControl = true;
            Target.FormatValues(TargetRedirect);
            _updatingFromControl = false;
        }
    }

    /// <summary>
    /// Parses the field and gives the same list to every selected note, redrawing each affected
    /// row. It returns at once while the class is filling the field itself.
    /// </summary>
    void UpdateWhenTextChanged()
    {
        if (_updatingFromControl)
            return;

        // Get the list of notes...
        var indices = Target.ParseValues();

        // Now update
        foreach (int sel in NoteMapSource.SelectedIndices)
        {
            DataModel.SetNoteTargets((byte)sel, indices);
            NoteMapSource.UpdateItemAt(sel);
        }
    }

    string FormatRedirect(int source, int col)
    {
        switch (col)
        {
            case 0:
                return NoteNumbers.FormatNumbered(source);
            case 1:
                var s = DataModel.GetNoteTargets((byte)source);
                if (s.Length == 0)
                    return Localizer.Translate("<none>", null);
                if (s.Length == 1 && s[0] == source)
                    return Localizer.Translate("<as-is>", null);
                return string.Join(", ", s.Select(x => ValueTextConverter.FormatMidiValue(x)));
        }

        return "???";
    }

    /// <summary>
    /// Compares element by element, so order matters, and arrays of different lengths are never
    /// equal.
    /// </summary>
    internal static bool SameIndices(int[] a, int[] b)
    {
        if (a.Length != b.Length)
            return false;

        for (int i=0; i<a.Length; i++)
        {
            if (a[i] != b[i])
                return false;
        }

        return true;
    }
}
