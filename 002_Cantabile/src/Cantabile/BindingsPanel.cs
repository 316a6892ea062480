/*
 * Shows a rack's bindings as a two-level table. Each binding group is a top-level row, its
 * bindings are sub-rows, each group ends with an add-binding footer row, and the table ends with
 * an add-group footer row. Assigning RackBase moves the undo-manager and binding-manager event
 * handlers from the old rack to the new one. Manager events are then mirrored into the list as
 * inserts, removals and moves, and undo operations bracket those list updates. Edit commands reach
 * the attribute-marked methods through a CommandDispatcher and act on list selections resolved to
 * groups and bindings. Clipboard contents are JSON under a private format, and drag moves first
 * snap the drop row to a valid group or binding position.
 */
using Cantabile.Dialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;
using B = SkiaSharp;

namespace Cantabile
{
    public class BindingsPanel : TableViewGrouped, IProvideCommandTarget, IVirtualListProviderWithMoveSupport
    {
        /// <summary>
        /// The rack whose binding manager and undo manager this panel follows; it is replaced only
        /// through the RackBase setter, which also moves the event subscriptions.
        /// </summary>
        private Racks.RackBase _rackBase;
        private CommandDispatcher _commandDispatcher;
        /// <summary>
        /// Column ID handed back to the list through GetCurrentColumnID; it starts at 5 and changes
        /// only through SetCurrentColumnID.
        /// </summary>
        private int _currentColumn = 5;
        /// <summary>
        /// Taken from _rackBase.Bindings. It is null while no rack is set, and the count methods
        /// then report zero rows, so the list asks for no slots.
        /// </summary>
        private BindingManager _bindings;
        /// <summary>
        /// Key under which onCopy stores JSON and under which onPaste and CanPaste look for it.
        /// </summary>
        private const string BindingsClipboardFormat = "Cantabile.Bindings";

        public BindingsPanel()
            : base(CreateColumnDefinitions())
        {
            Id = "panelBindingsTable";
            Name = Translation.T("Bindings Panel");
            (VirtualList.ListLayout as VirtualListVerticalLayout).FixedItemHeight = 30;

            // The dispatcher is built on this panel so the methods below marked with Command and
            // CommandState attributes answer the commands routed to it.
            _commandDispatcher = new CommandDispatcher(this);

            TipPanel.Text = Translation.T("Bindings let you control Cantabile and any loaded plugins from an external MIDI keyboard or control surface.\nCreate bindings in the Background Rack (available via the View menu) if you want them available in all songs.");
            TipPanel.TipFlag = 2;
            TipPanel.Url = "https://www.vendor.example/guides/bindings";

            VirtualList.SelectionChanged += () =>
            {
                // Any learn-binding dialog in progress is cancelled when the selection changes.
                LearnBindingDialog.Cancel();
            };
        }

        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            // Every command id resolves to the same dispatcher; which ids are actually handled is
            // decided by the attributes on this class's methods.
            return _commandDispatcher;
        }

