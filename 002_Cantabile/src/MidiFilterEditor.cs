/*
 * Provides editing pieces for a rack document: helpers that resolve or pick what a routable item
 * points to, undoable actions that change a rack state's id or its properties, an editor view for
 * a MIDI suppress-events filter, a progress dialog for plugin work, a four-bit mask selector and
 * two boolean helpers. The filter editor works in two directions: UpdateView copies the filter's
 * settings into its controls, and ApplyChanges copies the controls back into the filter. Every
 * control's change callback calls the inherited SafeApply. The undoable actions record the values
 * they need, either in the constructor or on Redo, so that Undo can restore them later. Most
 * visible text comes from StringDecoder lookups passed through Localizer.Translate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;
using Cantabile;
using Cantabile.Core;

/// <summary>
/// Holds a single timestamp, created with UTC kind, as a public static field.
/// </summary>
static class BuildInfo3
{
    public static DateTime Timestamp = new DateTime( 2026, 11, 23, 5, 43, 14, DateTimeKind.Utc );
}
/// <summary>
/// Stateless helpers that turn a routable item into the object it leads to, either by lookup or by
/// asking the user to choose.
/// </summary>
static class ItemResolver
{
    /// <summary>
    /// A RoutableObject2 is resolved by looking up its target kind and name in its route's
    /// document. A RoutableObject with at least one route yields its first route. Anything else,
    /// including null, yields null.
    /// </summary>
    public static object ResolveValue(object item)
    {
        // The RoutableObject2 test comes first, so an item matching both patterns takes this
        // branch.
        if ((item is RoutableObject2 route))
            return route.GetRoute().GetDocument().FindObject(route.GetTargetKind(), route.GetTargetName());
        else if ((item is RoutableObject obj) && (obj.GetRoutes().Count > 0))
            return obj.GetRoutes()[0];

        return null;
    }

    /// <summary>
    /// Returns the route of a RoutableObject2 directly. For a RoutableObject it considers only
    /// enabled wires leading from it, and asks the user to choose only when there is more than one.
    /// </summary>
    public static object PickItem(object item)
    {
        if ((item is RoutableObject2 route))
            return route.GetRoute();
        else if ((item is RoutableObject obj))
        {
            // ToList materialises the filtered wires once, so the count checks and the dialog all
            // see the same list.
            var matches = obj.GetDocument().EnumerateWiresFrom(obj).Where(x => x.IsEnabled()).ToList();
            if (matches.Count == 0)
                return null;
            else if (matches.Count == 1)
                return matches[0];
            else
            {
                // With two or more candidates a modal picker is shown; if DoModal returns false,
                // control falls through to the final null.
                var dlg = new ItemPickerDialog2(matches);
                if ( dlg.DoModal() )
                    return dlg.GetSelected();
            }
        }

        return null;
    }
}
/// <summary>
/// Undoable change that moves a rack state onto a freshly allocated id and copies every bindable
/// sequence's entry for the old id over to the new id. If exactly one other state still shares the
/// old id, that state's ids are cleared as well. Undo reverses each step.
/// </summary>
class MoveTrackAction : UndoableAction<RackDocument>
{
    RackState state;

    public MoveTrackAction(RackState scenePreset)
    {
        // The action's name is set once here, before any Redo runs.
        SetName(Localizer.Translate(StringDecoder.GetString(1409916096), null));
        state = scenePreset;
        oldId = scenePreset.GetId();
        // The new id is allocated only once, at construction, so each Redo after an Undo reuses
        // the same id.
        newId = scenePreset.GetOwner().AllocateStateId();
    }

    public override void Redo(RackDocument patch)
    {
        // The snapshot is taken before any ids change, so Undo can restore the state's non-linked
        // id exactly.
        stateSnapshot = patch.CaptureBindingSnapshot(state.GetIdNonLinked());

        foreach (ISourceBundle i in patch.EnumerateBindables())
        {
            // The item is copied rather than moved; Undo removes the copy under newId.
            i.GetSequence().CopyItem(oldId, newId);
        }

        state.SetId(newId);
        // The state's id is changed before the peer count on the next line, so the state itself is
        // no longer counted under oldId.
        patch.ClearStateIds(state);

        if (patch.CountStatesWithId(oldId) == 1)
        {
            // The peer is looked up by the old id; the state itself now carries the new id.
            var peer = patch.GetStateList().FirstOrDefault(x => x.GetId() == oldId);
            // The peer's snapshot is taken before its ids are cleared, mirroring the state's
            // snapshot above.
            peerSnapshot = patch.CaptureBindingSnapshot(peer.GetIdNonLinked());
            patch.ClearStateIds(peer);
        }
    }

    public override void Undo(RackDocument patch)
    {
        // This check runs while the state still carries newId, so it counts only the peer, as in
        // Redo.
        if (patch.CountStatesWithId(oldId) == 1)
        {
            var peer = patch.GetStateList().FirstOrDefault(x => x.GetId() == oldId);
            peer.SetIdNonLinked(patch.RestoreBindingSnapshot(peerSnapshot));
        }
        state.SetId(oldId);

        // The non-linked id is restored after SetId, so the snapshot value is the last one
        // written.
        state.SetIdNonLinked(patch.RestoreBindingSnapshot(stateSnapshot));

        foreach (ISourceBundle i in patch.EnumerateBindables())
        {
            // Removes the entries Redo copied under newId; the entries under oldId were never
            // touched.
            i.GetSequence().Remove(newId);
        }
    }

    /// <summary>
    /// Captured by Redo; Undo reads it back through RestoreBindingSnapshot.
    /// </summary>
    object stateSnapshot;
    /// <summary>
    /// Set only when Redo found exactly one peer, and read by Undo only under the same condition.
    /// </summary>
    object peerSnapshot;
    long newId;
    long oldId;
}

/// <summary>
/// Editor view for a MidiSuppressEventsFilter: a channel picker, note and controller mode combos
/// with range text fields, and seven checkboxes. UpdateView and ApplyChanges map between these
/// controls and the filter's fields.
/// </summary>
public sealed class MidiFilterEditor : ViewUpdater
{
    MidiSuppressEventsFilter filter;

    public MidiFilterEditor( FilterItemBase document ) : base(document)
    {
        // The explicit cast throws InvalidCastException if the document is any other filter type.
        filter = (MidiSuppressEventsFilter)document;
    }

    public override View CreateView()
    {
        var verticalContent = new LinearLayout(Orientation.Vertical);
        verticalContent.Spacing = 5;

        // The control fields are assigned inside this initializer, so UpdateView, ApplyChanges and
        // ApplyViewState depend on CreateView having run first.
        verticalContent.InitSubViews = new View[] {
            new Label(Localizer.Translate(StringDecoder.GetString(1410020171), null)),
            channelMaskPicker = new ChannelMaskPicker() { ChangedCallback = new Action(SafeApply) },
            new GridLayout() {
                Columns = GridMetrics.Repeat(3, AutoSize.WrapContent),
                ColumnSpacing = 5,
                RowSpacing = 5,
                Height = AutoSize.WrapContent,
                MarginTop = 5,
                InitSubViews = new View[] {
                    notesModeCombo = new ComboBox<NoteModeChoice>() {
                        FormatItem = a =>
                        {
                            // Each of the six NoteModeChoice values maps to its own label, chosen
                            // by the mode and then by allowNotes. For example, allowNotes true
                            // with NotesOnly takes the second branch of the first case.
                            switch (a.notesMode)
                            {
                                case SuppressNotesMode.NotesOnly:
                                    if (!a.allowNotes)
                                        return Localizer.Translate(StringDecoder.GetString(1410018393), null);
                                    else
                                        return Localizer.Translate(StringDecoder.GetString(1410018419), null);

                                case SuppressNotesMode.AfterTouchOnly:
                                    if (!a.allowNotes)
                                        return Localizer.Translate(StringDecoder.GetString(1410018446), null);
                                    else
                                        return Localizer.Translate(StringDecoder.GetString(1410018474), null);

                                case SuppressNotesMode.NotesAndAfterTouch:
                                    if (!a.allowNotes)
                                        return Localizer.Translate(StringDecoder.GetString(1410018511), null);
                                    else
                                        return Localizer.Translate(StringDecoder.GetString(1410018532), null);
                            }
                            // Reached only for a SuppressNotesMode value outside the three handled
                            // cases; none of the six loaded items reach it.
                            throw new NotImplementedException();
                        },
                        LoadItems = new NoteModeChoice[] {
                            new NoteModeChoice(false, SuppressNotesMode.NotesAndAfterTouch),
                            new NoteModeChoice(false, SuppressNotesMode.NotesOnly),
                            new NoteModeChoice(false, SuppressNotesMode.AfterTouchOnly),
                            new NoteModeChoice(true, SuppressNotesMode.NotesAndAfterTouch),
                            new NoteModeChoice(true, SuppressNotesMode.NotesOnly),
                            new NoteModeChoice(true, SuppressNotesMode.AfterTouchOnly),
                        },
                        SelectionChanged = SafeApply,
                        Width = 190,
                    },
                    notesField = new TextField() {
                        TextChanged = SafeApply,
                        PlaceholderText = Localizer.Translate(StringDecoder.GetString(1410019147), null),
                    },
                    new TextView(Localizer.Translate(StringDecoder.GetString(1410019158), null)) { GravityOverride = Gravity.CenterVertical|Gravity.Left },
                    allowControllersCombo = new ComboBox<bool>()
                    {
                        FormatItem = a => (a ? Localizer.Translate(StringDecoder.GetString(1410019110), null) : Localizer.Translate(StringDecoder.GetString(1410019082), null)),
                        LoadItems = new[] { false, true },
                        SelectionChanged = SafeApply,
                        Width = 190,
                    },
                    controllersField = new TextField() {
                        TextChanged = SafeApply,
                        PlaceholderText = Localizer.Translate(StringDecoder.GetString(1410019147), null),
                    },
                    new TextView(Localizer.Translate(StringDecoder.GetString(1410019179), null)) { GravityOverride = Gravity.CenterVertical|Gravity.Left },
                }
            },
            new GridLayout() {
                Rows = GridMetrics.Repeat(2, AutoSize.WrapContent),
                ColumnSpacing = 10,
                LayoutDirection = GridLayoutDirection.DownThenAcross,
                InitSubViews = new View[]
                {
                    notesCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410019197), null)) { Click = SafeApply },
                    afterTouchCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410019212), null)) { Click = SafeApply },
                    programChangeCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410019237), null)) { Click = SafeApply },
                    channelPressureCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410019263), null)) { Click = SafeApply },
                    pitchBendCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410019287), null)) { Click = SafeApply },
                    sysexCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410019301), null)) { Click = SafeApply },
                    suppressClockCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410019319), null)) { Click = SafeApply },
                }
            }
        };

        // The first grid has three columns, so each of its two rows holds a combo, a text field
        // and a label. The second grid has two rows and is filled down then across.
        return verticalContent;
    }

    protected override void UpdateView()
    {
        // Each checkbox reflects one bit of EventMask; for example, a mask of Notes|Sysex checks
        // only the notes and sysex boxes.
        channelMaskPicker.SetChannelMask(filter.ChannelMask);
        notesCheck.Checked = (filter.EventMask & MidiSuppressEventsFilter.EventKinds.Notes) != 0;
        afterTouchCheck.Checked = (filter.EventMask & MidiSuppressEventsFilter.EventKinds.AfterTouch) != 0;
        programChangeCheck.Checked = (filter.EventMask & MidiSuppressEventsFilter.EventKinds.ProgramChange) != 0;
        channelPressureCheck.Checked = (filter.EventMask & MidiSuppressEventsFilter.EventKinds.ChannelPressure) != 0;
        pitchBendCheck.Checked = (filter.EventMask & MidiSuppressEventsFilter.EventKinds.PitchBend) != 0;
        sysexCheck.Checked = (filter.EventMask & MidiSuppressEventsFilter.EventKinds.Sysex) != 0;
        // Clock suppression is kept as a separate boolean rather than as an EventMask bit.
        suppressClockCheck.Checked = filter.SuppressMidiClockEvents;
        allowControllersCombo.SelectedItem = filter.AllowControllers;
        // A new NoteModeChoice is built from the filter's two separate fields, because the combo
        // holds the pair as one item.
        notesModeCombo.SelectedItem = new NoteModeChoice(filter.AllowNotes, filter.GetSuppressNotesMode());
        controllersField.Text = filter.Controllers;
        notesField.Text = filter.Notes;
    }

    /// <summary>
    /// Rebuilds EventMask entirely from the six checkboxes, so any bit without a checkbox is
    /// cleared on every apply.
    /// </summary>
    protected override void ApplyChanges()
    {
        filter.ChannelMask = channelMaskPicker.GetChannelMask();
        // Each checked box ORs in its flag and each unchecked box contributes zero; for example,
        // only program change and pitch bend checked gives ProgramChange|PitchBend.
        filter.EventMask =
            (notesCheck.Checked ? MidiSuppressEventsFilter.EventKinds.Notes : 0) |
            (afterTouchCheck.Checked ? MidiSuppressEventsFilter.EventKinds.AfterTouch : 0) |
            (programChangeCheck.Checked ? MidiSuppressEventsFilter.EventKinds.ProgramChange : 0) |
            (channelPressureCheck.Checked ? MidiSuppressEventsFilter.EventKinds.ChannelPressure : 0) |
            (pitchBendCheck.Checked ? MidiSuppressEventsFilter.EventKinds.PitchBend : 0) |
            (sysexCheck.Checked ? MidiSuppressEventsFilter.EventKinds.Sysex : 0);
        filter.SuppressMidiClockEvents = suppressClockCheck.Checked;
        filter.AllowControllers = allowControllersCombo.SelectedItem;
        // The selected NoteModeChoice is split back into the filter's AllowNotes field and its
        // notes mode.
        filter.AllowNotes = notesModeCombo.SelectedItem.allowNotes;
        filter.SetSuppressNotesMode(notesModeCombo.SelectedItem.notesMode);
        filter.Controllers = controllersField.Text;
        filter.Notes = notesField.Text;
    }

    /// <summary>
    /// Adds the number from an incoming MIDI message to whichever range field is targeted. Note-off
    /// messages add their first data value to the notes field, and control changes add their
    /// controller number to the controllers field. Any other message or target combination leaves
    /// both fields unchanged.
    /// </summary>
    public override void ApplyViewState(View commandTransformTarget, MidiMessage transform)
    {
        // Add note numbers
        if (transform.IsNoteOff() && commandTransformTarget == notesField)
        {
            var list = new NumberRangeSet();
            // The current text is parsed first, so numbers already listed are kept and the new one
            // is merged into the set.
            list.Parse(notesField.Text, true);
            list.Add(transform.GetData1Value());
            // The same flag is passed to Parse and FormatRanges, so the notes text is read and
            // written under one convention; the controllers field uses false for both calls.
            notesField.Text = list.FormatRanges(true);
        }

        // Add controller numbers
        if (transform.IsControlChange() && commandTransformTarget == controllersField)
        {
            var list = new NumberRangeSet();
            list.Parse(controllersField.Text, false);
            // RequireControllerNumber is called only after IsControlChange has been checked.
            list.Add(transform.RequireControllerNumber());
            controllersField.Text = list.FormatRanges(false);
        }
    }

    private ChannelMaskPicker channelMaskPicker;
    private CheckBox notesCheck;
    private CheckBox afterTouchCheck;
    private CheckBox programChangeCheck;
    private CheckBox channelPressureCheck;
    private CheckBox pitchBendCheck;
    private CheckBox sysexCheck;
    private CheckBox suppressClockCheck;
    private TextField controllersField;
    private TextField notesField;
    private ComboBox<bool> allowControllersCombo;
    private ComboBox<NoteModeChoice> notesModeCombo;

    /// <summary>
    /// Pairs allowNotes with a notes mode, so that a single combo item can represent both filter
    /// fields.
    /// </summary>
    struct NoteModeChoice
    {
        public bool allowNotes;
        public SuppressNotesMode notesMode;

        public NoteModeChoice(bool m, SuppressNotesMode e)
        {
            allowNotes = m;
            notesMode = e;
        }
    }
}

/// <summary>
/// Undoable change of a rack state's name, program number, reload flag and colour. All old values
/// are captured in the constructor, so Undo restores them even if the state changes afterwards.
/// </summary>
class ItemPropertyAction : UndoableAction<RackDocument>
{
    /// <summary>
    /// Redo and Undo pass the values to Update in this same order, so colorIndex pairs with the
    /// banked program number and useSysColor with the reset-on-load flag.
    /// </summary>
    public ItemPropertyAction(RackState scenePreset, string name, int colorIndex, bool useSysColor, BasicColor sysColor)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1409915905), null));
        state = scenePreset;
        oldName = scenePreset.GetName();
        oldColorIndex = scenePreset.GetBankedProgramNumber();
        oldUseSysColor = scenePreset.IsResetOnLoad();
        oldSysColor = scenePreset.GetColor();
        newName = name;
        newColorIndex = colorIndex;
        newUseSysColor = useSysColor;
        newSysColor = sysColor;
    }

    public override void Redo(RackDocument patch)
    {
        state.Update(newName, newColorIndex, newUseSysColor, newSysColor);
    }

    public override void Undo(RackDocument patch)
    {
        state.Update(oldName, oldColorIndex, oldUseSysColor, oldSysColor);
    }

    RackState state;
    string oldName;
    string newName;
    int oldColorIndex;
    int newColorIndex;
    bool oldUseSysColor;
    bool newUseSysColor;
    BasicColor oldSysColor;
    BasicColor newSysColor;
}
/// <summary>
/// Modal progress dialog for plugin work. ShowProgress fills the detail line and bar from a
/// FrameArgs, and Reset switches to a final message with the bar full.
/// </summary>
public sealed class ProgressDialog2 : Dialog
{
    public ProgressDialog2()
    {
        Title = Localizer.Translate(StringDecoder.GetString(1409921110), null);

        this.Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 10,
            InitSubViews = new View[] {
                messageText = new TextView(StringDecoder.GetString(1410068699)) { Width = 400 },
                progressBar = new ProgressBar() { Width = AutoSize.FillParent },
                detailText = new TextView(StringDecoder.GetString(1410068699)) { Width = AutoSize.FillParent },
                cancelButton = new Button(Localizer.Translate(StringDecoder.GetString(1410052473), null))
                {
                    GravityOverride =  Gravity.Right,
                    IsCancel = true,
                    Click = () =>
                    {
                        // EndModal is called with true, then the button is disabled so it can no
                        // longer be used while the dialog closes.
                        EndModal(true);
                        cancelButton.Enabled = false;
                    }
                },
            }
        };
    }

    public void ShowProgress(FrameArgs operation)
    {
        // When there is no current plugin, a fixed fallback string is shown instead of a display
        // name.
        detailText.Text = string.Format(StringDecoder.GetString(1409921120), operation.GetStartedPluginCount(), operation.GetPluginCount(), operation.GetCurrentPlugin() == null ? StringDecoder.GetString(1410057326) : operation.GetCurrentPlugin().GetDisplayName());
        // The float cast prevents integer division; for example, 3 completed of 12 gives 0.25
        // instead of 0.
        progressBar.Position = (float)operation.GetCompletedCount() / operation.GetPluginCount();
    }

    public void Reset()
    {
        messageText.Text = Localizer.Translate( StringDecoder.GetString(1409929682), null);
        detailText.Text = string.Empty;
        // Sets the bar to its full position, matching a finished state.
        progressBar.Position = 1;
    }

    TextView messageText;
    ProgressBar progressBar;
    TextView detailText;
    Button cancelButton;
}

/// <summary>
/// Read-only text field with a drop-down button that edits the low four bits of the binding's
/// value. It reads the value through GetWindowId and writes it through SetModifierFlags.
/// </summary>
public sealed class ChannelMaskSelector : LinearLayout
{
    BindingSlot binding;

    public ChannelMaskSelector( BindingSlot midiChannels ) : base( Orientation.Horizontal )
    {
        binding = midiChannels;
        this.Width = AutoSize.FillParent;
        this.Height = AutoSize.WrapContent;
        Spacing = 5;
        Gravity = Gravity.CenterVertical;
        this.InitSubViews = new View[] {
            textField = new TextField() { Width = AutoSize.FillParent, ReadOnly = true },
            dropButton = new Button(string.Empty)
            {
                MinHeight = 22,
                HasDropArrow = true,
                TrackPopup = () =>
                {
                    var menu = new Menu(null);

                    menu.Items.Add(new MenuItem(Localizer.Translate( StringDecoder.GetString(1410071402), null))
                    {
                        // The first item is checked only when no bits are set, and clicking it
                        // clears every bit.
                        Checked = binding.GetWindowId() == 0,
                        Clicked = (a) => { binding.SetModifierFlags(0); UpdateText(); }
                    });
                    menu.Items.Add(new MenuSeparator());
                    for (int i=0; i<4; i++)
                    {
                        // bit is declared inside the loop body, so each click handler keeps its
                        // own bit instead of sharing the loop variable i, which would be 4 by the
                        // time any click runs.
                        var bit = (uint)1 << i;
                        menu.Items.Add(new MenuItem(String.Format(Localizer.Translate( StringDecoder.GetString(1409939957), null), i+1))
                        {
                            Checked = (binding.GetWindowId() & bit) != 0,
                            Clicked = (a) => { binding.SetModifierFlags( binding.GetWindowId() ^ bit ); UpdateText(); }
                        });
                    }
                    dropButton.TrackPopupMenu(menu, Gravity.Bottom | Gravity.Left, PointerKind.None);
                }
            }
        };
        // UpdateText is called once here for the initial text and again after each menu change,
        // because the text field does not refresh itself.
        UpdateText();
    }

    /// <summary>
    /// Zero shows the same label as the clear item. Otherwise the numbers of the set low bits are
    /// listed; for example, 5 lists 1 and 3. A value with only bits above the fourth set produces
    /// an empty join.
    /// </summary>
    void UpdateText()
    {
        if (binding.GetWindowId() == 0)
        {
            textField.Text = Localizer.Translate(StringDecoder.GetString(1410071402), null);
            return;
        }

        var groups = new List<string>();
        for (int i=0; i<4; i++)
        {
            if ((binding.GetWindowId() & (0x01L << i)) != 0)
            {
                groups.Add($"{StringDecoder.GetString(1410057067)}{i + 1}");
            }
        }
        textField.Text = string.Join(StringDecoder.GetString(1410061829), groups);
    }

    Button dropButton;
    TextField textField;
}

/// <summary>
/// Pure boolean predicates on their arguments, with no state.
/// </summary>
static class BoolLogic
{
    public static bool IsOnlyFirst(bool add, bool snap, bool unsnap, bool snapping)
    {
        // True only when add is true and all three other flags are false.
        return add && !snap && !unsnap && !snapping;
    }

    public static bool IsEqualAndFlag(bool snap, bool unsnap, bool u)
    {
        // True when snap and unsnap are equal, whether both true or both false, and u is also
        // true.
        return snap == unsnap && u;
    }
}
