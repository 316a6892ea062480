/*
 * Shows the states of one rack or song as a virtual list, keeps that list in step with the rack's
 * change events, and turns menu, key and drag actions into rack operations, most of them inside
 * one undo group each. ShowRack is the only way a rack comes in: it moves every event subscription
 * from the old rack to the new one and reloads the list. The list always has one more row than the
 * rack has states, and ShowEmpty draws that trailing empty row. GetSelectedStates,
 * GetSelectedIndices and SingleSelectedItemIndex drop that row, so commands only see real states.
 * Row views show the current, locked, reset and shared-id markers for each state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cantabile;
using Cantabile.ReportingShims;

using Topten.GuiKit;

/// <summary>
/// Serves as the list's data provider, its drag-and-drop handler and its command target all at
/// once. Rack is null until ShowRack is given a rack; many command handlers below read Rack without
/// a null check, so they need a rack to be shown first.
/// </summary>
public class StatePanel : LinearLayout, IVirtualListProvider, IVirtualListProviderWithMoveSupport, IProvideCommandTarget, IPathChecker, IStreamProvider, IBlockSource, IColored, IAutoScrollSettings
{
    /// <summary>
    /// Filled in by OnLoadTheme; only its Selection drawable is used.
    /// </summary>
    ThemeData Theme;
    protected DropdownRow headerBar;
    /// <summary>
    /// Changed only through ShowRack, so that adding and removing event handlers always happen in
    /// pairs.
    /// </summary>
    RackDocument Rack;
    VirtualList StatesListView;
    /// <summary>
    /// Built over this panel's type; GetCommandTarget returns it for every target name.
    /// </summary>
    CommandDispatcher _Commands;
    /// <summary>
    /// Built on first use by the ItemMenu property and reused after that.
    /// </summary>
    Menu _ItemMenu;

    public StatePanel()
        : base(Orientation.Vertical)
    {
        // OnLoadTheme looks up its theme class by this same name.
        Id = ThemeClass = "States_List";               // For theming

        Width = Height = AutoSize.FillParent;

        // GetCommandTarget hands this dispatcher out, so every attributed command method below is
        // reached through it.
        _Commands = new CommandDispatcher(this, typeof(StatePanel));

        var linkPanel = new LinkPanel();
        linkPanel.SetMessage(Localizer.Translate(StringDecoder.GetString(1409919088), null));
        linkPanel.SetMask(32);
        linkPanel.SetUrl(StringDecoder.GetString(1409919164));

        var header = new DropdownRow();
        // The header's dropdown opens the same menu as the view.panelMenu command.
        header.SetDropdownAction(ShowPanelMenu);
        header.SetDropdownTooltip(new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409919222), null), Localizer.Translate(StringDecoder.GetString(1409919748), null)));
        headerBar = header;

        // Stacked top to bottom as link panel, header, then the scrolling list. Rows have a fixed
        // height of 28, and GetItemSize gives no per-item sizes.
        InitSubViews = new View[] {
            linkPanel,

            headerBar,

            new ScrollView() {
                ThemeClass = null,

                ContentView = StatesListView = new VirtualList() {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    ListLayout = new VirtualListVerticalLayout() {
                        FixedItemHeight = 28,
                    },
                    MultiSelect = true,
                }
            },
        };

        // Setup virtual list
        StatesListView.Provider = this;

    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        // The Selection drawable from the theme class is drawn over the list's combined selection.
        Theme = base.Theme.GetClass<ThemeData>("States_List");
        StatesListView.CombinedSelectionPostDrawable = Theme.Selection;
    }

    public void UpdateHeader()
    {
        // A song, or no rack at all, gets one fixed label. Any other rack gets a pattern filled
        // with its name. The nameChanged subscription made in ShowRack calls this again whenever
        // the name changes.
        headerBar.SetLabelText(Rack == null || Rack.IsSong() ? Localizer.Translate(StringDecoder.GetString(1409919813), null) : Localizer.Translate(string.Format(StringDecoder.GetString(1409919789), Rack.GetName()), null));
    }

    /// <summary>
    /// Shows the states of a rack, or none for null: the list follows the rack's states (added,
    /// removed, moved, updated, locked, reordered), its current state and its name.
    /// </summary>
    public void ShowRack(RackDocument rack)
    {
        // Returning early on the same rack stops handlers from being added twice and skips a
        // needless reload.
        if (Rack == rack)
            return;

        // The old rack's handlers come off before the field changes, so its later events no longer
        // reach this panel.
        if (Rack != null)
        {
            Rack.stateAddedAt.RemoveHandler(OnItemsChanged_StatesChanged_ItemInserted);
            Rack.stateRemovedAt.RemoveHandler(OnItemsChanged_StatesChanged_ItemDeleted);
            Rack.stateMovedAt.RemoveHandler(OnItemsChanged_StatesChanged_ItemMoved);
            // stateInsertedAt reloads one existing row, while stateAddedAt inserts a new row.
            Rack.stateInsertedAt.RemoveHandler(OnItemsChanged_StatesChanged_ItemUpdated);
            Rack.stateLockChangedAt.RemoveHandler(OnItemsChanged_StatesChanged_ItemLocked);
            Rack.stateHistory.RemoveHandler(OnActiveStateChanged);
            Rack.stateOrderChanged.RemoveAction(OnItemsChanged_StatesChanged_ItemsReloaded);
            Rack.nameChanged.RemoveAction(UpdateHeader);
        }

        Rack = rack;

        // Each rack event is routed to a list operation at the same index. That works because
        // state rows come first and the trailing empty row is always last.
        if (Rack != null)
        {
            Rack.stateAddedAt.AddHandler(OnItemsChanged_StatesChanged_ItemInserted, 0);
            Rack.stateRemovedAt.AddHandler(OnItemsChanged_StatesChanged_ItemDeleted, 0);
            Rack.stateMovedAt.AddHandler(OnItemsChanged_StatesChanged_ItemMoved, 0);
            Rack.stateInsertedAt.AddHandler(OnItemsChanged_StatesChanged_ItemUpdated, 0);
            Rack.stateLockChangedAt.AddHandler(OnItemsChanged_StatesChanged_ItemLocked, 0);
            Rack.stateHistory.AddHandler(OnActiveStateChanged, 0);
            Rack.stateOrderChanged.AddAction(OnItemsChanged_StatesChanged_ItemsReloaded, 0);
            Rack.nameChanged.AddAction(UpdateHeader, 0);
        }

        // Reloading comes after the handlers are switched. The markers are refreshed last, because
        // they only touch rows the reload has just realized.
        StatesListView.ReloadData();
        UpdateHeader();
        UpdateIsCurrentInAllItems();
    }

    protected virtual string GetThemeClassName() => "States_List";

    [Command("view.panelMenu")]
    void OnPanelMenu()
    {
        ShowPanelMenu();
    }

    protected override void OnPreviewKey(Key ev)
    {
        // Enter loads the one selected state at once. With no selection, several rows selected, or
        // only the trailing row selected, it opens the new-state dialog through
        // OnActivateState(null) instead.
        if (ev.IsPress)
        {
            if (ev.KeyCode == KeyCode.Return)
            {
                int index = SingleSelectedItemIndex();
                if (index >= 0)
                {
                    Rack.LoadState(Rack.GetStateList()[index], LoadMode.Instant, null);
                    return;
                }
                OnActivateState(null);
                return;
            }

            // The Count > 0 test keeps MoveCurrentItem from being given index -1 when the rack has
            // no states.
            if (ev.CharCode == 'A' && Keyboard.IsKeyPressed(KeyCode.Control) && Rack.GetStateList().Count > 0)
            {
                // Select all
                StatesListView.MoveCurrentItem(0, SelectMode.Select, true, true);
                // With 5 states this selects row 0 and extends to row 4, so the trailing empty row
                // (row 5) is left out of Select All.
                StatesListView.MoveCurrentItem(Rack.GetStateList().Count - 1, SelectMode.Extend, true, true);
                StatesListView.EnsureItemVisible(0, 0);
                return;
            }
        }

        base.OnPreviewKey(ev);
    }

    private void OnItemsChanged_StatesChanged_ItemInserted(int index, RackState state)
    {
        StatesListView.InsertItem(index);
    }

    private void OnItemsChanged_StatesChanged_ItemDeleted(int index, RackState state)
    {
        StatesListView.DeleteItem(index);
    }

    private void OnItemsChanged_StatesChanged_ItemMoved(int from, int to)
    {
        StatesListView.MoveItem(from, to);
    }

    private void OnItemsChanged_StatesChanged_ItemUpdated(int index, RackState state)
    {
        StatesListView.ReloadItem(index);
    }

    private void OnItemsChanged_StatesChanged_ItemLocked(int index, RackState state)
    {
        // Only a realized row is updated here. A row that is not on screen gets its lock marker
        // from Bind when GetItemView creates it later.
        var item = StatesListView.FindActiveItem<StateRowView>(index);
        if (item != null)
            item.SetLockVisible(state.IsLocked());
    }

    private void OnItemsChanged_StatesChanged_ItemsReloaded()
    {
        StatesListView.ReloadData();
    }

    /// <summary>
    /// True when the current state's id appears on more than one state in the list;
    /// UpdateCurrentMarker then shows the linked marker. With no current state it is false.
    /// </summary>
    private bool IsCurrentStateShared()
    {
        if (Rack.GetCurrentState() != null && Rack.CountStatesWithId(Rack.GetCurrentState().GetId()) > 1)
            return true;
        return false;
    }

    /// <summary>
    /// Loops over state indices only, so the trailing row is never given a current marker. Rows
    /// that are not realized are skipped and pick the marker up in GetItemView.
    /// </summary>
    private void UpdateIsCurrentInAllItems()
    {
        if (Rack == null)
            return;

        var shared = IsCurrentStateShared();
        for (int i = 0; i < Rack.GetStateList().Count; i++)
        {
            var item = StatesListView.FindActiveItem<StateRowView>(i);
            if (item != null)
            {
                item.UpdateCurrentMarker(shared);
            }
        }
    }

    /// <summary>
    /// old is the state that was current before the change. Its row is unchecked, then the new
    /// current row is checked, scrolled into view and made the list's current item. The order
    /// matters because the auto-scroll and selection both use the index found here.
    /// </summary>
    private void OnActiveStateChanged(RackState old)
    {
        if (old != null)
        {
            var item = StatesListView.FindActiveItem<StateRowView>(Rack.GetStateList().IndexOf(old));
            if (item != null)
            {
                item.SetChecked(false);
            }
        }
        var state = Rack.GetCurrentState();
        if (state != null)
        {
            var index = Rack.GetStateList().IndexOf(state);
            // Scrolls with the song or rack behaviour that GetBehaviour picks for this rack.
            AutoScrollHelper.ApplyAutoScroll(GetBehaviour(), StatesListView, index);
            var item = StatesListView.FindActiveItem<StateRowView>(index);
            if (item != null)
            {
                item.SetChecked(true);
            }

            StatesListView.MoveCurrentItem(index, SelectMode.Select, true, true);
        }
        // Whether a state is shared depends on which state is current, so every visible row's
        // linked marker is refreshed after each change.
        UpdateIsCurrentInAllItems();
    }

    /// <summary>
    /// Reached from Enter, state.load and a row's current button or double tap. A null state, as
    /// from the trailing row, opens the new-state dialog with no origin; any other state is loaded
    /// instantly.
    /// </summary>
    private void OnActivateState(RackState state)
    {
        if (state == null)
            ShowStateDialog(true, null);
        else
            Rack.LoadState(state, LoadMode.Instant, null);
    }

    private void OnStartUpdates()
    {
        StatesListView.StartUpdates();
    }

    private void OnEndUpdates()
    {
        // EndUpdates runs first so the list has taken in the batched changes. Only then are the
        // selection and the markers brought up to date against the new rows.
        StatesListView.EndUpdates();
        StatesListView.UpdateSelectionToLastUpdate();
        UpdateIsCurrentInAllItems();
    }

    void IVirtualListProvider.SetList(VirtualList list)
    {
        // IGNORE
    }

    int IVirtualListProvider.GetItemCount()
    {
        // One row per state plus the trailing empty row. For example, 3 states give 4 rows, and
        // row 3 is the empty one. With no rack the count is 0, so there is no empty row either.
        return Rack == null ? 0 : Rack.GetStateList().Count + 1;
    }

    Size IVirtualListProvider.GetItemSize(int index)
    {
        throw new NotSupportedException();
    }

    bool IVirtualListProvider.IsHeaderItem(int index)
    {
        return false;
    }

    View IVirtualListProvider.GetItemView(int index)
    {
        // Views are reused, so each branch below sets every visible part of the row.
        var item = StatesListView.CreateReusableView<StateRowView>();
        if (index < Rack.GetStateList().Count)
        {
            var state = Rack.GetStateList()[index];
            // Bind must come before UpdateCurrentMarker, because the marker is worked out from the
            // state that Bind stores.
            item.Bind(state, state == Rack.GetCurrentState());
            item.UpdateCurrentMarker(IsCurrentStateShared());
        }
        else
        {
            // Any index past the last state gets the trailing empty row.
            item.ShowEmpty(Rack is Song);
        }
        return item;
    }

    string IVirtualListProvider.GetItemAutomationText(int index)
    {
        return null;
    }

    /*
     * State list commands
     */

    public ICommandTarget GetCommandTarget(string target)
    {
        // The target name is ignored; every request gets this panel's dispatcher.
        return _Commands;
    }

    [CommandState("edit.duplicate")]
    CommandState GetStateDuplicateState()
    {
        // Only real states count, so selecting just the trailing row hides Duplicate.
        if (!GetSelectedStates().Any())
            return CommandState.Invisible;
        return CommandState.Default;
    }

    [Command("edit.duplicate")]
    void OnStateDuplicate()
    {
        if (!GetSelectedIndices().Any())
            return;

        // Copies go in directly after the lowest-placed selected row. For example, with rows 1 and
        // 3 selected, pos starts at 4, so the copies go to 4 and then 5.
        int pos = GetSelectedIndices().Max() + 1;
        // The first copy's program number comes from ProgramNumbers.NextIndex applied to every
        // state's current number. Each later copy gets the previous number plus one, through
        // AddClamped.
        int programNo = ProgramNumbers.NextIndex(Rack.GetStateList().Select(x => x.GetBankedProgramNumber()));
        // All the copies share one undo group, so a single Undo removes every one of them.
        using (Rack.GetUndoStack().BeginGroup(Localizer.Translate(StringDecoder.GetString(1409919862), null)))
        {
            foreach (var state in GetSelectedStates())
            {
                Rack.DuplicateState(state, programNo, pos);
                pos++;

                programNo = ProgramNumbers.AddClamped(programNo, 1);
            }
        }
    }



    [CommandState("edit.undo")]
    CommandState GetEditUndoState()
    {
        // Undo is hidden, rather than disabled, when the rack's undo stack has nothing to undo.
        if (!Rack.GetUndoStack().CanUndo())
            return CommandState.Invisible;
        return CommandState.Default;
    }

    [CommandState("edit.redo")]
    CommandState GetEditRedoState()
    {
        if (!Rack.GetUndoStack().CanRedo())
            return CommandState.Invisible;
        return CommandState.Default;
    }

    [Command("edit.undo")]
    void OnEditUndo()
    {
        Rack.GetUndoStack().Undo();
    }

    [Command("edit.redo")]
    void OnEditRedo()
    {
        Rack.GetUndoStack().Redo();
    }

    [CommandText("edit.undo")]
    string GetEditUndoText()
    {
        // The menu text puts the stack's description of the pending undo into a translated
        // pattern. It is null when nothing can be undone.
        if (Rack.GetUndoStack().CanUndo())
            return string.Format(Localizer.Translate(StringDecoder.GetString(1409939131), null), Rack.GetUndoStack().GetUndoDescription());
        else
            return null;
    }

    [CommandText("edit.redo")]
    string GetEditRedoText()
    {
        if (Rack.GetUndoStack().CanRedo())
            return string.Format(Localizer.Translate(StringDecoder.GetString(1409939147), null), Rack.GetUndoStack().GetRedoDescription());
        else
            return null;
    }


    /// <summary>
    /// One state method covers delete and the four program-number nudges: each is visible only when
    /// at least one real state is selected.
    /// </summary>
    [CommandState("edit.delete")]
    [CommandState("edit.deleteKeepConnections")]
    [CommandState("edit.incrementFine")]
    [CommandState("edit.decrementFine")]
    [CommandState("edit.incrementCoarse")]
    [CommandState("edit.decrementCoarse")]
    CommandState GetEditDeleteState()
    {
        if (!GetSelectedStates().Any())
            return CommandState.Invisible;
        return CommandState.Default;
    }

    IEnumerable<RackState> GetSelectedStates()
    {
        // Indices past the last state, meaning the trailing row, are dropped. The query is lazy
        // and reads the state list again every time it is enumerated.
        return from index in StatesListView.SelectedItems.Where(IsValidStateIndex)
               select Rack.GetStateList()[index];
    }

    [Command("edit.delete")]
    [Command("edit.deleteKeepConnections")]
    void OnEditDelete()
    {
        // Taken as a list before anything is erased. The lazy query maps indices to states, and
        // erasing shifts those indices, so it would otherwise pick up different states part way
        // through.
        var states = GetSelectedStates().ToList();
        if (states.Count == 0)
            return;
        ItemsChanged_DeleteItems(states);
    }

    private void ItemsChanged_DeleteItems(List<RackState> states)
    {
        // The undo description is singular for one state and plural for more; every erase goes
        // into the same group.
        using (Rack.GetUndoStack().BeginGroup(states.Count == 1 ? Localizer.Translate(StringDecoder.GetString(1409915920), null) : Localizer.Translate(StringDecoder.GetString(1409919885), null)))
        {
            foreach (var state in states)
            {
                Rack.EraseState(state);
            }
        }
    }

    /// <summary>
    /// Returns -1 unless exactly one row is selected and that row is a real state. For example,
    /// with 4 states and only row 4 (the trailing row) selected, it returns -1.
    /// </summary>
    int SingleSelectedItemIndex()
    {
        // Check just one item selected
        if (StatesListView.SelectedItems.Count() != 1)
            return -1;

        // Get index
        int index = StatesListView.SelectedItems.First();

        // Check not new item
        if (index >= Rack.GetStateList().Count)
            return -1;

        // OK
        return index;
    }


    [CommandState("edit.moveUp")]
    CommandState GetEditMoveUpState()
    {
        if (!GetSelectedIndices().Any())
            return CommandState.Invisible;

        var min = GetSelectedIndices().Min();
        // Hidden when the topmost selected state is already row 0.
        if (min <= 0)
            return CommandState.Invisible;
        return CommandState.Default;
    }

    [CommandState("edit.moveDown")]
    CommandState GetEditMoveDownState()
    {
        if (!GetSelectedIndices().Any())
            return CommandState.Invisible;
        var max = GetSelectedIndices().Max();
        // Hidden when the bottommost selected state is the last one. For example, with 5 states
        // and a max of 4, 4 + 1 >= 5 hides the command.
        if (max < 0 || max + 1 >= Rack.GetStateList().Count)
            return CommandState.Invisible;
        return CommandState.Default;
    }

    public IEnumerable<int> GetSelectedIndices()
    {
        // Keeps only indices from 0 to Count - 1, so both negative indices and the trailing row
        // are dropped.
        return from i in StatesListView.SelectedItems
               where i >= 0 && i < Rack.GetStateList().Count
               select i;
    }

    BasicColor IColored.Color
    {
        get
        {
            // Gives the one colour that every selected state shares, or Auto when nothing is
            // selected or the colours differ. For example, red and red gives red, while red and
            // blue gives Auto.
            var state = GetSelectedStates().FirstOrDefault();
            if (state != null)
            {
                BasicColor color = state.GetColor();

                // Only consider selected states that are all equal...
                if (!GetSelectedStates().All(a => a.GetColor() == color))
                    return BasicColor.Auto;

                // All states either same color
                return color;
            }
            else
            {
                return BasicColor.Auto;
            }
        }
        set
        {
            // Every selected state is recoloured inside one undo group.
            using (Rack.GetUndoStack().BeginGroup(Localizer.Translate(StringDecoder.GetString(1409908837), null)))
            {
                EnumerableExtensions2.ForEachItem(GetSelectedStates(), state => Rack.SetStateColor(state, value));
            }
        }
    }


    [Command("edit.moveUp")]
    void OnEditMoveUp()
    {
        var items = GetSelectedIndices().ToList();
        if (items.Count == 0)
            return;

        // Only the first and last selected indices are used. For selection {2, 4}, SwapStates
        // receives 1 and 4.
        int from = items.Min();
        int to = items.Max();
        if (from <= 0)
            return;

        Rack.SwapStates(from - 1, to);
    }

    [Command("edit.moveDown")]
    void OnMoveDown()
    {
        var items = GetSelectedIndices().ToList();
        if (items.Count == 0)
            return;

        // For selection {2, 4} among 6 states, SwapStates receives 5 and 2. If the last selected
        // row is the last state, nothing happens.
        int from = items.Min();
        int to = items.Max();
        if (to < 0 || (to + 1) >= Rack.GetStateList().Count)
            return;

        Rack.SwapStates(to + 1, from);
    }

    [CommandState("state.load")]
    CommandState GetStateLoadState()
    {
        // Load is offered only for exactly one selected real state, the same test that OnStateLoad
        // repeats.
        int index = SingleSelectedItemIndex();
        if (index < 0)
            return CommandState.Invisible;
        return CommandState.Default;
    }

    [Command("state.load")]
    void OnStateLoad()
    {
        int index = SingleSelectedItemIndex();
        if (index < 0)
            return;

        OnActivateState(Rack.GetStateList()[index]);
    }

    [CommandState("edit.properties")]
    [CommandState("edit.rename")]
    CommandState GetStateEditState()
    {
        int index = SingleSelectedItemIndex();
        if (index < 0)
            return CommandState.Invisible;
        return CommandState.Default;
    }

    [Command("edit.properties")]
    [Command("edit.rename")]
    void OnStateEdit()
    {
        // Properties and rename both open the same state editor on the one selected state.
        int index = SingleSelectedItemIndex();
        if (index < 0)
            return;

        RackState state = Rack.GetStateList()[index];
        EditState(state);
    }

    private void EditState(RackState item)
    {
        EditState(Rack, item);
    }

    /// <summary>
    /// Shared with callers outside this panel. The dialog is filled from the state: Enabled maps to
    /// reset-on-load and the auto flag maps to locked. The edits are applied only if the dialog is
    /// confirmed.
    /// </summary>
    public static void EditState(RackDocument rack, RackState item)
    {
        var dlg = new EditMappingDialog(false);
        dlg.SetName(item.GetName());
        dlg.SetNumber(item.GetBankedProgramNumber());
        dlg.SetEnabled(item.IsResetOnLoad());
        dlg.SetAutoFlag(item.IsLocked());
        dlg.SetColor(item.GetColor());
        // The dialog refuses a name already used by a different state, by throwing from Confirmed.
        // The state being edited may keep its own name.
        dlg.Confirmed = () =>
        {
            // Check it's unique
            RackState existing = rack.FindState(dlg.GetName());
            if (existing != null && existing != item)
            {
                throw new InvalidOperationException(Localizer.Translate(StringDecoder.GetString(1409919272), null));
            }
        };
        if (!dlg.DoModal())
            return;

        // Appearance and lock are applied inside one undo group, so a single Undo reverts the
        // whole edit.
        using (rack.GetUndoStack().BeginGroup(Localizer.Translate(StringDecoder.GetString(1409915905), null)))
        {
            rack.ChangeStateAppearance(item, dlg.GetName(), dlg.GetNumber(), dlg.GetEnabled(), dlg.GetColor());
            rack.SetStateSkipped(item, dlg.GetAutoFlag());
        }
    }

    [CommandState("state.newLinkedClone")]
    CommandState GetNewLinkedCloneState()
    {
        // Allow create linked clone only when 1 state selected
        if (GetSelectedStates().Count() != 1)
            return CommandState.Invisible;

        return CommandState.Enabled;
    }

    [Command("state.newLinkedClone")]
    void OnNewLinkedClone()
    {
        var selected = GetSelectedStates().ToList();

        // Create just 1 linked clone only do when 1 state selected
        if (selected.Count != 1)
            return;

        // The selected state is passed as the origin, and the dialog suggests a unique name based
        // on it.
        ShowStateDialog(true, selected[0]);
    }

    [CommandState("state.unlinkClone")]
    CommandState GetUnlinkCloneState()
    {
        var states = GetSelectedStates().ToList();

        // Unlink just 1 linked clone only when 1 linked clone selected
        if (states.Count == 1 && states[0].IsReferenced())
            return CommandState.Enabled;

        return CommandState.Invisible;
    }

    [Command("state.unlinkClone")]
    void OnUnlinkClone()
    {
        var states = GetSelectedStates().ToList();

        // unlink just 1 linked clone only when 1 linked clone is selected
        if (states.Count != 1)
            return;

        // Removes the state with DeleteState, not the EraseState call used by the delete commands.
        Rack.DeleteState(states[0]);
    }

    [CommandText("edit.incrementFine")]
    string GetEditIncrementFineState()
    {
        return Localizer.Translate(StringDecoder.GetString(1409909511), null);
    }

    [CommandText("edit.decrementFine")]
    string GetEditDecrementFineText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409909536), null);
    }

    /// <summary>
    /// The step is +1, -1, +128 or -128, depending on which of four command strings cmd matches. If
    /// it matches none, the step stays 0 and each state is set again to its own number.
    /// </summary>
    [Command("edit.incrementFine")]
    [Command("edit.decrementFine")]
    [Command("edit.incrementCoarse")]
    [Command("edit.decrementCoarse")]
    void OnEditIncDecGroup(string cmd)
    {
        int offset = 0;
        if (cmd == StringDecoder.GetString(1410041378))
            offset = 1;
        else if (cmd == StringDecoder.GetString(1410041401))
            offset = -1;
        else if (cmd == StringDecoder.GetString(1409991476))
            offset = 128;
        else if (cmd == StringDecoder.GetString(1409991528))
            offset = -128;

        var states = GetSelectedStates().ToList();
        if (states.Count == 0)
            return;

        // The undo description is singular or plural depending on how many states are selected,
        // and every change goes into one group.
        using (Rack.GetUndoStack().BeginGroup(states.Count == 1 ? Localizer.Translate(StringDecoder.GetString(1409909596), null) : Localizer.Translate(StringDecoder.GetString(1409909569), null)))
        {
            foreach (var state in states)
            {
                Rack.SetStateOrder(state, ProgramNumbers.AddClamped(state.GetBankedProgramNumber(), offset));
            }
        }
    }

    [Command("edit.sortByName")]
    void OnSortByName()
    {
        if (Rack == null)
            return;
        // The true argument makes the name comparison ignore case.
        Rack.SortStates((a, b) => string.Compare(a.GetName(), b.GetName(), true));
    }

    [Command("edit.sortByProgramNumber")]
    void OnSortByProgramNumber()
    {
        if (Rack == null)
            return;
        Rack.SortStates((a, b) => a.GetBankedProgramNumber() - b.GetBankedProgramNumber());
    }

    [Command("edit.reassignProgramNumbers")]
    void OnReassignProgramNumbers()
    {
        var selected = GetSelectedStates().ToList();
        if (selected.Count < 1)
            return;

        // The dialog is told whether more than one state is selected and is given the first
        // selected state's number. If its first choice is picked, every state in the rack is
        // renumbered, not just the selection.
        var dlg = new RadioChoiceDialog(selected.Count > 1, selected[0].GetBankedProgramNumber());
        if (!dlg.DoModal())
            return;

        // Get list of states
        if (dlg.IsFirstChoiceSelected())
        {
            selected = Rack.GetStateList().ToList();
        }

        // Update program nos
        int newProgramNo = dlg.GetNumericValue();
        using (Rack.GetUndoStack().BeginGroup(Localizer.Translate(StringDecoder.GetString(1409995488), null)))
        {
            foreach (var state in selected)
            {
                Rack.SetStateOrder(state, newProgramNo);
                // The next number is read back from the state after it was set, plus one. So if
                // the rack stores a different number than was asked for, the sequence continues
                // from the stored value.
                newProgramNo = ProgramNumbers.AddClamped(state.GetBankedProgramNumber(), 1);
            }
        }
    }

    protected override void OnContextMenu(PointerKind x, View v, Vector? pt)
    {
        // Without a pointer position, as from the keyboard, the menu is anchored at x = 120, level
        // with the centre of the current row. With neither a position nor a current item it opens
        // at (5, 5).
        if (!pt.HasValue && StatesListView.CurrentItem != -1)
        {
            var rect = StatesListView.GetItemRect(StatesListView.CurrentItem);
            pt = new Vector(120, StatesListView.ConvertCoordsTo(this, rect.Center).Y);
        }
        TrackPopupMenu(ItemMenu!, pt ?? new Vector(5, 5), x);
    }

    /// <summary>
    /// Built once on first use. Each item pairs a translated label with a command id that the
    /// dispatcher resolves. ColorMenu is given this panel, so it reads and writes colour through
    /// IColored.
    /// </summary>
    private Menu ItemMenu => _ItemMenu ??= new Menu(null)
    {
        InitItems = new MenuBase[]
        {
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409919905), null), StringDecoder.GetString(1409919918)),
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409919933), null), StringDecoder.GetString(1410041488)),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057416), null), StringDecoder.GetString(1410057439)),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409974718), null), StringDecoder.GetString(1410041517)),
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409991633), null), StringDecoder.GetString(1409991600)),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409991174), null), StringDecoder.GetString(1409991660)),
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409919967), null), StringDecoder.GetString(1409991195)),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409910600), null), StringDecoder.GetString(1410041378)),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409919996), null), StringDecoder.GetString(1410041401)),
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057384), null), StringDecoder.GetString(1410057402)),
            new MenuSeparator(),
            new BindingMenuItem(),
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409993545), null), StringDecoder.GetString(1409990886)),
            new ColorMenu(this, null, false, null),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976518), null), StringDecoder.GetString(1410057984)),
        }
    };

    /// <summary>
    /// Parses text as a program number and applies it to the one selected state. It returns false
    /// when there is not exactly one real state selected, throws FormatException when Parse gives a
    /// negative value, and otherwise changes the rack and returns true.
    /// </summary>
    public bool IsValidPath(string value)
    {
        int index = SingleSelectedItemIndex();
        if (index < 0)
            return false;

        int programNo = ProgramNumbers.Parse(value);
        if (programNo < 0)
            throw new System.FormatException(Localizer.Translate(StringDecoder.GetString(1410056426), null));

        Rack.SetStateOrder(Rack.GetStateList()[index], programNo);
        return true;
    }

    protected override void OnFocusPresenceChanged()
    {
        base.OnFocusPresenceChanged();
    }

    public void ShowStateDialog(bool addToOriginalState, RackState specifiedOrigin)
    {
        if (Rack == null)
            return;

        // The new-state dialog starts from the window's remembered lock choice and saves the
        // user's choice back to it after confirmation.
        var dlg = new EditMappingDialog(true);
        dlg.SetAutoFlag(MainWindow2.Instance.LockNewStates);

        // Suggest name
        if (specifiedOrigin != null)
            dlg.SetName(UniqueNameGenerator.GenerateUniqueName(specifiedOrigin.GetName(), n => Rack.FindState(n) == null));
        // The program number is suggested by ProgramNumbers.NextIndex from every existing state's
        // number.
        dlg.SetNumber(ProgramNumbers.NextIndex(Rack.GetStateList().Select(x => x.GetBankedProgramNumber())));
        dlg.Confirmed = () =>
        {
            // Check it's unique
            RackState existing = Rack.FindState(dlg.GetName());
            // Unlike editing, any existing state with this name blocks creation, because the new
            // state has no name of its own yet.
            if (existing != null)
            {
                throw new InvalidOperationException(Localizer.Translate(StringDecoder.GetString(1409919272), null));
            }
        };
        if (!dlg.DoModal())
            return;

        MainWindow2.Instance.LockNewStates = dlg.GetAutoFlag();
        // The state returned by InsertState is then given the colour chosen in the dialog.
        Rack.InsertState(dlg.GetName(), dlg.GetNumber(), specifiedOrigin, dlg.GetEnabled(), dlg.GetAutoFlag()).SetColor(dlg.GetColor());
    }

    [Command("state.update")]
    void OnEditStateUpdate()
    {
        if (Rack == null)
            return;

        // With no current state there is nothing to capture, so a new state is created through the
        // dialog instead.
        if (Rack.GetCurrentState() == null)
        {
            HandleEditNewState();
        }
        else
        {
            Rack.GetCurrentState().Capture();
        }
    }

    [Command("state.new")]
    void HandleEditNewState()
    {
        ShowStateDialog(false, null);
    }

    private bool AreAllStatesLocked()
    {
        // All() is true on an empty sequence, so with nothing selected this reports every state as
        // locked.
        return GetSelectedStates().All(x => x.IsLocked());
    }

    private void LockStates(List<RackState> stateList, bool locked)
    {
        // An empty list returns before an undo group is opened, so nothing empty is pushed onto
        // the undo stack.
        if (stateList.Count == 0)
            return;
        // The description is built from a pattern with two parts: lock or unlock, and singular or
        // plural.
        string desc = string.Format(StringDecoder.GetString(1410058243),
            locked ? Localizer.Translate(StringDecoder.GetString(1409919535), null) : Localizer.Translate(StringDecoder.GetString(1409919516), null),
            stateList.Count == 1 ? Localizer.Translate(StringDecoder.GetString(1410044827), null) : Localizer.Translate(StringDecoder.GetString(1409924815), null));
        using (Rack.GetUndoStack().BeginGroup(desc))
        {
            foreach (var state in stateList)
            {
                Rack.SetStateSkipped(state, locked);
            }
        }
    }

    [Command("edit.locked")]
    void OnEditLock()
    {
        // All selected states become unlocked if they are all already locked, otherwise lock them all.
        var newLockState = !AreAllStatesLocked();

        var selectedStatesNeedingChange = GetSelectedStates().Where(o => o.IsLocked() != newLockState).ToList();
        LockStates(selectedStatesNeedingChange, newLockState);
    }

    [CommandState("edit.locked")]
    CommandState GetLockedState()
    {
        // Shows as checked when every selected state is locked, and also when nothing is selected.
        if (AreAllStatesLocked())
            return CommandState.Checked;
        return CommandState.Enabled;
    }

    RackDocument IStreamProvider.GetStream()
    {
        return Rack;
    }

    IAliasable IBlockSource.GetBlock()
    {
        if (Rack == null)
            return null;
        // The bindable object is chosen by one of two keys, depending on whether this rack is a
        // song.
        return ((IBindableObjectProvider)Rack).GetBindableObject(Rack.IsSong() ? StringDecoder.GetString(1410069293) : StringDecoder.GetString(1410072476));
    }

    [Command("state.lockAll")]
    void OnStateLockAll() => LockStates(Rack.GetStateList().ToList(), true);

    [Command("state.unlockAll")]
    void OnStateUnlockAll() => LockStates(Rack.GetStateList().ToList(), false);

    [Command("state.toggleLockAll")]
    void OnStateToggleLockAll()
    {
        if (Rack.GetStateList().Count > 0)
            LockStates(Rack.GetStateList().ToList(), !(Rack.GetCurrentState() ?? Rack.GetStateList()[0]).IsLocked());
    }

    [CommandState("state.lockAll")]
    [CommandState("state.unlockAll")]
    [CommandState("state.toggleLockAll")]
    CommandState GetLockRackState()
    {
        // Hidden when there is no rack or the rack has no states.
        if (Rack == null || Rack.GetStateList().Count == 0)
            return CommandState.Invisible;
        return CommandState.Enabled;
    }

    [CommandState("state.edit")]
    [CommandState("state.update")]
    [CommandState("state.delete")]
    CommandState GetStateEditState2()
    {
        // These commands act on the current state, not on the selection, so they are hidden when
        // nothing is current.
        if (Rack == null || Rack.GetCurrentState() == null)
            return CommandState.Invisible;
        return CommandState.Enabled;
    }

    [Command("state.edit")]
    void OnStateEdit2()
    {
        if (Rack == null || Rack.GetCurrentState() == null)
            return;

        EditState(Rack.GetCurrentState());
    }

    [CommandText("state.edit")]
    string GetStateEditText()
    {
        if (Rack == null || Rack.GetCurrentState() == null)
            return null;

        return string.Format(Localizer.Translate(StringDecoder.GetString(1409919540), null), Rack.GetCurrentState().GetName());
    }

    [CommandText("state.update")]
    string GetStateUpdateText()
    {
        if (Rack == null || Rack.GetCurrentState() == null)
            return null;

        return string.Format(Localizer.Translate(StringDecoder.GetString(1409982810), null), Rack.GetCurrentState().GetName());
    }

    [CommandText("state.delete")]
    string GetStateDeleteText()
    {
        if (Rack == null || Rack.GetCurrentState() == null)
            return null;

        return string.Format(Localizer.Translate(StringDecoder.GetString(1409919567), null), Rack.GetCurrentState().GetName());
    }

    [CommandText("state.locked")]
    string GetStateLockedText()
    {
        if (Rack == null || Rack.GetCurrentState() == null)
            return null;

        return string.Format(Localizer.Translate(StringDecoder.GetString(1409919587), null), Rack.GetCurrentState().GetName());
    }

    [Command("state.update")]
    void OnStateUpdate()
    {
        if (Rack == null || Rack.GetCurrentState() == null)
            return;

        Rack.GetCurrentState().Capture();
    }

    [Command("state.delete")]
    void OnStateDelete()
    {
        if (Rack == null || Rack.GetCurrentState() == null)
            return;

        // Goes through the same undo-grouped erase as deleting a selection, with a one-item list.
        ItemsChanged_DeleteItems(new List<RackState>() { Rack.GetCurrentState() });
    }

    [Command("state.locked")]
    void OnStateLockedAction()
    {
        // Flips the current state's lock directly, without an undo group of its own.
        if (Rack != null && Rack.GetCurrentState() != null)
            Rack.SetStateSkipped(Rack.GetCurrentState(), !Rack.GetCurrentState().IsLocked());
    }

    [CommandState("state.locked")]
    CommandState GetStateLockedState()
    {
        if (Rack == null || Rack.GetCurrentState() == null)
            return CommandState.Invisible;

        if (Rack.GetCurrentState().IsLocked())
            return CommandState.Checked;

        return CommandState.Enabled;
    }

    [Command("state.reset")]
    void OnStateReset()
    {
        if (Rack != null)
        {
            Rack.ReapplyCurrentState();
        }
    }

    [Command("state.allRacksSetReset")]
    [Command("state.allRacksClearReset")]
    void OnSetResetStates(string cmd)
    {
        // set is true only for the one command string it is compared with; the other command
        // passes false.
        bool set = cmd == StringDecoder.GetString(1410054706);

        Rack.SetEmbeddedRacksActive(set);
    }

    bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items)
    {
        if (Rack == null)
            return false;
        // A drag may start when at least one dragged row is a real state; the trailing row alone
        // cannot be moved.
        return items.Any(x => x < Rack.GetStateList().Count);
    }

    bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items, ref int destPos)
    {
        if (Rack == null)
            return false;
        // A drop on or past the trailing row is moved to Count, just after the last state. For
        // example, with 5 states, destPos 7 becomes 5.
        if (destPos >= Rack.GetStateList().Count)
            destPos = Rack.GetStateList().Count;
        return true;
    }

    void IVirtualListProviderWithMoveSupport.Move(IEnumerable<int> items, int insertPos)
    {
        // States are captured before any move, because each move shifts the indices of the rows
        // that follow.
        var movedItems = items.Where(x => x < Rack.GetStateList().Count).Select(x => Rack.GetStateList()[x]).ToList();

        // Create undo snapshot
        using (Rack.GetUndoStack().BeginGroup(Localizer.Translate(StringDecoder.GetString(1409919601), null)))
        {
            foreach (var item in movedItems)
            {
                var src = Rack.GetStateList().IndexOf(item);
                var dest = insertPos;
                // When moving downward, the source row's own removal shifts later rows up by one.
                // For example, row 0 dropped at insertPos 4 uses dest 3.
                if (dest > src)
                    dest--;

                Rack.SwapStates(src, dest);

                // Advance insert point
                if (src >= dest)
                    insertPos++;
            }
        }
    }

    void ShowPanelMenu()
    {
        // The list takes focus before the menu opens.
        StatesListView.TakeFocus(true);

        var menu = new Menu(null)
        {
            InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049823), null), StringDecoder.GetString(1410041472)),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409974753), null), StringDecoder.GetString(1410054433)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409974769), null), StringDecoder.GetString(1410054453)),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409974279), null), StringDecoder.GetString(1410041598)),
                new MenuSeparator(),
                new Menu(Rack is Song ? Localizer.Translate(StringDecoder.GetString(1409919655), null) : Localizer.Translate(StringDecoder.GetString(1409919623), null))
                {
                    InitItems = new MenuBase[]
                    {
                        new AutoScrollMenuItem(this, AutoScrollBehaviour.NearTop),
                        new AutoScrollMenuItem(this, AutoScrollBehaviour.NearMiddle),
                        new AutoScrollMenuItem(this, AutoScrollBehaviour.AwayFromEdges),
                        new AutoScrollMenuItem(this, AutoScrollBehaviour.Visible),
                    }
                },
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409919680), null), StringDecoder.GetString(1409919708))
            }
        };
        headerBar.GetDropdownButton().TrackPopupMenu(menu, Gravity.Bottom, PointerKind.Mouse);
    }

    public AutoScrollBehaviour GetBehaviour()
    {
        // Songs and ordinary racks keep separate auto-scroll settings on the main window.
        if (Rack is Song)
            return MainWindow2.Instance.AutoScrollSongParts;
        else
            return MainWindow2.Instance.AutoScrollRackStates;
    }

    public void SetBehaviour(AutoScrollBehaviour value)
    {
        if (Rack is Song)
            MainWindow2.Instance.AutoScrollSongParts = value;
        else
            MainWindow2.Instance.AutoScrollRackStates = value;

        // A new behaviour takes effect at once by scrolling to the current state, if there is one.
        if (Rack != null && Rack.GetCurrentState() != null)
            AutoScrollHelper.ApplyAutoScroll(GetBehaviour(), StatesListView, Rack.GetStateList().IndexOf(Rack.GetCurrentState()));
    }

    [Command("tools.printableStateList")]
    void OnPrintableStateList()
    {
        if (Rack == null)
            return;

        try
        {
            // Any failure from here on, including a missing template, lands in the catch block and
            // is shown to the user as an error box.
            var templateFile = AppHost.GetInstance().FindResourceFile(StringDecoder.GetString(1409919741));
            if (templateFile == null)
                throw new InvalidOperationException("Couldn't find state list template file");

            var rackForReport = new RackBaseShim(Rack);
            var report = new ScopeStack(TemplateParser.ParseFile(templateFile), rackForReport);

            // The report is written to the temp folder under the document's name with an .htm
            // extension. StreamWriter replaces any file already there with that name.
            var ff = Path.Combine(Path.GetTempPath(), Rack.GetDocumentName() + ".htm");
            using (var writer = new StreamWriter(ff))
            {
                report.Render(writer);
            }

            Platform.OpenFile(ff);
        }
        catch (Exception x)
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409920335), null), x);
        }
    }

    public void ScrollToState(RackState state)
    {
        // A state not in the list gives -1, and then only focus is taken.
        var index = Rack.GetStateList().IndexOf(state);
        if (index >= 0)
        {
            // This only scrolls and focuses; SelectMode.MoveOnly leaves the selection unchanged.
            StatesListView.MoveCurrentItem(index, SelectMode.MoveOnly, true, true);
        }

        StatesListView.TakeFocus(true);
    }

    /// <summary>
    /// Drops only indices past the last state, which means the trailing empty row.
    /// </summary>
    bool IsValidStateIndex(int i) => i < Rack.GetStateList().Count;

    /// <summary>
    /// One list row: the current-state button, the label, then reset, linked and lock markers. Rows
    /// are reused across indices, so Bind and ShowEmpty each set every marker again.
    /// </summary>
    private sealed class StateRowView : LinearLayout
    {
        TextView _label;
        Button _currentButton;
        Button _resetMarker;
        Button _linkedMarker;
        Button _lockMarker;
        /// <summary>
        /// Null for the trailing row. EditRequested, UpdateBackground and UpdateCurrentMarker all
        /// read it.
        /// </summary>
        RackState _state;

        public StateRowView()
            : base(Orientation.Horizontal)
        {
            ThemeClass = StringDecoder.GetString(1409979094);
            Gravity = Gravity.Left | Gravity.CenterVertical;

            InitSubViews = new View[] {
                _currentButton = new Button(string.Empty) {
                    ThemeClass = StringDecoder.GetString(1410052093),
                    Width = 24,
                    Height = AutoSize.FillParent,
                    TakesFocus = false,
                    Click = EditRequested,
                },

                _label = new TextView() {
                    ThemeClass = StringDecoder.GetString(1410007798),
                    Text = string.Empty,
                    Width = AutoSize.FillParent,
                    Height = AutoSize.WrapContent,
                    MinWidth = 0,
                    MaxLines = 1,
                },

                _resetMarker = new Button(string.Empty) {
                    ThemeClass = StringDecoder.GetString(1409921726),
                    Width = 20,
                    Height = AutoSize.FillParent,
                    TakesFocus = false,
                    StateChecked = true,
                    Visibility = Visibility.Gone,
                    TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409919316), null), Localizer.Translate(StringDecoder.GetString(1409919339), null)),
                },

                _linkedMarker = new Button(string.Empty) {
                    ThemeClass = StringDecoder.GetString(1409919404),
                    Width = 20,
                    Height = AutoSize.FillParent,
                    TakesFocus = false,
                    StateChecked = true,
                    Visibility = Visibility.Gone,
                    TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409919426), null), Localizer.Translate(StringDecoder.GetString(1409919447), null)),
                },

                _lockMarker = new Button(string.Empty) {
                    ThemeClass = StringDecoder.GetString(1409919483),
                    Width = 20,
                    Height = AutoSize.FillParent,
                    TakesFocus = false,
                    StateChecked = true,
                    TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409918985), null), Localizer.Translate(StringDecoder.GetString(1409918996), null)),
                },
            };
        }

        public void EditRequested()
        {
            // Finds the owning panel up the view tree. On the trailing row _state is null, so this
            // opens the new-state dialog.
            SuperviewOfType<StatePanel>().OnActivateState(_state);
        }

        protected override void OnRetireView()
        {
            // Cleared when the view is retired, so a reused row does not keep a state it no longer
            // shows.
            _state = null;
            base.OnRetireView();
        }

        public void Bind(RackState state, bool current)
        {
            string programNo = ProgramNumbers.Format(state.GetBankedProgramNumber());
            // The program-number part is wrapped in a pattern only when Format gives non-blank
            // text; otherwise it stays blank in the label.
            if (!string.IsNullOrWhiteSpace(programNo))
                programNo = string.Format(StringDecoder.GetString(1409934470), programNo);

            _state = state;
            _label.Text = string.Format(StringDecoder.GetString(1409919063), programNo, state.GetName());
            _label.StateInactive = false;
            // The linked marker is hidden here and set again by UpdateCurrentMarker, which runs
            // right after Bind.
            _linkedMarker.Visibility = Visibility.Gone;
            _lockMarker.Visibility = state.IsLocked() ? Visibility.Visible : Visibility.Gone;
            _resetMarker.Visibility = state.IsResetOnLoad() ? Visibility.Visible : Visibility.Gone;
            SetChecked(current);
        }

        public void UpdateCurrentMarker(bool shared)
        {
            // Shown only when the current state's id is shared and this row's state has that same
            // id. For example, two states sharing the current state's id both show it, while other
            // rows do not.
            _linkedMarker.Visibility = shared && _state.GetOwner().GetCurrentState() != null && _state.GetOwner().GetCurrentState().GetId() == _state.GetId() ? Visibility.Visible : Visibility.Gone;
        }

        public void SetLockVisible(bool visible)
        {
            _lockMarker.Visibility = visible ? Visibility.Visible : Visibility.Gone;
        }

        public void SetResetVisible(bool visible)
        {
            _resetMarker.Visibility = visible ? Visibility.Visible : Visibility.Gone;
        }

        public void ShowEmpty(bool isSong)
        {
            // Clearing _state before SetChecked makes UpdateBackground remove any colour left over
            // from an earlier state.
            _state = null;
            _label.Text = Localizer.Translate(StringDecoder.GetString(1409992953), null);
            SetChecked(false);
            _label.StateInactive = true;
            _lockMarker.Gone = true;
            _linkedMarker.Gone = true;
            _resetMarker.Gone = true;
        }

        public bool IsChecked()
        {
            return _currentButton.StateChecked;
        }

        public void SetChecked(bool value)
        {
            _label.StateChecked = value;
            _currentButton.StateChecked = value;
            // The background is refreshed together with the checked state, so a reused row never
            // shows another state's colour.
            UpdateBackground();
        }

        void UpdateBackground()
        {
            if (_state != null && _state.GetColor() != BasicColor.Auto)
            {
                // The fill is taken from fadedColors, indexed by the colour's enum value. Auto, or
                // no state at all, leaves no background.
                Background = ColorScheme.fadedColors[(int)_state.GetColor()];
                return;
            }
            Background = null;
        }

        protected override void OnBroadcast(object message)
        {
            // Only an int message equal to 1 triggers a redraw of the background.
            if (message is int code && code == 1)
                UpdateBackground();
        }

        protected override void OnTouch(Touch touch)
        {
            // A primary double tap acts like the current button. The touch is still passed to the
            // base class afterwards.
            if (touch.IsPrimary && touch.State == TouchState.Down && touch.TapCount == 2)
                EditRequested();
            base.OnTouch(touch);
        }
    }

    private class ThemeData
    {
        /// <summary>
        /// Drawn over selected rows; OnLoadTheme sets it.
        /// </summary>
        public IDrawable Selection;
    }
}

namespace Cantabile.ReportingShims
{
    /// <summary>
    /// The rack a printable report is made from, as the report template's root object. What the
    /// template reads of it is not shown by any caller, so it holds only the rack.
    /// </summary>
    internal sealed class RackBaseShim
    {
        readonly RackDocument _rack;

        public RackBaseShim(RackDocument rack)
        {
            // Stored for the report's lifetime; the rack passed in is not checked for null.
            _rack = rack;
        }
    }

    /// <summary>
    /// The set list a printable set list is made from, as the template's root object; like
    /// RackBaseShim it holds only the set list, as no caller shows what the template reads.
    /// </summary>
    internal sealed class SetListShim
    {
        readonly Playlist _setList;

        public SetListShim(Playlist setList)
        {
            // Stored for the report's lifetime; the set list passed in is not checked for null.
            _setList = setList;
        }
    }
}