        public Racks.RackBase RackBase
        {
            get { return _rackBase; }
            set
            {
                // The old rack's handlers are removed before the new rack is stored, so a later
                // change in the old rack can no longer edit this list. Assigning the same rack
                // again removes and re-adds the handlers, so they are never subscribed twice.
                if (_rackBase!=null)
                {
                    _rackBase.UndoManager.StartOperation -= OnStartUndoOperation;
                    _rackBase.UndoManager.EndOperation -= OnEndUndoOperation;
                    _rackBase = null;
                }

                if (_bindings!=null)
                {
                    _bindings.BindingAdded -= OnBindingAdded;
                    _bindings.BindingRemoved -= OnBindingRemoved;
                    _bindings.BindingMoved -= OnBindingMoved;
                    _bindings.GroupAdded -= OnGroupAdded;
                    _bindings.GroupRemoved -= OnGroupRemoved;
                    _bindings.GroupMoved -= OnGroupMoved;
                    _bindings.SelectObject -= OnSelectGroup;
                    _bindings = null;
                }

                _rackBase = value;

                if (_rackBase!=null)
                {
                    // The bindings come from the new rack only. If value is null, _bindings stays
                    // null from the removal step above.
                    _bindings = _rackBase.Bindings;
                    _rackBase.UndoManager.StartOperation += OnStartUndoOperation;
                    _rackBase.UndoManager.EndOperation += OnEndUndoOperation;
                }

                if (_bindings!=null)
                {
                    _bindings.BindingAdded += OnBindingAdded;
                    _bindings.BindingRemoved += OnBindingRemoved;
                    _bindings.BindingMoved += OnBindingMoved;
                    _bindings.GroupAdded += OnGroupAdded;
                    _bindings.GroupRemoved += OnGroupRemoved;
                    _bindings.GroupMoved += OnGroupMoved;
                    _bindings.SelectObject += OnSelectGroup;
                }

                // The whole list is reloaded, because every row count may differ for the new
                // manager.
                ReloadData();

                if (_rackBase!=null)
                {
                    // When there is a rack, the cursor lands on row 0. That is the first group, or
                    // the add-group footer when the rack has no groups.
                    VirtualList.MoveCurrentItem(0, SelectMode.Replace);
                }
            }
        }

        void OnStartUndoOperation()
        {
            // One undo or redo operation can raise many add, remove and move events. Starting
            // updates here lets the list take them as a single batch, which OnEndUndoOperation
            // closes.
            VirtualList.StartUpdates();
        }

        void OnEndUndoOperation()
        {
            VirtualList.EndUpdates();
            // Once the batch is closed, the selection is restored to the one recorded during the
            // update.
            VirtualList.UpdateSelectionToLastUpdate();
        }

        void OnSelectGroup(int position, bool select)
        {
            // Only select requests are acted on; a deselect request leaves the current selection
            // as it is.
            if (select)
            {
                SelectItemAfterUpdate(position);
            }
        }

        void OnGroupAdded(BindingManager manager,int position, BindingGroup group)
        {
            InsertItem(position);
        }

        void OnGroupRemoved(BindingManager manager,int position, BindingGroup group)
        {
            RemoveItem(position);
        }

        void OnGroupMoved(BindingManager manager, int from, int to)
        {
            MoveItem(from, to);
        }

        void OnBindingAdded(BindingManager manager,BindingGroup group, int position, Binding binding)
        {
            // Binding events carry a position inside the group. The group's own index is looked up
            // so the sub-row can be addressed as (group row, binding row).
            var groupPosition = manager.Groups.IndexOf(group);
            InsertSubItem(groupPosition, position);
        }

        void OnBindingRemoved(BindingManager manager, BindingGroup group, int position, Binding binding)
        {
            var groupPosition = manager.Groups.IndexOf(group);
            RemoveSubItem(groupPosition, position);
        }

        void OnBindingMoved(BindingManager manager, BindingGroup group, int from, int to)
        {
            var groupPosition = manager.Groups.IndexOf(group);
            MoveSubItem(groupPosition, from, to);
        }

        [Json("columnLayout")]
        public Dictionary<string, double> ColumnLayout
        {
            // Column widths are keyed by column key and saved or restored through the
            // "columnLayout" JSON field.
            get { return GetColumnLayout().ColumnWidthsByKey; }
            set { GetColumnLayout().ColumnWidthsByKey = value; }
        }

        static Column[] CreateColumnDefinitions()
        {
            // The state column is wider when the edition has PropertyControlDisable, and it cannot
            // be resized. Each untitled column sits right after a titled one, and both share its
            // header area.
            return new Column[]
            {
                new Column { Key = "state", Title = Translation.T("State"), Width = Edition.Has(Feature.PropertyControlDisable) ? 160 : 110, Resizeable = false },
                new Column { Key = "sourceObject", Title = Translation.T("Source"), Width = 150 },
                new Column { Key = "sourceSubObject",Title = "", Width = 75 },
                new Column { Key = "event", Title = Translation.T("Event"), Width = 150 },
                new Column { Key = "subEvent", Title = "", Width = 75 },
                new Column { Key = "condition", Title = Translation.T("Condition"), Width = 80 },
                new Column { Key = "targetObject", Title = Translation.T("Target"), Width = 150 },
                new Column { Key = "targetSubObject", Title = "", Width = 75 },
                new Column { Key = "action", Title = Translation.T("Action"), Width = 75 },
                new Column { Key = "subAction", Title = "", Width = 75 },
                new Column { Key = "value", Title = Translation.T("Value"), Width = 100 },
                new Column { Key = "userNotes", Title = Translation.T("Comments"), Width = 300 },
            };
        }

