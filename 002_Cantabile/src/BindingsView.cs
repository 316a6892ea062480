/*
 * Shows a document's binding groups as a grouped virtual list in which each group is a header row
 * followed by its bindings and a footer row, with one extra section after all groups. SetDocument
 * attaches the view to the document's binding manager and undo stack, and the manager's change
 * events are passed on as incremental list edits such as InsertGroup or RemoveChild. Undo history
 * changes wrap those edits in StartUpdates/EndUpdates. Edit commands reach the view through a
 * CommandDispatcher, are enabled by the CommandState methods, and act on selected list keys mapped
 * back to groups and bindings. Copy writes a JSON ClipboardPayload; paste and duplicate both
 * insert through InsertClip inside one undo group, and drag reordering goes through
 * IVirtualListProviderWithMoveSupport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;

public sealed class BindingsView : GroupedVirtualList, IProvideCommandTarget, IVirtualListProviderWithMoveSupport, IRackAware
{
    /// <summary>
    /// Builds the list with the five fixed columns, sets a 30-unit height for every row, prepares
    /// the command dispatcher and the footer spacer, and binds to the document last so the list and
    /// the selection handler are ready before the first Rebuild.
    /// </summary>
    public BindingsView(RackDocument main) : base(GetColumns())
    {
        Id = "{DDAA7D75-A0EF-4FDF-9FF2-848187EBDFCD}";
        Name = Localizer.Translate(Strings.BindingSet_Title, null);

        (GetVirtualList().ListLayout as VirtualListVerticalLayout).FixedItemHeight = 30;

        _commands = new CommandDispatcher(this);
        GetSpacer().SetMessage(Localizer.Translate(Strings.BindingSet_Footnote, null));
        GetSpacer().SetMask(2);
        GetSpacer().SetUrl(StringDecoder.GetString(1410044759));

        // Selection changes only matter when exactly one binding is selected; see
        // OnSelectionChanged.
        GetVirtualList().SelectionChanged += OnSelectionChanged;

        SetDocument(main);
    }

    protected override void OnRetireView()
    {
        // Setting the document to null removes every manager and undo-stack handler, so a retired
        // view gets no more document events, and then rebuilds the list empty.
        SetDocument(null);
    }

    #region ICommandTarget
    CommandDispatcher _commands;

    /// <summary>
    /// Every path gets the same dispatcher, which was created over this view in the constructor.
    /// </summary>
    ICommandTarget IProvideCommandTarget.GetCommandTarget(string path)
    {
        return _commands;
    }

    public void AddBinding()
    {
        // Passes a null group and index -1 to the manager; the new row appears through the
        // clip-added handler, not through this method.
        GetDocument().GetBindingManager().InsertClip(null, -1, new BindingSlot());
    }

    public void RefreshFromServer()
    {
        // Opens LearnBindingDialog for the current document with no extra arguments; nothing in
        // the view changes directly.
        LearnBindingDialog.Show(GetDocument(), null, null);
    }

    #endregion

    #region Binding
    RackDocument Main;
    /// <summary>
    /// Cached binding manager of the attached document; it is null whenever no document is set, and
    /// the list-provider methods check it before use.
    /// </summary>
    TrackCollection _bindingGroups;

    public RackDocument GetDocument()
    {
        return Main;
    }

    /// <summary>
    /// Old handlers are removed before new ones are added, so events from a previous document never
    /// reach the view, and setting the same document again does not register its handlers twice.
    /// Rebuild runs after hooking, and the first row becomes current only when a document is
    /// attached.
    /// </summary>
    public void SetDocument(RackDocument value)
    {
        if (Main != null)
        {
            Main.GetUndoStack().ChangingHistory.RemoveAction(OnStartUpdate);
            Main.GetUndoStack().ChangedHistory.RemoveAction(OnEndUpdate);

            Main = null;
        }

        if (_bindingGroups != null)
        {
            // Unhook events
            _bindingGroups.RemoveClipAddedHandler(_BindingGroups_BindingAdded);
            _bindingGroups.RemoveClipRemovedHandler(_BindingGroups_BindingRemoved);
            _bindingGroups.RemoveClipMovedHandler(_BindingGroups_BindingMoved);
            _bindingGroups.RemoveItemAddedHandler(_BindingGroups_ItemInserted);
            _bindingGroups.RemoveItemRemovedHandler(_BindingGroups_ItemRemoving);
            _bindingGroups.RemoveItemMovedHandler(_BindingGroups_ItemMoved);
            _bindingGroups.RemoveChannelStateHandler(_BindingGroups_ItemCheckStateChanged);

            _bindingGroups = null;
        }

        Main = value;

        if (Main!=null)
        {
            _bindingGroups = Main.GetBindingManager();

            // ChangingHistory starts batching list updates and ChangedHistory ends the batch, so
            // the many manager events raised by one undo or redo are applied to the list as a
            // single update.
            Main.GetUndoStack().ChangingHistory.AddAction(OnStartUpdate, 0);
            Main.GetUndoStack().ChangedHistory.AddAction(OnEndUpdate, 0);
        }

        if (_bindingGroups!=null)
        {
            // Hook events
            _bindingGroups.AddClipAddedHandler(_BindingGroups_BindingAdded);
            _bindingGroups.AddClipRemovedHandler(_BindingGroups_BindingRemoved);
            _bindingGroups.AddClipMovedHandler(_BindingGroups_BindingMoved);
            _bindingGroups.AddItemAddedHandler(_BindingGroups_ItemInserted);
            _bindingGroups.AddItemRemovedHandler(_BindingGroups_ItemRemoving);
            _bindingGroups.AddItemMovedHandler(_BindingGroups_ItemMoved);
            _bindingGroups.AddChannelStateHandler(_BindingGroups_ItemCheckStateChanged);
        }

        Rebuild();

        if (Main!=null)
        {
            // Makes row 0 current with a single selection; this is skipped when detaching.
            GetVirtualList().MoveCurrentItem(0, SelectMode.Single, true, true);
        }
    }

    private void OnStartUpdate()
    {
        GetVirtualList().StartUpdates();
    }

    private void OnEndUpdate()
    {
        GetVirtualList().EndUpdates();
        // Ends the batch opened by OnStartUpdate, then brings the selection in line with the
        // finished update.
        GetVirtualList().UpdateSelectionToLastUpdate();
    }

    /// <summary>
    /// Only a check selects anything: the group at that index is selected once the update ends, and
    /// an uncheck is ignored.
    /// </summary>
    private void _BindingGroups_ItemCheckStateChanged(int index, bool isChecked)
    {
        if (isChecked)
        {
            SelectGroupAfterUpdate(index);
        }
    }

    private void _BindingGroups_ItemMoved(TrackCollection collection, int fromIndex, int toIndex)
    {
        MoveGroup(fromIndex, toIndex);
    }

    private void _BindingGroups_ItemRemoving(TrackCollection collection, int index, ConfigurableNode group)
    {
        RemoveGroup(index);
    }


    private void _BindingGroups_ItemInserted(TrackCollection collection, int index, ConfigurableNode group)
    {
        InsertGroup(index);
    }

    /// <summary>
    /// The manager reports the group object, so its position among the tracks is looked up to give
    /// InsertChild its group index; the other binding handlers below do the same.
    /// </summary>
    void _BindingGroups_BindingAdded(TrackCollection collection, ConfigurableNode bindingGroup, int item, BindingSlot binding)
    {
        var groupIndex = collection.GetTracks().IndexOf(bindingGroup);
        InsertChild(groupIndex, item);
    }

    void _BindingGroups_BindingRemoved(TrackCollection collection, ConfigurableNode bindingGroup, int item, BindingSlot binding)
    {
        var groupIndex = collection.GetTracks().IndexOf(bindingGroup);
        RemoveChild(groupIndex, item);
    }

    void _BindingGroups_BindingMoved(TrackCollection collection, ConfigurableNode bindingGroup, int fromIndex, int toIndex)
    {
        var groupIndex = collection.GetTracks().IndexOf(bindingGroup);
        MoveChild(groupIndex, fromIndex, toIndex);
    }
    #endregion

    #region Column Layout
    /// <summary>
    /// Column widths are saved and restored by column key, the same keys that GetColumns defines,
    /// so stored widths return to matching columns.
    /// </summary>
    [Json("columnLayout")]
    public Dictionary<string, double> ColumnLayout
    {
        get { return GetColumnHeaders().ColumnWidthsByKey; }
        set { GetColumnHeaders().ColumnWidthsByKey = value; }
    }

    static Column[] GetColumns()
    {
        return new Column[]
        {
            new Column
            {
                // The "set" column is fixed at 166 wide and cannot be resized; the other four can.
                Key = "set",
                Title = Localizer.Translate(Strings.BindingSet_SelectColumn_Title, null),
                Width = 166,
                Resizeable = false,
            },
            new Column
            {
                Key = "source",
                Title = Localizer.Translate(Strings.General_Source, null),
                Width = 200,
            },
            new Column
            {
                Key = "converter",
                Title = Localizer.Translate(Strings.General_Converter, null),
                Width = 200,
            },
            new Column
            {
                Key = "target",
                Title = Localizer.Translate(Strings.General_Target, null),
                Width = 200,
            },
            new Column
            {
                Key = "enabled",
                Title = Localizer.Translate(Strings.BindingSet_Enabled_Column_Title, null),
                Width = 300,
            },
        };
    }


    /// <summary>
    /// The group's expanded flag doubles as its checked state: nothing happens when it already
    /// matches, otherwise the flag is flipped and only that group's expansion is refreshed at its
    /// current index.
    /// </summary>
    public void SetGroupChecked(ConfigurableNode group, bool selected)
    {
        if (group.IsExpanded() == selected)
            return;

        group.SetExpanded(selected);
        RefreshExpansion(_bindingGroups.GetTracks().IndexOf(group));
    }
    #endregion

    #region IListProvider implementation
    /// <summary>
    /// One entry per group plus one trailing section: with 3 groups this returns 4, and index 3 is
    /// the extra section that CreateGroupView builds.
    /// </summary>
    public override int GetItemCount()
    {
        if (_bindingGroups == null)
            return 0;

        return _bindingGroups.GetTracks().Count + 1;
    }

    /// <summary>
    /// Each real group shows its bindings plus a footer row: a group with 2 bindings has 3
    /// children, child 2 being the footer. The trailing section has none.
    /// </summary>
    public override int GetChildCount(int groupIndex)
    {
        if (_bindingGroups == null)
            return 0;

        // Check if it's the footer
        if (groupIndex >= _bindingGroups.GetTracks().Count)
            return 0;

        // Common case
        return _bindingGroups.GetTracks()[groupIndex].GetItemCount() + 1;
    }

    /// <summary>
    /// A group index equal to the group count is the trailing section; any lower index is a real
    /// group bound to its header view.
    /// </summary>
    public override ThemedControl CreateGroupView(int groupIndex)
    {
        if (groupIndex >= _bindingGroups.GetTracks().Count)
        {
            return GetVirtualList().CreateReusableView<SelectionMenuSection>();
        }

        else
        {
            var v = GetVirtualList().CreateReusableView<MainPanel>();
            v.Bind(_bindingGroups.GetTracks()[groupIndex]);
            return v;
        }
    }

    /// <summary>
    /// An item index equal to the group's binding count is the footer row, which is bound to the
    /// group itself rather than to a binding.
    /// </summary>
    public override ThemedControl CreateChildView(int groupIndex, int itemIndex)
    {
        var group = _bindingGroups.GetTracks()[groupIndex];

        if (itemIndex >= group.GetItemCount())
        {
            var fv = GetVirtualList().CreateReusableView<LoopMenuButtonView>();
            fv.SetSourceItem(group);
            return fv;
        }
        else
        {
            var v = GetVirtualList().CreateReusableView<TrackActionsView>();
            v.Bind(group[itemIndex]);
            return v;
        }
    }

    /// <summary>
    /// The trailing section and a detached view always report collapsed.
    /// </summary>
    public override bool IsExpanded(int groupIndex)
    {
        if (_bindingGroups == null || groupIndex >= _bindingGroups.GetTracks().Count)
            return false;

        return _bindingGroups.GetTracks()[groupIndex].IsExpanded();
    }

    public override void SetExpanded(int groupIndex, bool selected)
    {
        _bindingGroups.GetTracks()[groupIndex].SetExpanded(selected);
    }

    /// <summary>
    /// Starts at 5; GetCount returns it and SetCount stores whatever it is given.
    /// </summary>
    int _itemHeight = 5;
    public override int GetCount()
    {
        return _itemHeight;
    }

    public override void SetCount(int height)
    {
        _itemHeight = height;
    }
    #endregion

    #region Cut/Copy/Paste/Delete

    /// <summary>
    /// Format name used both when writing the clipboard and when querying or reading it.
    /// </summary>
    static readonly string _cliptype = StringDecoder.GetString(1410044855);

    /// <summary>
    /// Copy and duplicate are enabled whenever the selection resolves to at least one group or
    /// binding; footer rows alone do not count.
    /// </summary>
    [CommandState("edit.copy")]
    [CommandState("edit.duplicate")]
    CommandState Validate_EditCopyDuplicate()
    {
        if (!GetSelectedItems().Any())
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    [CommandState("edit.cut")]
    CommandState Validate_EditCut()
    {
        if (!GetSelectedItems().Any())
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    /// <summary>
    /// Only checks that the format is present; the data is not parsed until Paste runs.
    /// </summary>
    [CommandState("edit.paste")]
    CommandState Validate_EditPaste()
    {
        if (!CanPasteFromClipboard())
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    [CommandState("edit.delete")]
    [CommandState("edit.deleteKeepConnections")]
    CommandState Validate_EditDelete()
    {
        if (!GetSelectedItems().Any())
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    /// <summary>
    /// Move up and down are validated by running Move with canMove true, which checks the move
    /// without performing it.
    /// </summary>
    [CommandState("edit.moveUp")]
    CommandState Validate_EditMoveUp()
    {
        if (!CanMove(-1))
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    [CommandState("edit.moveDown")]
    CommandState Validate_EditMoveDown()
    {
        if (!CanMove(+1))
            return CommandState.Disabled;

        return CommandState.Enabled;
    }



    /// <summary>
    /// Cut passes true to DeleteSelection, which then deletes GetSelectedGroupsOrBindings instead
    /// of the top-level selection.
    /// </summary>
    [Command("edit.cut")]
    void Cut()
    {
        Copy();
        DeleteSelection(true);
    }

    /// <summary>
    /// Maps a list key to its object: item -1 is the group header and gives the group, the footer
    /// row and the trailing section give null. For a group 0 with two bindings, (0,-1) gives the
    /// group, (0,1) the second binding and (0,2) null.
    /// </summary>
    public object GetCellValue(int groupIndex, int itemIndex)
    {
        if (groupIndex >= _bindingGroups.GetTracks().Count)
            return null;

        var group = _bindingGroups.GetTracks()[groupIndex];
        if (itemIndex == -1)
            return group;

        if (itemIndex == group.GetItemCount())
            return null;

        return group[itemIndex];
    }

    /// <summary>
    /// Returns all the items (either group or bindings) in the current selection
    /// </summary>
    public IEnumerable<object> GetSelectedItems()
    {
        // Lazy query over the current selected keys; nulls are dropped and Distinct leaves each
        // object once. Every call re-reads the selection.
        return GetSelectedKeys().Select((x) => GetCellValue(x.Key, x.Value)).Where(x => x != null).Distinct();
    }

    /// <summary>
    /// Returns the selected items, leaving out bindings whose group
    /// is also selected.
    /// </summary>
    public IEnumerable<object> GetTopLevelSelection()
    {
        // Selecting group A and a binding inside A yields just A, while a selected binding in an
        // unselected group B is kept.
        var groups = new HashSet<ConfigurableNode>(GetSelectedItems().OfType<ConfigurableNode>());
        return GetSelectedItems().Where(x => (!(x is BindingSlot b) || !groups.Contains(b.GetOwner())));
    }

    /// <summary>
    /// Returns all selected groups, or if no group is selected,
    /// all selected bindings
    /// </summary>
    public IEnumerable<object> GetSelectedGroupsOrBindings()
    {
        // If any group is selected, selected bindings are ignored entirely.
        var groups = GetSelectedItems().OfType<ConfigurableNode>();
        if (groups.Any())
            return groups;

        return GetSelectedItems().OfType<BindingSlot>();
    }

    /// <summary>
    /// Returns null for an empty selection and for more than one distinct item.
    /// </summary>
    public object GetSingleSelectedItem()
    {
        var all = GetSelectedItems();
        if (all.Count() != 1)
            return null;

        return all.First();
    }

    public bool CanPasteFromClipboard()
    {
        return DataBundle.QueryClipboardFormat(_cliptype);
    }


    /// <summary>
    /// GetClip fills only one of BindingGroups and Bindings and sets the other to null; InstanceId
    /// records the document instance the clip was copied from.
    /// </summary>
    class ClipboardPayload
    {
        [Json("groups")]
        public List<GroupEntry> BindingGroups;

        [Json("bindings")]
        public List<BindingSlot> Bindings;

        [Json("instanceId")]
        public string InstanceId;

        /// <summary>
        /// Drops stored per-state values whose state ids are not in the given set. This covers each
        /// group, the bindings in each group, and the loose bindings.
        /// </summary>
        public void RemapIds(HashSet<long> guids)
        {
            // The null-conditional calls let this run on payloads that hold only groups or only
            // bindings.
            BindingGroups?.ForEach(x =>
            {
                ((ISourceBundle)x.source).GetSequence().ReplaceAll(guids);
                x.Bindings?.ForEach(y => ((ISourceBundle)y).GetSequence().ReplaceAll(guids));
            });
            Bindings?.ForEach(y => ((ISourceBundle)y).GetSequence().ReplaceAll(guids));
        }
    }

    /// <summary>
    /// Stores a group and its bindings as separate JSON fields; the constructor copies the group's
    /// current bindings into a list.
    /// </summary>
    class GroupEntry
    {
        public GroupEntry(ConfigurableNode source)
        {
            this.source = source;
            Bindings = source.GetItems().ToList();
        }

        /// <summary>
        /// Leaves source and Bindings null until they are filled from the JSON fields.
        /// </summary>
        public GroupEntry()
        {
        }

        [Json("bindingGroup")]
        public ConfigurableNode source;

        [Json("bindings")]
        public List<BindingSlot> Bindings;

        /// <summary>
        /// Adds the stored bindings back into the same source node and returns that node, so each
        /// entry should be materialized only once.
        /// </summary>
        public ConfigurableNode Materialize()
        {
            foreach (var i in Bindings)
            {
                source.AddItem(i);
            }

            return source;
        }
    }

    /// <summary>
    /// Uses the top-level selection so bindings inside a selected group are not copied a second
    /// time as loose bindings.
    /// </summary>
    ClipboardPayload GetClip()
    {
        var selectedItems = GetTopLevelSelection().ToList();

        ClipboardPayload copy = new ClipboardPayload()
        {
            BindingGroups = selectedItems.OfType<ConfigurableNode>().Select(x => new GroupEntry(x)).ToList(),
            Bindings = selectedItems.OfType<BindingSlot>().ToList(),
            InstanceId = Main.GetInstanceId(),
        };

        // When any group is present the loose bindings are dropped: selecting group A plus a
        // binding in another group B copies only A.
        if (copy.BindingGroups.Any())
            copy.Bindings = null;
        else
            copy.BindingGroups = null;

        return copy;
    }

    void InsertClip(ClipboardPayload clip, bool updateExisting)
    {
        // Rebuild the groups and reset their ids
        var groups = clip.BindingGroups?.Select(x => x.Materialize()).ToList();
        // Ids are set to 0 on each group, on every binding inside those groups and on the loose
        // bindings, so inserted copies do not keep the ids of the items they came from.
        groups?.ForEach(x => x.UniqueId = 0);
        if (groups != null)
            EnumerableExtensions2.ForEachItem(groups.SelectMany(x => x.GetItems()), x => x.uniqueId = 0);
        clip.Bindings?.ForEach(x => x.uniqueId = 0);

        // Cleanup guids
        if (clip.InstanceId != Main.GetInstanceId())
            clip.RemapIds(new HashSet<long>());
        else
            clip.RemapIds(Main.GetStateIds());

        // Add binding groups
        if (groups != null)
        {
            int start;
            if (updateExisting)
            {
                // Duplicate path: groups go after the highest selected group key. Selected rows in
                // groups 1 and 3 give start 4, which is then clamped to the range 0 to the group
                // count.
                start = GetSelectedKeys().Max(x => x.Key) + 1;
                if (start < 0)
                    start = 0;
                else if (start > _bindingGroups.GetTracks().Count)
                    start = _bindingGroups.GetTracks().Count;
            }
            else
            {
                // Paste path: groups go in at the current entry's group, pushing it down; with no
                // current entry (-1) they are appended.
                start = GetCurrentEntryKey().Key;
                if (start == -1)
                    start = _bindingGroups.GetTracks().Count;
            }
            for (int i = 0; i < groups.Count; i++)
            {
                _bindingGroups.InsertTrack(start + i, groups[i]);
            }
        }

        // Add bindings
        if (clip.Bindings != null)
        {
            ConfigurableNode group = null;
            int index = -1;

            // Duplicate with selected child rows: bindings go right after the last selected child,
            // ordered by group then index. Selected keys (0,2) and (1,0) give group 1, index 1.
            if (updateExisting && GetSelectedChildKeys().Any())
            {
                var sel = GetSelectedChildKeys().OrderByDescending(x => x.Key).ThenByDescending(x => x.Value).First();
                group = _bindingGroups.GetTracks()[sel.Key];
                index = sel.Value + 1;
            }
            else
            {
                // Otherwise the current entry's group is used; a header (-1) or footer index is
                // changed to the end of the group. With no group under the current entry, bindings
                // are appended to the default group.
                if (GetCurrentEntryKey().Key >= 0 && GetCurrentEntryKey().Key < _bindingGroups.GetTracks().Count)
                {
                    group = _bindingGroups.GetTracks()[GetCurrentEntryKey().Key];
                    index = GetCurrentEntryKey().Value;
                    if (index < 0 || index >= group.GetItemCount())
                        index = group.GetItemCount();
                }
                else
                {
                    group = _bindingGroups.GetOrCreateDefaultTrack();
                    index = group.GetItemCount();
                }
            }

            // Consecutive indexes keep the clip's order within the target group.
            for (int i = 0; i < clip.Bindings.Count; i++)
            {
                _bindingGroups.InsertClip(group, index + i, clip.Bindings[i]);
            }
        }
    }

    [Command("edit.copy")]
    void Copy()
    {
        DataBundle data = new DataBundle();
        // The clip is written as JSON text under the custom format, which is what Paste reads and
        // CanPasteFromClipboard checks.
        data.Add(_cliptype, Json.Format(GetClip(), JsonOptions.None));
        data.SetClipboard();
    }

    /// <summary>
    /// Builds the clip from the selection and clones it before InsertClip, which rewrites ids and
    /// adds bindings into groups, all inside one undo group; focus then returns to the main window.
    /// </summary>
    [Command("edit.duplicate")]
    void Duplicate()
    {
        // Generate a clip
        var clip = Json.Clone(GetClip());

        // Do undo unit
        _bindingGroups.GetCommandQueue().BeginGroup(Localizer.Translate(Strings.Undo_Duplicate, null));

        // Paste it
        InsertClip(clip, true);

        // Closes the undo group, so the whole duplicate undoes in one step.
        _bindingGroups.GetCommandQueue().EndGroup();

        // Focus editor
        MainWindow2.Instance.Activate();
    }

    [Command("edit.paste")]
    void Paste()
    {
        // Returns without any change when the format is absent or the text parses to null.
        var data = DataBundle.FromClipboard();
        if (data.QueryFormat(_cliptype))
        {
            var clip = Json.Parse<ClipboardPayload>(data.GetData<string>(_cliptype), JsonOptions.None);
            if (clip==null)
            {
                return;
            }

            // Every group and binding inserted by one paste forms a single undo step.
            _bindingGroups.GetCommandQueue().BeginGroup(Localizer.Translate(Strings.Undo_Paste, null));
            InsertClip(clip, false);
            _bindingGroups.GetCommandQueue().EndGroup();

            // Focus editor
            MainWindow2.Instance.Activate();
        }
    }

    [Command("edit.delete")]
    [Command("edit.deleteKeepConnections")]
    void Delete()
    {
        DeleteSelection(false);
    }

    /// <summary>
    /// All removals happen inside one undo group that the using block closes. The lazy selection is
    /// turned into a list with ToList before anything is removed, because removal changes the list
    /// keys the queries read.
    /// </summary>
    void DeleteSelection(bool onlyBindings)
    {
        using (Main.GetUndoStack().BeginGroup(Localizer.Translate(Strings.Undo_Delete, null)))
        {
            List<object> items;
            // With onlyBindings true, selected groups win and any selected bindings are ignored;
            // otherwise bindings inside selected groups are left to be removed with their group.
            if (onlyBindings)
                items = GetSelectedGroupsOrBindings().ToList();
            else
                items = GetTopLevelSelection().ToList();

            foreach (var item in items)
            {
                if (item is ConfigurableNode)
                {
                    _bindingGroups.RemoveTrack((ConfigurableNode)item);
                }
                else
                {
                    _bindingGroups.RemoveClip((BindingSlot)item);
                }
            }
        }
    }

    /// <summary>
    /// When canMove is true nothing changes and the result only says whether a move is possible;
    /// when it is false the move is also performed. It works on a single selected item only: a
    /// group swaps with its neighbour, and a binding moves within its group or crosses into the
    /// neighbouring group.
    /// </summary>
    bool Move(int direction, bool canMove)
    {
        var sel = GetSingleSelectedItem();
        if (sel == null)
            return false;

        switch (sel)
        {
            case ConfigurableNode g:
                {
                    var current = _bindingGroups.GetTracks().IndexOf(g);
                    var index = current + direction;
                    if (index < 0 || index >= _bindingGroups.GetTracks().Count)
                        return false;

                    if (!canMove)
                        _bindingGroups.MoveTrack(current, current + direction);

                    return true;
                }

            case BindingSlot b:
                {
                    // A binding at index 0 of group 2 moving up gives index -1, so it goes into
                    // group 1 at position -1. The last binding (index 2 of 3) moving down gives
                    // index 3, outside the group, so it goes to position 0 of the next group if
                    // there is one.
                    var current = b.GetOwner().IndexOfItem(b);
                    var index = current + direction;
                    var groups = b.GetRack().GetTracks();
                    var group = groups.IndexOf(b.GetOwner());

                    // Move in same group
                    if (index >= 0 && index < b.GetOwner().GetItemCount())
                    {
                        if (!canMove)
                            b.GetRack().MoveClip(b.GetOwner(), current, current + direction);

                        return true;
                    }

                    // Move to prev group
                    else if (index < 0 && group > 0)
                    {
                        if (!canMove)
                            b.GetRack().MoveClips(Enumerable.Repeat(b, 1), groups[group - 1], -1);

                        return true;
                    }

                    // Move to next group
                    else if (index > 0 && (group + 1) < groups.Count)
                    {
                        if (!canMove)
                            b.GetRack().MoveClips(Enumerable.Repeat(b, 1), groups[group + 1], 0);

                        return true;
                    }

                    // A binding at either edge of the first or last group has nowhere to go, so
                    // this falls through to false.
                    break;
                }
        }


        return false;
    }

    bool CanMove(int direction)
    {
        return Move(direction, true);
    }

    [Command("edit.moveUp")]
    void MoveUp()
    {
        Move(-1, false);
    }

    [Command("edit.moveDown")]
    void MoveDown()
    {
        Move(+1, false);
    }
    #endregion

    /// <summary>
    /// Builds the edit and colour items for the selection; further items are added only when
    /// bindings are selected.
    /// </summary>
    protected override void OnContextMenu(PointerKind pointerKind, View v, Vector? location)
    {
        var menu = new Menu()
        {
            InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Translate(Strings.Menu_Cut, null), Cantabile.EditCommands.Cut),
                new MenuItem(Localizer.Translate(Strings.Menu_Copy, null), Cantabile.EditCommands.Copy),
                new MenuItem(Localizer.Translate(Strings.Menu_Duplicate, null), Cantabile.EditCommands.Duplicate),
                new MenuItem(Localizer.Translate(Strings.Menu_Paste, null), Cantabile.EditCommands.Paste),
                new MenuItem(Localizer.Translate(Strings.Menu_Delete, null), Cantabile.EditCommands.Delete),
                new MenuSeparator(),
                new ColorMenu(new ColorGroup(GetSelectedItems().OfType<IColored>()), null, false, null),
            },
        };

        // The move-to menu appears only when the selection includes bindings.
        var selectedBindings = GetSelectedItems().OfType<BindingSlot>().ToList();
        if (selectedBindings.Count > 0)
        {
            menu.Items.Add(new MenuSeparator());
            menu.Items.Add(new MoveItemsMenu(_bindingGroups, selectedBindings));
        }


        // Binding editor menu items
        if (selectedBindings.Count==1)
        {
            // With exactly one binding selected, an editor item and a colour menu for that binding
            // are added at the top, above the general items.
            var binding = selectedBindings[0];

            ListExtensions.InsertItems(menu.Items, 0, new MenuBase[]
            {
                new MenuItem(Localizer.Translate(Strings.BindingSet_GroupEditor_Title, null), null) { Clicked = (mi) => { RackStatusDialog.Show(binding, ActivationMode.Default); } },
                new MenuSeparator(),
                new ColorMenu(binding, null, false, null),
                new MenuSeparator(),
            });
        }

        
        // When the menu has no pointer location (for example from the keyboard), it opens at x
        // 120, level with the centre of the current row; with no current row it falls back to
        // (5,5).
        if (!location.HasValue && GetVirtualList().CurrentItem != -1)
        {
            var r = GetVirtualList().GetItemRect(GetVirtualList().CurrentItem);
            location= new Vector(120, GetVirtualList().ConvertCoordsTo(this, r.Center).Y);
        }


        // Show popup
        TrackPopupMenu(menu, location ?? new Vector(5, 5), pointerKind);
    }

    /// <summary>
    /// Returns the groups and bindings shown at the given list indicies
    /// </summary>
    IEnumerable<object> GetItemsAtIndicies(IEnumerable<int> indicies)
    {
        // A detached view yields nothing.
        if (Main == null)
            yield break;

        foreach (var index in indicies)
        {
            // Rows that do not map to an entry, or that belong to the trailing section, are
            // skipped, as are footer rows below.
            if (!TryGetEntryIndices(index, out int groupIndex, out int itemIndex) || groupIndex >= _bindingGroups.GetTracks().Count)
                continue;

            var group = _bindingGroups.GetTracks()[groupIndex];
            if (itemIndex < 0)
            {
                yield return group;
                continue;
            }

            if (itemIndex >= group.GetItemCount())
                continue;

            yield return group[itemIndex];
        }
    }

    /// <summary>
    /// Returns the groups at the given list indicies, or if there
    /// are none, the bindings at those indicies
    /// </summary>
    IEnumerable<object> GetSelectionGroup(IEnumerable<int> indicies)
    {
        var group = GetItemsAtIndicies(indicies).OfType<ConfigurableNode>();
        if (group.Any())
            return group;

        return GetItemsAtIndicies(indicies).OfType<BindingSlot>();
    }

    bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> indicies)
    {
        // If a pointer lock was held and gets released, the drag is refused.
        if (MainWindow2.Instance.TryReleasePointerLock())
            return false;

        return GetSelectionGroup(indicies).Any();
    }

    /// <summary>
    /// Adjusts newPos to the row where the drop will land. Groups snap to a header row; bindings
    /// snap to a binding row or to the front of a group.
    /// </summary>
    bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> indicies, ref int newPos)
    {
        if (MainWindow2.Instance.TryReleasePointerLock())
            return false;

        var selected = GetSelectionGroup(indicies).FirstOrDefault();
        if (selected is ConfigurableNode)
        {
            // A drop past the rows maps to group count, the trailing section header, so groups can
            // be dropped after the last group; a non-positive unmapped position is refused.
            if (!TryGetEntryIndices(newPos, out int groupIndex, out _))
            {
                if (newPos > 0)
                    groupIndex = _bindingGroups.GetTracks().Count;
                else
                    return false;
            }

            if (groupIndex < 0)
                groupIndex = 0;
            if (groupIndex >= _bindingGroups.GetTracks().Count)
                groupIndex = _bindingGroups.GetTracks().Count;

            newPos = GetChildListIndex(groupIndex, -1);
            return true;
        }

        else if (selected is BindingSlot)
        {
            // For bindings, a drop past the end goes to the end of the last group.
            if (!TryGetEntryIndices(newPos, out int groupIndex, out int bindingIndex))
                return false;

            if (groupIndex < 0)
                groupIndex = _bindingGroups.GetTracks().Count-1;
            if (groupIndex >= _bindingGroups.GetTracks().Count)
            {
                groupIndex = _bindingGroups.GetTracks().Count - 1;
                bindingIndex = _bindingGroups.GetTracks()[groupIndex].GetItemCount();
            }

            var group = _bindingGroups.GetTracks()[groupIndex];
            // Dropping on a group header goes before the group's first binding when it is
            // expanded, or to the row right after the header when it is collapsed.
            if (bindingIndex < 0)
            {
                if (group.IsExpanded())
                    newPos = GetChildListIndex(groupIndex, 0);                    // Move to front of group
                else
                    newPos = GetChildListIndex(groupIndex, -1) + 1;   // Move to front of next group
                return true;
            }

            newPos = GetChildListIndex(groupIndex, bindingIndex);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Selected groups are moved one by one, starting at the drop group and stepping forward so
    /// they stay together in selection order.
    /// </summary>
    void IVirtualListProviderWithMoveSupport.Move(IEnumerable<int> indicies, int newPos)
    {
        var selectedGroups = GetSelectionGroup(indicies).OfType<ConfigurableNode>().ToList();
        if (selectedGroups.Count>0)
        {
            if (!TryGetEntryIndices(newPos, out int groupIndex, out _))
            {
                if (newPos > 0)
                    groupIndex = _bindingGroups.GetTracks().Count;
                else
                    return;
            }

            if (groupIndex < 0)
                groupIndex = 0;
            if (groupIndex >= _bindingGroups.GetTracks().Count)
                groupIndex = _bindingGroups.GetTracks().Count;

            // Several group moves are wrapped in one undo unit; a single move is left as its own
            // step.
            if (selectedGroups.Count > 1)
            {
                _bindingGroups.GetCommandQueue().BeginGroup(Localizer.Translate(Strings.UndoUnitName_BindingGroups_Reorder, null));
            }

            foreach (var grp in selectedGroups)
            {
                // If the target is after the source, it is lowered by one to allow for the source
                // leaving. Dropping the first of four groups on group 3 gives index 0 and target
                // 3, lowered to 2, so MoveTrack(0, 2) runs and the next group targets 3.
                int index = _bindingGroups.GetTracks().IndexOf(grp);
                if (groupIndex>index)
                    groupIndex--;

                _bindingGroups.MoveTrack(index, groupIndex);
                groupIndex++;
            }

            if (selectedGroups.Count > 1)
            {
                _bindingGroups.GetCommandQueue().EndGroup();
            }
        }

        var selectedBindings = GetSelectionGroup(indicies).OfType<BindingSlot>().ToList();
        if (selectedBindings.Count > 0)
        {
            if (!TryGetEntryIndices(newPos, out var groupIndex, out var bindingIndex))
                return;

            // A drop on a group header goes into the previous group. A drop on the header of group
            // 2 targets group 1, while one on group 0's header becomes -1 and is ignored.
            if (bindingIndex<0)
            {
                groupIndex--;
            }

            if (groupIndex<0)
                return;

            if (groupIndex >= _bindingGroups.GetTracks().Count)
                groupIndex = _bindingGroups.GetTracks().Count - 1;

            var group = _bindingGroups.GetTracks()[groupIndex];

            // For a header drop, an expanded previous group gets the bindings at its end; a
            // collapsed one gets them at index 0.
            if (bindingIndex<0)
            {
                if (group.IsExpanded())
                    bindingIndex = group.GetItemCount();
                else
                    bindingIndex = 0;
            }

            if (bindingIndex>group.GetItemCount())
                bindingIndex = group.GetItemCount();

            _bindingGroups.MoveClips(selectedBindings, group, bindingIndex);
        }

    }


    /// <summary>
    /// Only a single selected row that resolves to a binding retargets an open status dialog;
    /// groups, footers and multiple selections leave it as it is.
    /// </summary>
    void OnSelectionChanged()
    {
        BindingSlot b = null;
        if (GetVirtualList().SelectedCount == 1)
        {
            b = GetTopLevelSelection().OfType<BindingSlot>().FirstOrDefault();
        }

        if (b != null)
        {
            RackStatusDialog.RetargetIfOpen(b);
        }
    }
}
