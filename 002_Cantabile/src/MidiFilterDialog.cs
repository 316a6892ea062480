/*
 * Edits the ordered item list of a MIDI filter that belongs to a command source. The list box
 * mirrors the filter's items one to one and always ends with a null placeholder row. Selecting a
 * single item shows an editor panel for it; these panels are built on demand by CreateEditor and
 * cached per item. Structural edits (add, import, paste, delete, move, duplicate) run as undoable
 * commands that change the list box and the filter's items at the same indices. The undo history
 * is kept on the filter's editor tag, so it survives across sources and dialog instances. While
 * monitoring is on, incoming MIDI reaches the focused control of the open editor; three of the
 * editor panels, which copy an item into their controls and write them back, are included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Core;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;

/// <summary>
/// Non-modal use goes through Show, which keeps one shared instance and retargets it to each source
/// passed in; the public constructors instead bind a filter or a source at once.
/// </summary>
public sealed class MidiFilterDialog : Dialog
{
    /// <summary>
    /// The single dialog reused by Show; it is assigned on the first call that passes the feature
    /// check and is not reset anywhere in this class.
    /// </summary>
    private static MidiFilterDialog _instance;

    /// <summary>
    /// JSON snapshot of the filter taken when it was bound; Revert parses it back, and it is null
    /// whenever no filter is bound, which makes Revert do nothing.
    /// </summary>
    private string _originalJson;
    private CheckBox _monitorCheckBox;
    private Button _okButton;
    private Button _cancelButton;
    /// <summary>
    /// Row i holds the filter's item i, and one extra null row at the end shows placeholder text
    /// with no check box. Every command relies on these two lists staying index-aligned.
    /// </summary>
    private ListBox<FilterItemBase> _listBox;
    private GroupBox _editorGroup;
    /// <summary>
    /// Editors cached per item so reselecting an item keeps its panel and view state; emptied
    /// whenever the source changes.
    /// </summary>
    private Dictionary<FilterItemBase, ViewUpdater> _editors;
    /// <summary>
    /// The single selected item; null when nothing, only the placeholder, or several rows are
    /// selected.
    /// </summary>
    private FilterItemBase _selectedItem;
    /// <summary>
    /// Context menu for the list box; a separate instance from the Edit button's menu, though both
    /// come from CreateEditMenu.
    /// </summary>
    private Menu _contextMenu;
    /// <summary>
    /// Undo stack taken from the UndoHolder on the current filter's editor tag; it is shared with
    /// any earlier dialog that edited the same filter.
    /// </summary>
    private UndoManager<MidiFilterDialog> _undo;
    /// <summary>
    /// Guards StartMonitoring and StopMonitoring so the forwarder is registered and unregistered at
    /// most once per start.
    /// </summary>
    private bool _monitoring;
    private MessageForwarder _forwarder;
    private MidiFilter _filter;
    /// <summary>
    /// The object whose filter is edited; its two image events are subscribed while it is set, so
    /// it must be replaced through SetSource.
    /// </summary>
    private IRootedCommandSource _source;

    /// <summary>
    /// Builds the UI, then binds a filter directly with no source, so the title is not updated from
    /// a source name.
    /// </summary>
    public MidiFilterDialog(MidiFilter filter) : this()
    {
        SetFilter(filter);
    }

    /// <summary>
    /// Builds the UI, then binds a source, which loads its filter and subscribes to its events.
    /// </summary>
    public MidiFilterDialog(IRootedCommandSource source) : this()
    {
        SetSource(source);
    }

    /// <summary>
    /// Builds the whole layout and the message forwarder only; no filter, source or undo stack is
    /// set, so the public constructors chain to this and bind one afterwards.
    /// </summary>
    private MidiFilterDialog()
    {
        _editors = new Dictionary<FilterItemBase, ViewUpdater>();
        Title = Localizer.Translate(StringDecoder.GetString(1409961545), null);
        Resizeable = false;
        _contextMenu = CreateEditMenu();

        var addMenu = new Menu(null);
        // One entry per filter type, 32 in all; each one has a matching case in CreateEditor. The
        // entries are sorted by title with one fixed substring removed, the same substring
        // stripped from the editor group title.
        addMenu.InitItems = new MenuItem[]
        {
            new FilterTypeMenuItem(MidiFilterItemType.ChannelMap),
            new FilterTypeMenuItem(MidiFilterItemType.ChannelSelect),
            new FilterTypeMenuItem(MidiFilterItemType.CCMap),
            new FilterTypeMenuItem(MidiFilterItemType.CCLatch),
            new FilterTypeMenuItem(MidiFilterItemType.CCToProgramMap),
            new FilterTypeMenuItem(MidiFilterItemType.ControllerToSwitch),
            new FilterTypeMenuItem(MidiFilterItemType.Transpose),
            new FilterTypeMenuItem(MidiFilterItemType.VelocityCurve),
            new FilterTypeMenuItem(MidiFilterItemType.VelocityGate),
            new FilterTypeMenuItem(MidiFilterItemType.PitchedVelocityRamp),
            new FilterTypeMenuItem(MidiFilterItemType.ParameterAutomation),
            new FilterTypeMenuItem(MidiFilterItemType.NoteAsController),
            new FilterTypeMenuItem(MidiFilterItemType.CCToNote),
            new FilterTypeMenuItem(MidiFilterItemType.AfterTouchToController),
            new FilterTypeMenuItem(MidiFilterItemType.Split),
            new FilterTypeMenuItem(MidiFilterItemType.KeyRange),
            new FilterTypeMenuItem(MidiFilterItemType.KeyRangeToNote),
            new FilterTypeMenuItem(MidiFilterItemType.SuppressEvents),
            new FilterTypeMenuItem(MidiFilterItemType.ButtonBank),
            new FilterTypeMenuItem(MidiFilterItemType.HuiSwitchDecoder),
            new FilterTypeMenuItem(MidiFilterItemType.ProgramMap),
            new FilterTypeMenuItem(MidiFilterItemType.Sostenuto),
            new FilterTypeMenuItem(MidiFilterItemType.SysexEncoder),
            new FilterTypeMenuItem(MidiFilterItemType.SysexDecoder),
            new FilterTypeMenuItem(MidiFilterItemType.SysexPatcher),
            new FilterTypeMenuItem(MidiFilterItemType.StickyNote),
            new FilterTypeMenuItem(MidiFilterItemType.VoiceAllocator),
            new FilterTypeMenuItem(MidiFilterItemType.NoteMap),
            new FilterTypeMenuItem(MidiFilterItemType.NoteToProgram),
            new FilterTypeMenuItem(MidiFilterItemType.NoteOnDeduper),
            new FilterTypeMenuItem(MidiFilterItemType.NoteOffConverter),
            new FilterTypeMenuItem(MidiFilterItemType.NoteRouter),
        }.OrderBy(m => m.Title.Replace(StringDecoder.GetString(1410059529), string.Empty));
        // Runs each time the menu opens so the parameter automation entry reflects the current
        // filter.
        addMenu.MenuOpening = OnAddMenuOpening;
        addMenu.ContainedItemClicked = OnAddItem;

        // Vertical layout: caption, list box, a fixed-height editor group, then a row of the
        // monitor check box, a spacer that pushes the buttons right, and the buttons.
        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 5,
            IsLocalFocusContainer = true,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(StringDecoder.GetString(1409961570), null)),
                (_listBox = new ListBox<FilterItemBase>()
                {
                    Id = StringDecoder.GetString(1409961589),
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    MinHeight = 130,
                    SelectionChanged = OnSelectionChanged,
                    MultiSelect = true,
                    GetItemCheckVisibility = item => item != null ? Visibility.Visible : Visibility.Gone,
                    GetItemCheck = item => item.Enabled,
                    SetItemCheck = OnSetItemCheck,
                    FormatSubItem = FormatItemText,
                    ProvideContextMenu = () => _contextMenu,
                    KeyHandler = OnKey,
                }),
                (_editorGroup = new GroupBox(Localizer.Translate(StringDecoder.GetString(1409961615), null))
                {
                    Id = StringDecoder.GetString(1409961634),
                    Height = 250,
                    Width = AutoSize.FillParent,
                }),
                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.Right | Gravity.FillVertical,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        (_monitorCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409961656), null))
                        {
                            // Visibility is read once here from the engine state; OnEngineStarted
                            // updates it later.
                            Id = StringDecoder.GetString(1409961678),
                            Checked = false,
                            Click = OnMonitorClicked,
                            Visible = AppHost.GetInstance().IsEngineRunning(),
                        }),
                        new View()
                        {
                            Width = AutoSize.FillParent,
                        },
                        new Button(Localizer.Translate(StringDecoder.GetString(1409980367), null))
                        {
                            // Drop-down that opens the import and export menu built by
                            // CreateFileMenu.
                            Id = StringDecoder.GetString(1409961697),
                            HasDropArrow = true,
                            PopupMenu = CreateFileMenu(),
                        },
                        new Button(Localizer.Translate(StringDecoder.GetString(1410012182), null))
                        {
                            // Drop-down holding the sorted filter type entries built above;
                            // clicking one runs OnAddItem.
                            Id = StringDecoder.GetString(1410009438),
                            HasDropArrow = true,
                            PopupMenu = addMenu,
                        },
                        new Button(Localizer.Translate(StringDecoder.GetString(1410009538), null))
                        {
                            // A second call to CreateEditMenu, so this button gets its own menu
                            // instance, separate from the list's context menu.
                            Id = StringDecoder.GetString(1410009550),
                            HasDropArrow = true,
                            PopupMenu = CreateEditMenu(),
                        },
                        (_okButton = new Button(Localizer.Translate(StringDecoder.GetString(1410052466), null))
                        {
                            // OnWillOpen hides this button when the dialog is not modal.
                            Id = StringDecoder.GetString(1410008586),
                            IsDefault = true,
                        }),
                        (_cancelButton = new Button(Localizer.Translate(StringDecoder.GetString(1410052473), null))
                        {
                            Id = StringDecoder.GetString(1410008603),
                            IsCancel = true,
                        }),
                    },
                },
            },
        };

        // The forwarder delivers MIDI to OnMidiMessage; it receives nothing until StartMonitoring
        // gives it a source and registers it.
        var forwarder = new MessageForwarder();
        forwarder.SetName(StringDecoder.GetString(1409961712));
        forwarder.SetCallback(OnMidiMessage);
        _forwarder = forwarder;
    }

    /// <summary>
    /// Does nothing if the feature flag is off. The first call creates, owns and opens the shared
    /// dialog; every call then points it at the given source and brings it forward.
    /// </summary>
    public static void Show(IRootedCommandSource source)
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MidiFilters))
            return;

        if (_instance == null)
        {
            _instance = new MidiFilterDialog(source);
            _instance.Owner = MainWindow2.Instance;
            _instance.Open();
            // When a song unloads, OnClose runs; for this non-modal dialog that detaches the
            // source instead of closing the window.
            AppHost.GetInstance().songUnloadedHandler.AddHandler(song => _instance.OnClose(), 0);
        }

        // On the first call the source was already set by the constructor, so SetSource returns at
        // its equality check.
        _instance.SetSource(source);
        _instance.Activate();
    }

    /// <summary>
    /// Runs on PortsActivated: the monitor box is shown again and unchecked, and any monitoring
    /// left over is stopped, so the user has to turn it on again.
    /// </summary>
    private void OnEngineStarted()
    {
        _monitorCheckBox.Visible = AppHost.GetInstance().IsEngineRunning();
        _monitorCheckBox.Checked = false;
        StopMonitoring();
    }

    /// <summary>
    /// Runs on PortsDeactivated; monitoring is switched off so the forwarder is not left registered
    /// while ports are down.
    /// </summary>
    private void OnEngineStopping()
    {
        _monitorCheckBox.Checked = false;
        StopMonitoring();
    }

    /// <summary>
    /// Binds a filter or clears the dialog. Order matters: monitoring on the old filter stops
    /// first, because StopMonitoring calls the old filter, then the snapshot and undo stack are set
    /// up, monitoring restarts on the new filter, and the list is refilled.
    /// </summary>
    private void SetFilter(MidiFilter filter)
    {
        // StopMonitoring calls SetActiveItem on _filter, so it must run while _filter still points
        // at the old filter.
        if (_filter != null)
            StopMonitoring();

        _filter = filter;
        _originalJson = _filter == null ? null : Json.Format(_filter, JsonOptions.None);

        if (_filter != null)
        {
            // A filter opened before keeps its UndoHolder, so its history carries over; the first
            // time, a new stack is created and stored on the filter.
            var holder = _filter.GetEditorTag() as UndoHolder;
            if (holder == null)
            {
                holder = new UndoHolder();
                holder.undoStack = new UndoManager<MidiFilterDialog>(this);
                _filter.SetEditorTag(holder);
            }
            else
            {
                // Rebinds the existing stack to this dialog so its commands act on this instance's
                // list box and filter.
                holder.undoStack.SetCurrent(this);
            }
            _undo = holder.undoStack;

            // The check box state survives a filter change, so monitoring moves to the new filter
            // when it was on.
            if (_monitorCheckBox.Checked)
                StartMonitoring();

            _listBox.Items.Clear();
            IListExtensions.AddRange<FilterItemBase>(_listBox.Items, _filter.GetItems());
            // Placeholder row; FormatItemText renders it, and the item helpers below filter it
            // out.
            _listBox.Items.Add(null);
            // Index 0 is the first item, or the placeholder when the filter is empty, which leaves
            // the editor group blank.
            _listBox.SelectedIndex = 0;
        }
        else
        {
            _listBox.Items.Clear();
            _listBox.SelectedIndex = -1;
        }

        // Called directly so the editor panel and active item follow the new list.
        OnSelectionChanged();
    }

    /// <summary>
    /// Subscribed to the source's secondary image; it detaches the source, which clears the filter
    /// and hides the dialog.
    /// </summary>
    private void OnSourceRemoved()
    {
        SetSource(null);
    }

    /// <summary>
    /// Subscribed to the source's primary image, so the title follows the source's name; only valid
    /// while _source is non-null.
    /// </summary>
    private void UpdateTitle()
    {
        Title = string.Format(Localizer.Translate(StringDecoder.GetString(1409958160), null), _source.GetName());
    }

    /// <summary>
    /// Returns early for the same source, so repeated Show calls with one source do no work.
    /// Otherwise it drops the cached editors, moves both event subscriptions from the old source to
    /// the new one, and loads the new source's filter. A null source clears the filter and hides
    /// the window.
    /// </summary>
    private void SetSource(IRootedCommandSource source)
    {
        if (_source == source)
            return;

        // Cached editors wrap items of the previous filter, so none may be reused.
        _editors.Clear();

        if (_source != null)
        {
            _source.GetSecondaryImage().RemoveAction(OnSourceRemoved);
            _source.GetPrimaryImage().RemoveAction(UpdateTitle);
        }

        _source = source;

        if (source != null)
        {
            _source.GetSecondaryImage().AddAction(OnSourceRemoved, 0);
            _source.GetPrimaryImage().AddAction(UpdateTitle, 0);
            SetFilter(source.GetMidiFilter());
            UpdateTitle();
            return;
        }

        SetFilter(null);
        Hidden = true;
    }

    /// <summary>
    /// Enabling or disabling an item writes Enabled directly and does not go through the undo
    /// stack; RefreshItem then redraws the row, whose text depends on Enabled.
    /// </summary>
    private void OnSetItemCheck(FilterItemBase item, bool value)
    {
        OnItemChanging(item);
        item.Enabled = value;
        RefreshItem(item);
    }

    /// <summary>
    /// Column is ignored. A disabled item gets a translated prefix before its own text; the null
    /// placeholder row gets a fixed translated text.
    /// </summary>
    private static string FormatItemText(FilterItemBase item, int column)
    {
        if (item != null)
        {
            if (!item.Enabled)
                return Localizer.Translate(StringDecoder.GetString(1409961474), null) + item.UIText();
            return item.UIText();
        }
        return Localizer.Translate(StringDecoder.GetString(1409961488), null);
    }

    /// <summary>
    /// In non-modal use OK is hidden and Cancel is relabelled. The port events are subscribed here
    /// and removed again in OnWillClose.
    /// </summary>
    protected override void OnWillOpen()
    {
        if (!IsModal)
        {
            _okButton.Gone = true;
            _cancelButton.Text = Localizer.Translate(StringDecoder.GetString(1409995408), null);
        }
        AppHost.GetInstance().PortsDeactivated.AddAction(OnEngineStopping, 0);
        AppHost.GetInstance().PortsActivated.AddAction(OnEngineStarted, 0);
        base.OnWillOpen();
    }

    /// <summary>
    /// Detaching the source also stops monitoring when a filter is bound; the extra StopMonitoring
    /// call does nothing when _monitoring is already false.
    /// </summary>
    protected override void OnWillClose()
    {
        SetSource(null);
        StopMonitoring();
        AppHost.GetInstance().PortsDeactivated.RemoveAction(OnEngineStopping);
        AppHost.GetInstance().PortsActivated.RemoveAction(OnEngineStarted);
        base.OnWillClose();
    }

    /// <summary>
    /// A non-modal dialog does not close here. If a source is attached, SetSource(null) clears the
    /// filter and hides the window; if none is attached, it returns at once. Modal dialogs close
    /// through the base class.
    /// </summary>
    public override void OnClose()
    {
        if (!IsModal)
        {
            SetSource(null);
            return;
        }
        base.OnClose();
    }

    /// <summary>
    /// Forwarder callback. It acts only while the monitor box is checked. It climbs from the
    /// focused view to the nearest tab stop, because focus may sit on an inner part of a control.
    /// It then hands the message to the selected item's cached editor; with no selection or no
    /// editor, the message is dropped.
    /// </summary>
    private void OnMidiMessage(MidiMessage message)
    {
        if (_monitorCheckBox.Checked)
        {
            View focus = (Content as View).LocalFocus;
            while (focus != null && !focus.TabStop)
                focus = focus.Superview;

            if (focus != null && _selectedItem != null && _editors.TryGetValue(_selectedItem, out var editor))
                editor.ApplyViewState(focus, message);
        }
    }

    /// <summary>
    /// Points the forwarder at the current filter, marks the selected item active and registers the
    /// forwarder. Registration is skipped when no default registry exists, though the flag is still
    /// set. Needs a bound filter.
    /// </summary>
    private void StartMonitoring()
    {
        if (!_monitoring)
        {
            _forwarder.SetSource(_filter);
            _filter.SetActiveItem(_selectedItem);
            _monitoring = true;
            if (RegisteredListItem.DefaultRegistry != null)
                _forwarder.Register();
        }
    }

    /// <summary>
    /// Undoes StartMonitoring in reverse order and clears the flag, so the next start runs again.
    /// </summary>
    private void StopMonitoring()
    {
        if (_monitoring)
        {
            _forwarder.Unregister();
            _filter.SetActiveItem(null);
            _forwarder.SetSource(null);
            _monitoring = false;
        }
    }

    /// <summary>
    /// The list's items without the null placeholder, which is the same sequence as the filter's
    /// items.
    /// </summary>
    private IEnumerable<FilterItemBase> AllItems()
    {
        return _listBox.Items.Where(item => item != null);
    }

    /// <summary>
    /// Leaves out the placeholder, so selecting only that row counts as no selection; the result is
    /// lazy and re-reads the selection on each enumeration.
    /// </summary>
    private IEnumerable<FilterItemBase> SelectedItems()
    {
        return _listBox.SelectedItems.Where(item => item != null);
    }

    private bool HasSelection()
    {
        return SelectedItems().Any();
    }

    private bool HasSingleSelection()
    {
        // Counts non-null selected rows; a selection of one item plus the placeholder still counts
        // as single.
        return SelectedItems().Count() == 1;
    }

    /// <summary>
    /// Three cases: no item selected, several selected, or one selected. Example: rows 1 and 3
    /// selected gives the multi-selection title and an empty panel. For a single item it returns
    /// early when that item is already shown. Otherwise it builds or reuses the item's editor and
    /// shows it.
    /// </summary>
    private void OnSelectionChanged()
    {
        var selected = SelectedItems().ToList();

        if (selected.Count == 0)
        {
            _editorGroup.Title = Localizer.Translate(StringDecoder.GetString(1409961615), null);
            _editorGroup.ContentView = null;
            _selectedItem = null;
            if (_filter != null)
                _filter.SetActiveItem(null);
            return;
        }

        if (selected.Count > 1)
        {
            _editorGroup.Title = Localizer.Translate(StringDecoder.GetString(1409958184), null);
            _editorGroup.ContentView = null;
            _selectedItem = null;
            if (_filter != null)
                _filter.SetActiveItem(null);
            return;
        }

        var item = selected[0];
        // Keeps the current panel, so typing in an editor is not disturbed when selection events
        // repeat for the same item.
        if (_selectedItem == item)
            return;

        _selectedItem = item;
        // _filter is non-null here because items only appear in the list while a filter is bound.
        _filter.SetActiveItem(item);
        // Same substring stripped as in the Add menu sort, so the group title matches the menu
        // wording.
        _editorGroup.Title = FilterItemBase.GetDisplayName(item.GetItemType()).Replace(StringDecoder.GetString(1410059529), string.Empty);

        if (!_editors.TryGetValue(item, out var editor))
        {
            // If no editor exists for the type, it returns with _selectedItem already set and no
            // new content assigned.
            editor = CreateEditor(item);
            if (editor == null)
                return;

            // Gives the editor a reference back to this dialog before its view is created.
            editor.controller = this;
            View editorView = editor.CreateView();

            var layout = new LinearLayout(Orientation.Vertical)
            {
                Width = AutoSize.FillParent,
                Height = AutoSize.FillParent,
            };
            layout.SubViews.Add(editorView);

            // Captured in a local so the notes callback keeps writing to this item after the
            // selection moves elsewhere.
            var filterItem = _selectedItem;
            TextArea descriptionBox = new TextArea()
            {
                Width = AutoSize.FillParent,
                Height = 40,
                MarginTop = 5,
                MarginBottom = 10,
                PlaceholderText = Localizer.Translate(StringDecoder.GetString(1410057224), null),
                Text = filterItem.GetUserNotes(),
            };
            // Notes are written to the item on every text change and are not recorded on the undo
            // stack.
            descriptionBox.TextChanged = () => filterItem.SetUserNotes(descriptionBox.Text);
            layout.SubViews.Add(descriptionBox);

            // The editor's view becomes the wrapper holding both the editor and the notes box,
            // which is what the group shows on later selections.
            editor.view = layout;
            // Refreshed once before caching; later selections reuse the cached view.
            editor.Refresh();
            _editors.Add(item, editor);
        }

        _editorGroup.ContentView = editor.view;
    }

    public void OnItemChanging(FilterItemBase item)
    {
    }

    /// <summary>
    /// Redraws one row so a change to the item's text or enabled state appears without rebuilding
    /// the list.
    /// </summary>
    public void RefreshItem(FilterItemBase item)
    {
        _listBox.UpdateItem(item);
    }

    /// <summary>
    /// Maps each filter type to its editor panel. Each type offered in the Add menu has a case; any
    /// other value gives null, and OnSelectionChanged then shows no editor.
    /// </summary>
    private static ViewUpdater CreateEditor(FilterItemBase item)
    {
        switch (item.GetItemType())
        {
            case MidiFilterItemType.ChannelMap:
                return new ChannelRoutingEditor(item);
            case MidiFilterItemType.CCMap:
                return new ControllerMappingEditor2(item);
            case MidiFilterItemType.ChannelSelect:
                return new ChannelSettingsView2(item);
            case MidiFilterItemType.Transpose:
                return new ChannelMappingPage(item);
            case MidiFilterItemType.CCLatch:
                return new ControllerTriggerEditor(item);
            case MidiFilterItemType.CCToProgramMap:
                return new ChannelSettingsView(item);
            case MidiFilterItemType.VelocityCurve:
                return new MidiEventMapEditor(item);
            case MidiFilterItemType.VelocityGate:
                return new NoteFilterPage(item);
            case MidiFilterItemType.Split:
                return new ChannelSplitPage(item);
            case MidiFilterItemType.KeyRange:
                return new MidiRemapView(item);
            case MidiFilterItemType.PitchedVelocityRamp:
                return new VelocityScaleEditor(item);
            case MidiFilterItemType.NoteAsController:
                return new NoteEditView(item);
            case MidiFilterItemType.CCToNote:
                return new MidiEventEditor(item);
            case MidiFilterItemType.SuppressEvents:
                return new MidiFilterEditor(item);
            case MidiFilterItemType.ButtonBank:
                return new MidiEventPage(item);
            case MidiFilterItemType.AfterTouchToController:
                return new MidiMappingPanel(item);
            case MidiFilterItemType.ParameterAutomation:
                return new ParamMappingView(item);
            case MidiFilterItemType.HuiSwitchDecoder:
                return new ChannelOptionsPage(item);
            case MidiFilterItemType.ProgramMap:
                return new ProgramChangeEditor(item);
            case MidiFilterItemType.Sostenuto:
                return new SostenutoOptionsPage(item);
            case MidiFilterItemType.SysexEncoder:
                return new MidiMessageEditor(item);
            case MidiFilterItemType.SysexDecoder:
                return new BuildSettingsView(item);
            case MidiFilterItemType.KeyRangeToNote:
                return new NoteTriggerEditor(item);
            case MidiFilterItemType.StickyNote:
                return new PolyphonyPage(item);
            case MidiFilterItemType.SysexPatcher:
                return new PatternSettingsView(item);
            case MidiFilterItemType.VoiceAllocator:
                return new ChannelMaskPage(item);
            case MidiFilterItemType.NoteMap:
                return new NoteMapEditor(item);
            case MidiFilterItemType.ControllerToSwitch:
                return new ControllerMappingEditor(item);
            case MidiFilterItemType.NoteToProgram:
                return new InputFilterPage(item);
            case MidiFilterItemType.NoteOnDeduper:
                return new DedupPage(item);
            case MidiFilterItemType.NoteOffConverter:
                return new NoteOffSettingsPage(item);
            case MidiFilterItemType.NoteRouter:
                return new NoteMappingPage(item);
            default:
                return null;
        }
    }

    /// <summary>
    /// Asks for a file, parses it as a list of filter items, and appends them after the last item
    /// as one undo group. The file type array holds pairs of a translated label and a pattern. Any
    /// exception shows an error naming the file.
    /// </summary>
    private void Import()
    {
        var dialog = new FileDialog();
        dialog.LoadFileTypes = new string[]
        {
            Localizer.Translate(StringDecoder.GetString(1409958213), null),
            StringDecoder.GetString(1409958237),
            Localizer.Translate(StringDecoder.GetString(1410049624), null),
            StringDecoder.GetString(1410049640),
        };
        if (!DialogHelpers.PromptForFile(dialog))
            return;

        try
        {
            // The whole file is parsed before the undo stack is touched, so a file that fails to
            // parse leaves the list unchanged.
            var items = Json.ParseFile<List<FilterItemBase>>(dialog.FileName, JsonOptions.None);
            _undo.BeginGroup(Localizer.Translate(StringDecoder.GetString(1409958265), null));
            // Inserting at the item count appends just before the placeholder row.
            _undo.Execute(new InsertItemsCommand(items, _filter.GetItems().Count));
            _undo.EndGroup();
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409958295), null), dialog.FileName), x);
        }
    }

    /// <summary>
    /// Writes the given items as JSON through an atomic write. The sequence is lazy, so it is read
    /// at write time. A failure shows an error naming the file.
    /// </summary>
    private void Export(IEnumerable<FilterItemBase> items)
    {
        var dialog = new FileDialog();
        dialog.LoadFileTypes = new string[]
        {
            Localizer.Translate(StringDecoder.GetString(1409958213), null),
            StringDecoder.GetString(1409958237),
            Localizer.Translate(StringDecoder.GetString(1410049624), null),
            StringDecoder.GetString(1410049640),
        };
        if (!DialogHelpers.PromptForFileWithOption(dialog))
            return;

        try
        {
            Json.WriteFileAtomic(dialog.FileName, items, JsonOptions.None, null);
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409958334), null), dialog.FileName), x);
        }
    }

    /// <summary>
    /// Import, then export of all items, then export of the selection. The two export entries are
    /// enabled only when there is something to write.
    /// </summary>
    private Menu CreateFileMenu()
    {
        var menu = new Menu(null);
        menu.InitItems = new MenuBase[]
        {
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049848), null), null)
            {
                Clicked = item => Import(),
            },
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409958373), null), null)
            {
                MenuOpening = item => item.Enabled = AllItems().Any(),
                Clicked = item => Export(AllItems()),
            },
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409958392), null), null)
            {
                MenuOpening = item => item.Enabled = HasSelection(),
                Clicked = item => Export(SelectedItems()),
            },
        };
        return menu;
    }

    /// <summary>
    /// Undo, Redo, Revert, clipboard actions, Duplicate and moves. Each MenuOpening handler
    /// recomputes enabled state every time the menu opens. Revert has no handler, so it is always
    /// enabled, and Revert itself returns when there is no snapshot.
    /// </summary>
    private Menu CreateEditMenu()
    {
        var menu = new Menu(null);
        menu.InitItems = new MenuBase[]
        {
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409957910), null), null)
            {
                MenuOpening = OnUndoMenuOpening,
                Clicked = item => _undo.Undo(),
            },
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409957922), null), null)
            {
                MenuOpening = OnRedoMenuOpening,
                Clicked = item => _undo.Redo(),
            },
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409957934), null), null)
            {
                Clicked = item => Revert(),
            },
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057334), null), null)
            {
                MenuOpening = item => item.Enabled = HasSelection(),
                Clicked = item => Cut(),
            },
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057356), null), null)
            {
                MenuOpening = item => item.Enabled = HasSelection(),
                Clicked = item => Copy(),
            },
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), null)
            {
                // Enabled only when the clipboard holds the same format key that Copy writes.
                MenuOpening = item => item.Enabled = DataBundle.QueryClipboardFormat(StringDecoder.GetString(1409961500)),
                Clicked = item => Paste(),
            },
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057384), null), null)
            {
                MenuOpening = item => item.Enabled = HasSelection(),
                Clicked = item => Delete(),
            },
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410019637), null), null)
            {
                MenuOpening = item => item.Enabled = HasSingleSelection(),
                Clicked = item => Duplicate(),
            },
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410019652), null), null)
            {
                MenuOpening = item => item.Enabled = CanMoveUp(),
                Clicked = item => MoveUp(),
            },
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410019669), null), null)
            {
                MenuOpening = item => item.Enabled = CanMoveDown(),
                Clicked = item => MoveDown(),
            },
        };
        return menu;
    }

    /// <summary>
    /// After confirmation, restores the filter from the snapshot into the same filter object, so
    /// the source keeps its reference. It then clears the undo stack, whose recorded indices no
    /// longer match, and rebuilds the list with its placeholder.
    /// </summary>
    private void Revert()
    {
        if (_originalJson == null)
            return;

        if (!MessageBox.PromptYesNo(StringDecoder.GetString(1409957955)))
            return;

        Json.ParseInto(_originalJson, _filter, JsonOptions.None);
        _undo.Clear();
        _listBox.Items.Clear();
        IListExtensions.AddRange<FilterItemBase>(_listBox.Items, _filter.GetItems());
        _listBox.Items.Add(null);
        _listBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Copy then Delete; only the delete is recorded as an undo step, so undoing restores the items
    /// while the clipboard keeps them.
    /// </summary>
    private void Cut()
    {
        if (!HasSelection())
            return;

        Copy();
        Delete();
    }

    /// <summary>
    /// Puts the selected items on the clipboard as a JSON array under a format key that only Paste
    /// and the Paste menu check for.
    /// </summary>
    private void Copy()
    {
        if (!HasSelection())
            return;

        var bundle = new DataBundle();
        bundle.Add(StringDecoder.GetString(1409961500), Json.Format(SelectedItems(), JsonOptions.None));
        bundle.SetClipboard();
    }

    /// <summary>
    /// Inserts clipboard items before the first selected row, or appends them when nothing is
    /// selected. Example: with row 2 selected, pasted items take indices 2 onward and the old item
    /// 2 moves down. The insert is one undo group.
    /// </summary>
    private void Paste()
    {
        IDataBundle bundle = DataBundle.FromClipboard();
        if (!bundle.QueryFormat(StringDecoder.GetString(1409961500)))
            return;

        var items = Json.Parse<List<FilterItemBase>>(bundle.GetData<string>(StringDecoder.GetString(1409961500)), JsonOptions.None);
        if (items == null)
            return;

        int index;
        if (!HasSelection())
            index = _filter.GetItems().Count;
        else
            index = _listBox.SelectedIndices[0];

        _undo.BeginGroup(Localizer.Translate(StringDecoder.GetString(1410044907), null));
        _undo.Execute(new InsertItemsCommand(items, index));
        _undo.EndGroup();
    }

    /// <summary>
    /// Removes the selected rows as one command. The last list index is left out because it is the
    /// placeholder. Example: three items plus the placeholder give a count of 4, so selecting rows
    /// 1 and 3 removes row 1 only.
    /// </summary>
    private void Delete()
    {
        if (!HasSelection())
            return;

        _undo.Execute(new RemoveItemsCommand(_listBox.SelectedIndices.Where(i => i != _listBox.Items.Count - 1)));
    }

    /// <summary>
    /// Only with exactly one item selected. The item is deep-copied through a JSON round trip and
    /// inserted right after the original: a copy of row 2 lands at 3.
    /// </summary>
    private void Duplicate()
    {
        if (!HasSingleSelection())
            return;

        int index = _listBox.SelectedIndices[0];
        var copy = Json.Clone<FilterItemBase>(_listBox.Items[index]);
        _undo.BeginGroup(Localizer.Translate(StringDecoder.GetString(1410044437), null));
        _undo.Execute(new InsertItemsCommand(Enumerable.Repeat(copy, 1), index + 1));
        _undo.EndGroup();
    }

    /// <summary>
    /// The move target must still be a real item, so the last item never moves onto the
    /// placeholder. Example: with three items, row 2 gives 3 &lt; 3, which is false.
    /// </summary>
    private bool CanMoveDown()
    {
        return HasSingleSelection() && _listBox.SelectedIndices[0] + 1 < _filter.GetItems().Count;
    }

    /// <summary>
    /// Row 0 cannot move up; any other single selected row can.
    /// </summary>
    private bool CanMoveUp()
    {
        return HasSingleSelection() && _listBox.SelectedIndices[0] > 0;
    }

    /// <summary>
    /// Moves the single selected row up by one as an undoable command, after the same check the
    /// menu uses.
    /// </summary>
    private void MoveUp()
    {
        if (!CanMoveUp())
            return;

        int index = _listBox.SelectedIndices[0];
        _undo.Execute(new MoveItemCommand(index, index - 1));
    }

    /// <summary>
    /// Moves the single selected row down by one as an undoable command; CanMoveDown keeps it above
    /// the placeholder.
    /// </summary>
    private void MoveDown()
    {
        if (!CanMoveDown())
            return;

        int index = _listBox.SelectedIndices[0];
        _undo.Execute(new MoveItemCommand(index, index + 1));
    }

    /// <summary>
    /// Creates a default instance of the type's class through its parameterless constructor and
    /// appends it as one undo group, named with the stripped display name.
    /// </summary>
    private void OnAddItem(MenuItem menuItem)
    {
        var item = (FilterItemBase)Activator.CreateInstance(FilterItemBase.GetFilterType(((FilterTypeMenuItem)menuItem).FilterType()));
        _undo.BeginGroup(string.Format(Localizer.Translate(StringDecoder.GetString(1409958016), null),
            FilterItemBase.GetDisplayName(item.GetItemType()).Replace(StringDecoder.GetString(1410059529), string.Empty)));
        _undo.Execute(new InsertItemsCommand(Enumerable.Repeat(item, 1), _filter.GetItems().Count));
        _undo.EndGroup();
    }

    /// <summary>
    /// Sets the selection only when it differs, so the list box is not asked to re-select the row
    /// it already has.
    /// </summary>
    private void SelectIndex(int index)
    {
        if (_listBox.SelectedIndex != index)
            _listBox.SelectedIndex = index;
    }

    /// <summary>
    /// Returns false for each key it acts on and true for all others. Modifiers must match exactly,
    /// so Ctrl+Shift+Z is not undo. Ctrl or Alt with Up or Down both move the selected row, and
    /// Delete works only with no modifier.
    /// </summary>
    private bool OnKey(Key key)
    {
        if (key.IsPress)
        {
            if (Keyboard.CurrentModifiers == KeyModifier.Control)
            {
                switch (key.CharCode)
                {
                    case 'Z':
                        _undo.Undo();
                        return false;
                    case 'Y':
                        _undo.Redo();
                        return false;
                    case 'X':
                        Cut();
                        return false;
                    case 'C':
                        Copy();
                        return false;
                    case 'D':
                        Duplicate();
                        return false;
                    case 'V':
                        Paste();
                        return false;
                    case CharCode.Up:
                        MoveUp();
                        return false;
                    case CharCode.Down:
                        MoveDown();
                        return false;
                }
            }

            if (Keyboard.CurrentModifiers == KeyModifier.Alt)
            {
                switch (key.CharCode)
                {
                    case CharCode.Up:
                        MoveUp();
                        return false;
                    case CharCode.Down:
                        MoveDown();
                        return false;
                }
            }

            if (key.KeyCode == KeyCode.Delete && Keyboard.CurrentModifiers == KeyModifier.None)
            {
                Delete();
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Follows the check box: checked starts monitoring, unchecked stops it.
    /// </summary>
    private void OnMonitorClicked()
    {
        if (_monitorCheckBox.Checked)
        {
            StartMonitoring();
            return;
        }
        StopMonitoring();
    }

    /// <summary>
    /// The parameter automation entry is enabled only when the filter has an automation target.
    /// First finds it because the constructor always adds that entry.
    /// </summary>
    private void OnAddMenuOpening(MenuItem item)
    {
        ((Menu)item).Items.OfType<FilterTypeMenuItem>()
            .First(m => m.FilterType() == MidiFilterItemType.ParameterAutomation)
            .Enabled = _filter.GetAutomationTarget() != null;
    }

    /// <summary>
    /// When undo is possible, the entry's title gets the description of the next undo step
    /// appended; otherwise a fixed translated title is shown and the entry is disabled.
    /// </summary>
    private void OnUndoMenuOpening(MenuItem item)
    {
        if (_undo.CanUndo())
        {
            item.Enabled = true;
            item.Title = Localizer.Translate(StringDecoder.GetString(1409958034), null) + _undo.GetUndoDescription();
            return;
        }
        item.Title = Localizer.Translate(StringDecoder.GetString(1409958045), null);
        item.Enabled = false;
    }

    /// <summary>
    /// Same as the undo entry, using the redo state and description.
    /// </summary>
    private void OnRedoMenuOpening(MenuItem item)
    {
        if (_undo.CanRedo())
        {
            item.Enabled = true;
            item.Title = Localizer.Translate(StringDecoder.GetString(1409958060), null) + _undo.GetRedoDescription();
            return;
        }
        item.Title = Localizer.Translate(StringDecoder.GetString(1409958079), null);
        item.Enabled = false;
    }

    /// <summary>
    /// Moves one row in the list box and the filter's items with the same pair of indices so they
    /// stay aligned, then selects the row at its new place. Undo swaps the two indices.
    /// </summary>
    private sealed class MoveItemCommand : UndoableAction<MidiFilterDialog>
    {
        private int _fromIndex;
        private int _toIndex;

        public MoveItemCommand(int fromIndex, int toIndex) : base(Localizer.Translate(StringDecoder.GetString(1409961532), null))
        {
            _fromIndex = fromIndex;
            _toIndex = toIndex;
        }

        public override void Redo(MidiFilterDialog dialog)
        {
            dialog._listBox.Items.Move(_fromIndex, _toIndex);
            dialog._filter.GetItems().Move(_fromIndex, _toIndex);
            dialog.SelectIndex(_toIndex);
        }

        public override void Undo(MidiFilterDialog dialog)
        {
            dialog._listBox.Items.Move(_toIndex, _fromIndex);
            dialog._filter.GetItems().Move(_toIndex, _fromIndex);
            dialog.SelectIndex(_fromIndex);
        }
    }

    /// <summary>
    /// Removes several rows. Indices are kept in descending order so each removal leaves the lower
    /// indices still valid. Example: selection 1 and 3 is stored as 3, 1; row 3 goes first, then
    /// row 1.
    /// </summary>
    private sealed class RemoveItemsCommand : UndoableAction<MidiFilterDialog>
    {
        private List<int> _indices;
        private List<FilterItemBase> _removedItems;

        public RemoveItemsCommand(IEnumerable<int> indices) : base(Localizer.Translate(StringDecoder.GetString(1410044919), null))
        {
            // The indices are copied here, so later changes to the list box selection do not
            // affect this command.
            _indices = indices.OrderByDescending(i => i).ToList();
        }

        public override void Redo(MidiFilterDialog dialog)
        {
            // The removed items are captured on the first Redo only, in the same descending order,
            // so a redo after an undo removes the same objects again.
            if (_removedItems == null)
                _removedItems = _indices.Select(i => dialog._filter.GetItems()[i]).ToList();

            _indices.ForEach(i =>
            {
                dialog._listBox.Items.RemoveAt(i);
                dialog._filter.GetItems().RemoveAt(i);
            });

            // The last stored index is the smallest one, so the row that moved into that position
            // becomes selected.
            dialog.SelectIndex(_indices[_indices.Count - 1]);
        }

        public override void Undo(MidiFilterDialog dialog)
        {
            // Reinserts from the smallest index up so each item returns to its original slot.
            // Example: items A B C D with 3, 1 removed leave A C; B goes back at 1 (A B C), then D
            // at 3 (A B C D).
            for (int i = _indices.Count - 1; i >= 0; i--)
            {
                dialog._listBox.Items.Insert(_indices[i], _removedItems[i]);
                dialog._filter.GetItems().Insert(_indices[i], _removedItems[i]);
            }
            // Reselects exactly the restored rows and refreshes the editor panel for them.
            dialog._listBox.SelectedIndices = _indices.ToArray();
            dialog.OnSelectionChanged();
        }
    }

    /// <summary>
    /// Stored on a filter's editor tag so the undo history belongs to the filter rather than to one
    /// dialog instance.
    /// </summary>
    private sealed class UndoHolder
    {
        public UndoManager<MidiFilterDialog> undoStack;
    }

    /// <summary>
    /// Inserts items at one index. The items are copied into a list once, so the same objects are
    /// inserted on every redo.
    /// </summary>
    private sealed class InsertItemsCommand : UndoableAction<MidiFilterDialog>
    {
        private List<FilterItemBase> _items;
        private int _index;

        public InsertItemsCommand(IEnumerable<FilterItemBase> items, int index) : base(Localizer.Translate(StringDecoder.GetString(1410059963), null))
        {
            _items = items.ToList();
            _index = index;
        }

        public override void Redo(MidiFilterDialog dialog)
        {
            // The filter's items and the list box get the same items at the same index, keeping
            // the rows aligned; the placeholder stays after them.
            ListExtensions.InsertItems<FilterItemBase>(dialog._filter.GetItems(), _index, _items);
            ListExtensions.InsertItems<FilterItemBase>(dialog._listBox.Items, _index, _items);
            // Selects every inserted row: inserting 3 items at index 2 selects 2, 3 and 4.
            dialog._listBox.SelectedIndices = Enumerable.Range(_index, _items.Count).ToArray();
        }

        public override void Undo(MidiFilterDialog dialog)
        {
            // Removing at the same index once per item takes away the whole inserted block,
            // because each removal shifts the next inserted item into that index.
            for (int i = 0; i < _items.Count; i++)
            {
                dialog._listBox.Items.RemoveAt(_index);
                dialog._filter.GetItems().RemoveAt(_index);
            }
            dialog.SelectIndex(_index);
        }
    }

    /// <summary>
    /// Add menu entry that remembers which filter type it creates; its title is the type's display
    /// name with nothing stripped.
    /// </summary>
    private sealed class FilterTypeMenuItem : MenuItem
    {
        private MidiFilterItemType _filterType;

        public FilterTypeMenuItem(MidiFilterItemType filterType) : base(FilterItemBase.GetDisplayName(filterType), null)
        {
            _filterType = filterType;
        }

        public MidiFilterItemType FilterType()
        {
            return _filterType;
        }
    }
}

/// <summary>
/// Editor panel for a channel map filter: the source and the target channel masks.
/// </summary>
public sealed class ChannelRoutingEditor : ViewUpdater
{
	/// <summary>
	/// Typed view of the edited item; the constructor's cast throws InvalidCastException for any
	/// item that is not a ChannelMapFilterItem.
	/// </summary>
	ChannelMapFilterItem _item;
	ChannelMaskPicker _sourceChannels;
	ChannelMaskPicker _targetChannels;

	public ChannelRoutingEditor(FilterItemBase item) : base(item)
	{
		_item = (ChannelMapFilterItem)item;
	}

	/// <summary>
	/// The pickers are assigned inside the initializer, so CreateView must run before UpdateView or
	/// ApplyChanges. Each picker calls SafeApply when it changes.
	/// </summary>
	public override View CreateView()
	{
		return new LinearLayout(Orientation.Vertical)
		{
			Spacing = 5,
			InitSubViews = new View[]
			{
				new Label(Localizer.Translate(ResourceString.Placeholder("ChannelRoutingEditor.SourceChannel"), null)),
				_sourceChannels = new ChannelMaskPicker() { ChangedCallback = SafeApply },
				new Label(Localizer.Translate(ResourceString.Placeholder("ChannelRoutingEditor.TargetChannel"), null)),
				_targetChannels = new ChannelMaskPicker() { ChangedCallback = SafeApply },
			}
		};
	}

	/// <summary>
	/// Copies the item's two masks into the pickers; ApplyChanges below does the reverse.
	/// </summary>
	protected override void UpdateView()
	{
		_sourceChannels.SetChannelMask(_item.SourceChannels);
		_targetChannels.SetChannelMask(_item.TargetChannels);
	}

	/// <summary>
	/// Reads both pickers back into the item; it is reached through the pickers' SafeApply
	/// callback.
	/// </summary>
	protected override void ApplyChanges()
	{
		_item.SourceChannels = _sourceChannels.GetChannelMask();
		_item.TargetChannels = _targetChannels.GetChannelMask();
	}

	public override void ApplyViewState(View view, MidiMessage message)
	{
		// Incoming MIDI picks the source channel only; the target is chosen by hand.
		if (view == _targetChannels)
			return;

		base.ApplyViewState(view, message);
	}
}

/// <summary>
/// Editor panel for a key range filter: the channels it applies to, the span of notes, the
/// transpose and new channel, and the notes-only, suppress and passthrough options.
/// </summary>
public sealed class MidiRemapView : ViewUpdater
{
	/// <summary>
	/// Typed view of the edited item; the constructor's cast throws InvalidCastException for any
	/// other item class.
	/// </summary>
	KeyRangeFilter _item;
	ChannelMaskPicker _channelMask;
	IntegerSpinnerField2 _keyRangeLow;
	IntegerSpinnerField2 _keyRangeHigh;
	NumericField _transpose;
	ChannelComboBox _newChannel;
	CheckBox _notesOnly;
	CheckBox _suppress;
	CheckBox _passthrough;

	public MidiRemapView(FilterItemBase item) : base(item)
	{
		_item = (KeyRangeFilter)item;
	}

	/// <summary>
	/// The grid has four columns, so its eight children form two rows: key range low and high, then
	/// transpose and new channel. Every control calls SafeApply when it changes.
	/// </summary>
	public override View CreateView()
	{
		return new LinearLayout(Orientation.Vertical)
		{
			Spacing = 5,
			InitSubViews = new View[]
			{
				new Label(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.ApplyToChannel"), null)),
				_channelMask = new ChannelMaskPicker() { ChangedCallback = SafeApply },
				new GridLayout()
				{
					MarginTop = 10,
					Columns = GridMetrics.Repeat(4, AutoSize.WrapContent),
					ColumnSpacing = 10,
					RowSpacing = 5,
					InitSubViews = new View[]
					{
						new Label(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.KeyRange"), null)),
						_keyRangeLow = new IntegerSpinnerField2() { TextChanged = SafeApply },
						new Label(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.To"), null)),
						_keyRangeHigh = new IntegerSpinnerField2() { TextChanged = SafeApply },

						new Label(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.Transpose"), null)),
						_transpose = new NumericField() { Width = 160, TextChanged = SafeApply },
						new Label(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.Channel"), null)),
						_newChannel = new ChannelComboBox() { SelectionChanged = SafeApply },
					}
				},
				new LinearLayout(Orientation.Horizontal)
				{
					Spacing = 8,
					Height = AutoSize.WrapContent,
					InitSubViews = new View[]
					{
						_notesOnly = new CheckBox(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.NotesOnly"), null)) { Click = SafeApply },
						_suppress = new CheckBox(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.Suppress"), null)) { Click = SafeApply },
						_passthrough = new CheckBox(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.Passthrough"), null)) { Click = SafeApply },
					}
				},
			}
		};
	}

	/// <summary>
	/// Copies every item setting into its control, in the same order ApplyChanges reads them back.
	/// </summary>
	protected override void UpdateView()
	{
		_channelMask.SetChannelMask(_item.ChannelMask);
		_keyRangeLow.SetIntValue(_item.KeyRangeLow);
		_keyRangeHigh.SetIntValue(_item.KeyRangeHigh);
		_transpose.SetValue(_item.Transpose);
		_newChannel.SelectedItem = _item.NewChannel;
		_notesOnly.Checked = _item.NotesOnly;
		_suppress.Checked = _item.SuppressOutOfRangeNotes;
		_passthrough.Checked = _item.PassthroughOriginalEvent;
	}

	/// <summary>
	/// The low and high keys are stored as entered; an inverted range is written back unchanged.
	/// </summary>
	protected override void ApplyChanges()
	{
		// Reads all eight controls on every apply, so changing one field also writes back the
		// others' current values.
		_item.ChannelMask = _channelMask.GetChannelMask();
		_item.KeyRangeLow = _keyRangeLow.ParseValue();
		_item.KeyRangeHigh = _keyRangeHigh.ParseValue();
		_item.Transpose = _transpose.GetValue();
		_item.NewChannel = _newChannel.SelectedItem;
		_item.NotesOnly = _notesOnly.Checked;
		_item.SuppressOutOfRangeNotes = _suppress.Checked;
		_item.PassthroughOriginalEvent = _passthrough.Checked;
	}
}

/// <summary>
/// Editor panel for a parameter automation filter: the channels it applies to, the source
/// controller and its value range, and the target parameter with its range from 0 to 1.
/// </summary>
public sealed class ParamMappingView : ViewUpdater
{
	/// <summary>
	/// Typed view of the edited item; the constructor's cast throws InvalidCastException for any
	/// other item class.
	/// </summary>
	ParameterAutomationFilterItem _item;
	ChannelMaskPicker _channelMask;
	ControllerValueField _sourceController;
	ValueSpinnerField _sourceMin;
	ValueSpinnerField _sourceMax;
	ComboBox<long> _param;
	DoubleField _paramMin;
	DoubleField _paramMax;

	public ParamMappingView(FilterItemBase item) : base(item)
	{
		_item = (ParameterAutomationFilterItem)item;
	}

	public override View CreateView()
	{
		// Without an automation target every field is disabled and the parameter list stays empty.
		var target = host.GetParent().GetAutomationTarget();

		// The grid has six columns, giving two rows: source controller with its min and max, then
		// the target parameter with its min and max.
		var root = new LinearLayout(Orientation.Vertical)
		{
			Spacing = 5,
			InitSubViews = new View[]
			{
				new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.ApplyToChannel"), null)),
				_channelMask = new ChannelMaskPicker() { ChangedCallback = SafeApply },
				new GridLayout()
				{
					Columns = GridMetrics.Repeat(6, AutoSize.WrapContent),
					ColumnSpacing = 5,
					RowSpacing = 5,
					InitSubViews = new View[]
					{
						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.SourceController"), null)),
						_sourceController = new ControllerValueField() { TextChanged = SafeApply },
						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.Range"), null)),
						_sourceMin = new ValueSpinnerField() { TextChanged = SafeApply, Width = 55 },
						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.To"), null)),
						_sourceMax = new ValueSpinnerField() { TextChanged = SafeApply, Width = 55 },

						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.TargetParameter"), null)),
						_param = new ComboBox<long>()
						{
							SelectionChanged = SafeApply,
							FormatItem = (id) => target.GetLabel(id),
						},
						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.Range"), null)),
						_paramMin = new DoubleField() { TextChanged = SafeApply, Step = 0.01, MinValue = 0, MaxValue = 1, Width = 55 },
						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.To"), null)),
						_paramMax = new DoubleField() { TextChanged = SafeApply, Step = 0.01, MinValue = 0, MaxValue = 1, Width = 55 },
					},
				},
			},
		};

		if (target == null)
		{
			foreach (var v in root.AllSubViews(false))
				v.Enabled = false;
		}
		else
		{
			// The combo box holds parameter ids, taken from the label keys, and FormatItem turns
			// each id back into its label for display.
			_param.Items.AddRange(target.GetLabels().Select(x => x.Key));
		}

		return root;
	}

	/// <summary>
	/// Copies the item into the controls; the parameter combo box shows nothing selected when the
	/// stored id is not among its items.
	/// </summary>
	protected override void UpdateView()
	{
		_channelMask.SetChannelMask(_item.ChannelMask);
		_sourceController.DisplayValue(_item.SourceController);
		_sourceMin.WriteValue(_item.SourceMin);
		_sourceMax.WriteValue(_item.SourceMax);
		_param.SelectedItem = _item.Param;
		_paramMin.Value = _item.ParamMin;
		_paramMax.Value = _item.ParamMax;
	}

	protected override void ApplyChanges()
	{
		_item.ChannelMask = _channelMask.GetChannelMask();
		_item.SourceController = _sourceController.ParseValue();
		_item.SourceMin = _sourceMin.ReadValue();
		_item.SourceMax = _sourceMax.ReadValue();
		// Stores the selected parameter id as shown in the combo box.
		_item.Param = _param.SelectedItem;
		// The fields hold doubles and the item floats.
		_item.ParamMin = (float)_paramMin.Value;
		_item.ParamMax = (float)_paramMax.Value;
	}

	/// <summary>
	/// A range field takes a controller message's value only when it comes from the chosen
	/// source controller; the base handling still runs.
	/// </summary>
	public override void ApplyViewState(View view, MidiMessage message)
	{
		// Example: with source controller 7, a controller 7 message with value 100 while a range
		// field has focus writes 100 into that field. A message from controller 8 leaves the field
		// as it is.
		if ((view == _sourceMin || view == _sourceMax) && message.IsControlChange() && message.RequireControllerNumber() == _sourceController.ParseValue())
		{
			((ValueSpinnerField)view).WriteValue(message.GetData2Value());
		}

		base.ApplyViewState(view, message);
	}
}