        public override int GetItemCount()
        {
            if (_bindings == null)
                return 0;

            // One row per group plus the add-group footer. For example, 3 groups give 4 items, and
            // item 3 is the footer.
            return _bindings.Groups.Count + 1;
        }

        public override int GetSubItemCount(int item)
        {
            if (_bindings == null)
                return 0;

            // The add-group footer row, at index Groups.Count, has no sub-rows.
            if (item >= _bindings.Groups.Count)
                return 0;

            // A group's bindings plus its add-binding footer. A group with 2 bindings has
            // sub-items 0 and 1 for bindings and 2 for the footer.
            return _bindings.Groups[item].Count + 1;
        }

        public override TableRow GetItemSlot(int item)
        {
            // This runs only when GetItemCount is non-zero, so _bindings is set here. The item
            // past the last group gets the footer slot, which carries no data.
            if (item >= _bindings.Groups.Count)
            {
                var footer = VirtualList.GetReusableView<AddGroupFooterSlot>();
                if (footer == null)
                    footer = new AddGroupFooterSlot();
                return footer;
            }

            // A recycled slot is reused when the list has one, otherwise a new one is made. Init
            // rebinds it to this row's group either way.
            var slot = VirtualList.GetReusableView<BindingGroupSlot>();
            if (slot == null)
                slot = new BindingGroupSlot();

            slot.Init(_bindings.Groups[item]);
            return slot;
        }

        public override TableRow GetSubItemSlot(int item, int subitem)
        {
            var group = _bindings.Groups[item];
            // A sub-item equal to the group's Count is the add-binding footer. It is initialized
            // with the group, so the footer knows which group it belongs to.
            if (subitem >= group.Count)
            {
                var footer2 = VirtualList.GetReusableView<AddBindingFooterSlot>();
                if (footer2 == null)
                    footer2 = new AddBindingFooterSlot();

                footer2.Init(group);
                return footer2;
            }

            var sub = VirtualList.GetReusableView<BindingSlot>();
            if (sub == null)
                sub = new BindingSlot();

            sub.Init(group[subitem]);
            return sub;
        }

        public override bool IsItemExpanded(int item)
        {
            // The add-group footer is never reported as expanded.
            if (_bindings == null || item >= _bindings.Groups.Count)
                return false;

            return _bindings.Groups[item].Expanded;
        }

        public void SetObjectExpanded(BindingGroup group, bool expanded)
        {
            // Nothing is signalled when the state is unchanged. Otherwise the model is updated
            // first and the list is told which group row changed.
            if (group.Expanded == expanded)
                return;

            group.Expanded = expanded;
            ExpandedStateChanged(_bindings.Groups.IndexOf(group));
        }

        public override void OnExpandItem(int item, bool expanded)
        {
            // Here the list itself did the toggling, so only the model flag is updated and no
            // change notice is sent back.
            _bindings.Groups[item].Expanded = expanded;
        }

        public override int GetCurrentColumnID()
        {
            return _currentColumn;
        }

        public override void SetCurrentColumnID(int columnID)
        {
            _currentColumn = columnID;
        }

        /// <summary>
        /// Copy, cut and delete are enabled when at least one selected row resolves to a group or a
        /// binding; footer rows alone do not count.
        /// </summary>
        [CommandState("edit.copy")]
        CommandState onCommandStateCopy()
        {
            return SelectedObjectsNonExclusive.Any() ? CommandState.Enabled : CommandState.Disabled;
        }

        [CommandState("edit.cut")]
        CommandState onCommandStateCut()
        {
            return SelectedObjectsNonExclusive.Any() ? CommandState.Enabled : CommandState.Disabled;
        }

        [CommandState("edit.paste")]
        CommandState onCommandStatePaste()
        {
            // Paste depends only on whether the clipboard holds the bindings format, not on the
            // current selection.
            return CanPaste ? CommandState.Enabled : CommandState.Disabled;
        }

        [CommandState("edit.delete")]
        [CommandState("edit.deleteKeepConnections")]
        CommandState onCommandStateDelete()
        {
            return SelectedObjectsNonExclusive.Any() ? CommandState.Enabled : CommandState.Disabled;
        }

        [CommandState("edit.moveUp")]
        CommandState onCommandStateMoveUp()
        {
            return CanMoveUp ? CommandState.Enabled : CommandState.Disabled;
        }

        [CommandState("edit.moveDown")]
        CommandState onCommandStateMoveDown()
        {
            return CanMoveDown ? CommandState.Enabled : CommandState.Disabled;
        }

        [Command("edit.cut")]
        void onCut()
        {
            // Copy takes groups when any are selected, otherwise loose bindings. Delete with
            // forCut uses the same group-first rule, so the rows removed are the ones that were
            // copied.
            onCopy();
            onDelete(true);
        }

        public object ObjectAtListPosition(int item, int subItem)
        {
            // Items past the last group are the add-group footer, which has no object.
            if (item >= _bindings.Groups.Count)
                return null;

            var group = _bindings.Groups[item];

            // A sub-item of -1 addresses the group row itself.
            if (subItem == -1)
                return group;

            // A sub-item equal to Count is the add-binding footer; for a group with 2 bindings,
            // (0, 2) gives null.
            if (subItem == group.Count)
                return null;

            return group[subItem];
        }

        public IEnumerable<object> SelectedObjectsNonExclusive
        {
            get
            {
                // Footer rows resolve to null and are dropped. Distinct keeps each object once.
                return SelectedItemsAndSubItems.
                    Select(x => ObjectAtListPosition(x.Key, x.Value)).
                    Where(x => x != null).
                    Distinct();
            }
        }

        public IEnumerable<object> SelectedObjectsExclusive
        {
            get
            {
                // For example, selecting group G and one of G's bindings yields only G. Deleting
                // or copying G then covers that binding, so it is not handled a second time.
                var selGroups = new HashSet<BindingGroup>(SelectedObjectsNonExclusive.OfType<BindingGroup>());

                // Return only those items that aren't children of a selection group
                return SelectedObjectsNonExclusive.Where(x =>
                {
                    var b = x as Binding;
                    if (b != null && selGroups.Contains(b.OwningGroup))
                    {
                        return false;
                    }

                    return true;
                });
            }
        }

        /// <summary>
        /// Selection priority: BindingGroup, Binding
        /// </summary>
        public IEnumerable<object> GetSelectedObjectsOfType()
        {
            // If both kinds are selected, only the groups are returned and the bindings are
            // ignored.
            var groups = SelectedObjectsNonExclusive.OfType<BindingGroup>();
            if (groups.Any())
                return groups;

            return SelectedObjectsNonExclusive.OfType<Binding>();
        }

        public object SelectedObject
        {
            get
            {
                var s = SelectedObjectsNonExclusive;
                // Exactly one selected object is returned; no selection, or more than one, gives
                // null. MoveBy therefore refuses multi-selections.
                return s.Count()==1 ? s.First() : null;
            }
        }

        public bool CanPaste
        {
            get
            {
                return DataBundle.QueryClipboardFormat(BindingsClipboardFormat);
            }
        }

        /// <summary>
        /// Pairs a group with a list copy of its bindings so both travel as one JSON object. The
        /// parameterless constructor is the one used when parsing.
        /// </summary>
        class BindingGroupWithBindings
        {
            public BindingGroupWithBindings(BindingGroup group)
            {
                Group = group;
                Bindings = group.Items.ToList();
            }

            public BindingGroupWithBindings()
            {
            }

            [Json("bindingGroup")]
            public BindingGroup Group;

            [Json("bindings")]
            public List<Binding> Bindings;

            public BindingGroup RebuildGroup()
            {
                // The stored bindings are added back to the parsed group in their saved order, and
                // the same group object is returned.
                foreach (var b in Bindings)
                {
                    Group.Add(b);
                }

                return Group;
            }
        }

        class ClipboardData
        {
            /// <summary>
            /// After onCopy, exactly one of the two lists is non-null: BindingGroups when any group
            /// was copied, Bindings otherwise.
            /// </summary>
            [Json("groups")]
            public List<BindingGroupWithBindings> BindingGroups;

            [Json("bindings")]
            public List<Binding> Bindings;
        }

        [Command("edit.copy")]
        void onCopy()
        {
            // The exclusive set keeps a binding from being copied both inside its selected group
            // and as a loose binding.
            var objectsToCopy = SelectedObjectsExclusive.ToList();

            var d = new ClipboardData();

            // Any groups?
            d.BindingGroups = objectsToCopy.
                OfType<BindingGroup>().
                Select(x => new BindingGroupWithBindings(x)).
                ToList();

            // Any bindings?
            d.Bindings = objectsToCopy.
                OfType<Binding>().
                ToList();

            // Groups take priority: when any group is copied, the loose bindings are dropped from
            // the clipboard data.
            if (d.BindingGroups.Any())
                d.Bindings = null;
            else
                d.BindingGroups = null;


            // Put onto clipboard as JSON
            var db=new DataBundle();
            db.Add(BindingsClipboardFormat, Json.Format(d));
            db.SetClipboard();
        }

        [Command("edit.paste")]
        void onPaste()
        {
            var clipboard = DataBundle.FromClipboard();
            // The format is checked again on the clipboard contents just fetched, rather than
            // relying on CanPaste.
            if (clipboard.QueryFormat(BindingsClipboardFormat))
            {
                var data = Json.Parse<ClipboardData>(clipboard.GetData<string>(BindingsClipboardFormat));
                // If parsing yields null, the method returns before any undo group is opened, so
                // nothing changes.
                if (data == null)
                {
                    // Paste failed
                    return;
                }

                // Rebuild groups and remap unique ID to zero
                var groups = data.BindingGroups?.Select(x => x.RebuildGroup()).ToList();
                // IDs are cleared only after RebuildGroup, so Items already holds each group's
                // pasted bindings and those get cleared too.
                groups?.ForEach(x => x.UniqueID = 0);
                groups?.SelectMany(x => x.Items).ForEach(x => x.UniqueID = 0);

                // Remap unique ID to zero
                data.Bindings?.ForEach(x => x.UniqueID = 0);

                // All inserts below form one undo step named "Paste", closed by EndGroup after
                // both insert branches.
                _bindings.UndoManager.StartGroup("Paste");

                // Paste the groups
                if (groups != null)
                {
                    // Groups go in at the current row, in order. With the cursor on row 2 and two
                    // groups, they land at 2 and 3, and the old group 2 moves down to 4. With no
                    // current row (-1), or the cursor on the add-group footer (Key equal to
                    // Count), they are appended.
                    int pos = CurrentItem.Key;
                    if (pos == -1)
                        pos = _bindings.Groups.Count;

                    for (int i = 0; i < groups.Count; i++)
                    {
                        _bindings.InsertGroup(pos + i, groups[i]);
                    }
                }

                // Paste the bindings
                if (data.Bindings != null)
                {
                    // Work out where to put it
                    BindingGroup dest_group;
                    // Inside a group, bindings go at the current sub-row. The group's header row
                    // (-1) or its footer (Count) means appending at the end. With no current
                    // group, they go at the end of the default group.
                    int dest_pos;

                    if (CurrentItem.Key >= 0 && CurrentItem.Key < _bindings.Groups.Count)
                    {
                        dest_group=_bindings.Groups[CurrentItem.Key];
                        dest_pos = CurrentItem.Value;
                        if (dest_pos < 0 || dest_pos >= dest_group.Count)
                            dest_pos = dest_group.Count;
                    }
                    else
                    {
                        dest_group = _bindings.DefaultGroup;
                        dest_pos = dest_group.Count;
                    }

                    // Do the insert
                    for (int i = 0; i < data.Bindings.Count; i++)
                    {
                        // Consecutive positions keep the pasted bindings in their clipboard order.
                        _bindings.InsertBinding(dest_group, dest_pos + i, data.Bindings[i]);
                    }

                }

                _bindings.UndoManager.EndGroup();
                MainWindow.Instance.Activate();
            }

        }

        [Command("edit.delete")]
        [Command("edit.deleteKeepConnections")]
        void onDelete()
        {
            onDelete(false);
        }

        void onDelete(bool forCut)
        {
            // All deletions form one undo step, closed after the loop.
            _rackBase.UndoManager.StartGroup(Translation.T("Delete"));

            List<object> list;
            // Cut removes the same group-first set that onCut's copy placed on the clipboard.
            // Plain delete removes the exclusive set, so bindings inside selected groups are not
            // deleted separately.
            if (forCut)
                list = GetSelectedObjectsOfType().ToList();
            else
                list = SelectedObjectsExclusive.ToList();

            foreach (var o in list)
            {
                if (o is BindingGroup)
                {
                    _bindings.DeleteGroup((BindingGroup)o);
                }
                else
                {
                    _bindings.DeleteBinding((Binding)o);
                }
            }

            _rackBase.UndoManager.EndGroup();
        }

        bool MoveBy(int delta, bool testOnly)
        {
            // Moving works only with exactly one selected object; otherwise the result is false
            // and the move commands are disabled.
            var item = SelectedObject;
            if (item == null)
                return false;

            var group = item as BindingGroup;
            if (group != null)
            {
                int pos = _bindings.Groups.IndexOf(group);

                int newPos = pos + delta;
                if (newPos >= 0 && newPos < _bindings.Groups.Count)
                {
                    if (!testOnly)
                        _bindings.MoveGroup(pos, pos + delta);
                    return true;
                }
                else
                {
                    // Can't move group out of top/bottom
                    return true;
                }
            }

            var binding = item as Binding;
            // Within its group, a binding simply moves by delta.
            if (binding != null)
            {
                int pos = binding.OwningGroup.IndexOf(binding);

                int newPos = pos + delta;
                var groups = binding.OwningManager.Groups;
                int groupPos = groups.IndexOf(binding.OwningGroup);

                if (newPos >= 0 && newPos < binding.OwningGroup.Count)
                {
                    if (!testOnly)
                        binding.OwningManager.MoveBinding(binding.OwningGroup, pos, pos + delta);
                    return true;
                }

                // At the top of a group, when a group exists above, the binding is handed to the
                // previous group with position -1.
                if (newPos < 0 && groupPos > 0)
                {
                    if (!testOnly)
                        binding.OwningManager.MoveBindings(new Binding[] { binding }, groups[groupPos - 1], -1);
                    return true;
                }

                // Past the end of its group, when a group exists below, the binding goes to the
                // next group at position 0.
                if (newPos > 0 && groupPos + 1 < groups.Count)
                {
                    if (!testOnly)
                        binding.OwningManager.MoveBindings(new Binding[] { binding }, groups[groupPos + 1], 0);
                    return true;
                }

            }

            return false;
        }

        bool CanMoveUp
        {
            // Move-up and move-down state use the same rules as the actions themselves, by running
            // MoveBy with testOnly set.
            get { return MoveBy(-1, true); }
        }

        bool CanMoveDown
        {
            get { return MoveBy(1, true); }
        }

        [Command("edit.moveUp")]
        void onMoveUp()
        {
            MoveBy(-1, false);
        }

        [Command("edit.moveDown")]
        void onMoveDown()
        {
            MoveBy(1, false);
        }

        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // Construct the menu
            Menu contextMenu= new Menu();
            // The colour menu acts on every selected object that implements IObjectWithBasicColor,
            // which can mix groups and bindings.
            contextMenu.InitItems = new MenuBase[]
                {
                    new MenuItem(Translation.T("Cut"), "edit.cut"),
                    new MenuItem(Translation.T("Copy"), "edit.copy"),
                    new MenuItem(Translation.T("Paste"), "edit.paste"),
                    new MenuItem(Translation.T("Delete"), "edit.delete"),
                    new MenuSeparator(),
                    new ColorMenu(new ObjectsWithBasicColor(SelectedObjectsNonExclusive.OfType<IObjectWithBasicColor>())),
                };

            var bindings = SelectedObjectsNonExclusive.OfType<Binding>();
            // The move-binding submenu is added only when at least one binding is selected, and it
            // receives only those bindings.
            if (bindings.Any())
            {
                contextMenu.Items.Add(new MenuSeparator());
                contextMenu.Items.Add(new MoveBindingMenu(_bindings, bindings));
            }

            // A menu opened without a pointer position is placed at x 120, level with the vertical
            // centre of the current row. With no current row, it falls back to (5, 5).
            if (pt == null && VirtualList.CurrentItem != -1)
            {
                var currentRect = VirtualList.GetItemRect(VirtualList.CurrentItem);
                pt = new Vector(120, VirtualList.ConvertCoordsTo(this, currentRect.Center).Y);
            }

            TrackPopupMenu(contextMenu, pt ?? new Vector(5, 5), pointerKind);
        }

        public void OnInsert()
        {
            RackBase.Bindings.InsertBinding(null, -1, new Binding());
        }

        public void OnLearn()
        {
            // The learn dialog opens for the manager's owner with no preset arguments.
            LearnBindingDialog.Present(_bindings.Owner, null, null, null);
        }

        // Resolve a collection of indicies to objects
        IEnumerable<object> ObjectsFromIndicies(IEnumerable<int> indicies)
        {
            // The result is produced lazily. With no rack it is empty.
            if (_rackBase==null)
                yield break;

            foreach (var i in indicies)
            {
                // Flat list indices are split into (item, sub-item). Group header rows yield the
                // group and binding rows yield the binding. Footer rows and indices that do not
                // resolve yield nothing.
                if (ItemFromIndex(i, out int item, out int subitem))
                {
                    if (item < _bindings.Groups.Count)
                    {
                        var group = _bindings.Groups[item];
                        if (subitem < 0)
                        {
                            yield return group;
                        }
                        else if (subitem < group.Count)
                        {
                            yield return group[subitem];
                        }
                    }
                }

            }
        }

        // Resolve a collection of indicies to objects
        IEnumerable<object> ObjectsFromIndiciesOfType(IEnumerable<int> indicies)
        {
            // Get all binding groups else all bindings
            var groups = ObjectsFromIndicies(indicies).OfType<BindingGroup>();
            // Mixed selections drag only their groups, matching the group-first rule used for cut.
            // The index list is enumerated a second time when no group is found.
            if (groups.Any())
                return groups;

            return ObjectsFromIndicies(indicies).OfType<Binding>();
        }

        bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items)
        {
            // No drag can start while the main window has the pointer locked, or when the dragged
            // rows hold no group or binding.
            if (MainWindow.Instance.IsPointerLocked())
                return false;

            return ObjectsFromIndiciesOfType(items).Any();
        }

        bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items, ref int targetItem)
        {
            if (MainWindow.Instance.IsPointerLocked())
                return false;

            // For groups, the drop row is snapped to a group header. An index that does not
            // resolve means past the end when targetItem is positive, otherwise the drag is
            // refused. Clamping to Groups.Count lets the drop land on the add-group footer,
            // meaning after the last group.
            if (ObjectsFromIndiciesOfType(items).FirstOrDefault() is BindingGroup)
            {
                if (!ItemFromIndex(targetItem, out int targetGroup, out int targetPosition))
                {
                    if (targetItem > 0)
                    {
                        targetGroup = _bindings.Groups.Count;
                    }
                    else
                    {
                        return false;
                    }
                }

                if (targetGroup < 0)
                    targetGroup = 0;

                if (targetGroup >= _bindings.Groups.Count)
                {
                    targetGroup = _bindings.Groups.Count;
                }

                targetItem = IndexOfItem(targetGroup, -1);
                return true;
            }

            if (ObjectsFromIndiciesOfType(items).FirstOrDefault() is Binding)
            {
                // For bindings, a target past the last group is clamped to the end of the last
                // group.
                if (!ItemFromIndex(targetItem, out int targetGroup, out int targetPosition))
                {
                    return false;
                }

                if (targetGroup < 0)
                    targetGroup = _bindings.Groups.Count - 1;

                if (targetGroup >= _bindings.Groups.Count)
                {
                    targetGroup = _bindings.Groups.Count-1;
                    targetPosition = _bindings.Groups[targetGroup].Count;
                }

                var bg = _bindings.Groups[targetGroup];
                // A drop on a group header points at that group's first binding row when the group
                // is expanded, or at the row after the header when it is collapsed.
                if (targetPosition < 0)
                {
                    if (bg.Expanded)
                    {
                        targetItem = IndexOfItem(targetGroup, 0);
                    }
                    else
                    {
                        targetItem = IndexOfItem(targetGroup, -1) + 1;
                    }
                    return true;

                }

                targetItem = IndexOfItem(targetGroup, targetPosition);
                return true;
            }

            return false;
        }

        void IVirtualListProviderWithMoveSupport.Move(IEnumerable<int> items, int targetItem)
        {
            // Move binding groups
            var groups = ObjectsFromIndiciesOfType(items).OfType<BindingGroup>().ToList();
            // Groups are moved one at a time in selection order. targetGroup is decremented when
            // the source sits above it, because removing the source shifts the rows below. It is
            // then incremented so the next group follows. Example: with A, B, C, D and A dropped
            // at 3, the target becomes 2 and the order becomes B, C, A, D.
            if (groups.Count>0)
            {
                if (!ItemFromIndex(targetItem, out int targetGroup, out int targetPosition))
                {
                    if (targetItem > 0)
                    {
                        targetGroup = _bindings.Groups.Count;
                    }
                    else
                    {
                        return;
                    }
                }

                if (targetGroup < 0)
                    targetGroup = 0;

                if (targetGroup >= _bindings.Groups.Count)
                {
                    targetGroup = _bindings.Groups.Count;
                }

                // Moves of several groups are wrapped into one undo step; a single move is not
                // wrapped.
                if (groups.Count > 1)
                    _bindings.UndoManager.StartGroup("Move Binding Groups");

                foreach (var bg in groups)
                {
                    var pos = _bindings.Groups.IndexOf(bg);

                    if (targetGroup > pos)
                        targetGroup--;
                    _bindings.MoveGroup(pos, targetGroup);
                    targetGroup++;
                }

                if (groups.Count > 1)
                    _bindings.UndoManager.EndGroup();
            }

            // Move bindings
            var bindings = ObjectsFromIndiciesOfType(items).OfType<Binding>().ToList();
            // For bindings, a drop on a group header targets the group above. It appends to that
            // group when it is expanded and inserts at position 0 when it is collapsed. A drop on
            // the header of group 0 is ignored.
            if (bindings.Count>0)
            {
                if (!ItemFromIndex(targetItem, out int targetGroup, out int targetPosition))
                {
                    return;
                }

                if (targetPosition < 0)
                    targetGroup--;

                if (targetGroup < 0)
                {
                    return;
                }

                if (targetGroup >= _bindings.Groups.Count)
                {
                    targetGroup = _bindings.Groups.Count-1;
                }

                var bg = _bindings.Groups[targetGroup];
                if (targetPosition < 0)
                {
                    if (bg.Expanded)
                    {
                        targetPosition = bg.Count;
                    }
                    else
                    {
                        targetPosition = 0;
                    }
                }

                // A position past the group's end, as from its add-binding footer, is clamped to
                // Count.
                if (targetPosition > bg.Count)
                    targetPosition = bg.Count;

                // All dragged bindings move in one call into the chosen group at the resolved
                // position.
                _bindings.MoveBindings(bindings, bg, targetPosition);
            }
        }
    }
}
