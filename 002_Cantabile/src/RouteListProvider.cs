/*
 * Shows a rack document as a grouped virtual list: each routable object is a group row and each of
 * its routes is a child row. Each group with children also gets a trailing extra child row, and
 * the list ends with one extra group row. The provider listens to the document's object, wire,
 * lock and undo-history events and turns them into matching group and child edits on the list. It
 * also answers selection and insert-position queries, runs keyboard move up/down, drag moves and
 * expand/collapse commands, and builds the context menu. RackInputPortsView is the recycled row
 * that CreateGroupView uses for a rack's input ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.JsonKit;
using Cantabile.Racks;

/// <summary>
/// Group index N always maps to document.GetObjects()[N], so document indices can be passed to
/// InsertGroup, InsertChild and the like unchanged. Throughout the provider, objects at indices 0
/// and 1 are held in place: moves, drops and insert positions are clamped to at least 2.
/// </summary>
public sealed class RouteListProvider : GroupedVirtualList, IProvideCommandTarget, IVirtualListProviderWithMoveSupport, IRackItemHost, IRackAware
{
    /// <summary>
    /// Null while no document is attached. SetDocument is the only place that reassigns it, so
    /// event subscriptions always follow the current value.
    /// </summary>
    RackDocument document;
    CommandDispatcher _commandDispatcher;
    /// <summary>
    /// Returned and stored by GetCount and SetCount. It starts at 6.
    /// </summary>
    int _indent = 6;

    public RouteListProvider(RackDocument document) : base(CreateColumns())
    {
        _commandDispatcher = new CommandDispatcher(this);
        _commandDispatcher.AddTarget(new EditCommands(this));
        // The spacer gets a translated message, a mask of 1 and a URL.
        GetSpacer().SetMessage(Localizer.Translate(StringDecoder.GetString(1409899540), null));
        GetSpacer().SetMask(1u);
        GetSpacer().SetUrl(StringDecoder.GetString(1409899745));
        SetDocument(document);
    }

    /// <summary>
    /// Detaching through SetDocument(null) removes every document and undo-stack subscription, so a
    /// retired list no longer receives model events.
    /// </summary>
    protected override void OnRetireView()
    {
        SetDocument(null);
    }

    ICommandTarget IProvideCommandTarget.GetCommandTarget(string context)
    {
        return _commandDispatcher;
    }

    public RackDocument GetModel()
    {
        return document;
    }

    public RackDocument GetDocument()
    {
        return document;
    }

    /// <summary>
    /// Unsubscribes from the old document before swapping in the new one, then rebuilds the whole
    /// list from the new model. If the old handlers were not removed, a replaced document could
    /// keep editing this list.
    /// </summary>
    public void SetDocument(RackDocument value)
    {
        if (document != null)
        {
            document.objectAddedAt.RemoveHandler(OnObjectAdded);
            document.objectRemovedAt.RemoveHandler(OnObjectRemoved);
            document.objectMovedAt.RemoveHandler(OnObjectMoved);
            document.wireAddingAt.Unsubscribe(OnWireAdding);
            document.wireAddedAt.Unsubscribe(OnWireRemoved);
            document.wireMovedAt.Unsubscribe(OnWireMoved);
            document.stateLockChanges.RemoveHandler(OnStateLockChanged);
            document.GetUndoStack().ChangingHistory.RemoveAction(OnUndoBatchStarted);
            document.GetUndoStack().ChangedHistory.RemoveAction(OnUndoBatchEnded);
        }

        document = value;

        if (document != null)
        {
            document.objectAddedAt.AddHandler(OnObjectAdded, 0);
            document.objectRemovedAt.AddHandler(OnObjectRemoved, 0);
            document.objectMovedAt.AddHandler(OnObjectMoved, 0);
            document.wireAddingAt.Subscribe(OnWireAdding, 0);
            document.wireAddedAt.Subscribe(OnWireRemoved, 0);
            document.wireMovedAt.Subscribe(OnWireMoved, 0);
            document.stateLockChanges.AddHandler(OnStateLockChanged, 0);
            document.GetUndoStack().ChangingHistory.AddAction(OnUndoBatchStarted, 0);
            document.GetUndoStack().ChangedHistory.AddAction(OnUndoBatchEnded, 0);
        }
        // Rebuild runs even when value is null, so the list empties to zero items (GetItemCount
        // returns 0 without a document).
        Rebuild();
        if (document != null)
        {
            // Makes the first row current after attaching a document. This is skipped when there
            // is no document, because the list then has no rows.
            GetVirtualList().MoveCurrentItem(0, default(SelectMode), true, true);
        }
    }

    /// <summary>
    /// Undo and redo may raise many object and wire events. Bracketing them between StartUpdates
    /// and EndUpdates lets the list apply them as one batch.
    /// </summary>
    void OnUndoBatchStarted()
    {
        GetVirtualList().StartUpdates();
    }

    void OnUndoBatchEnded()
    {
        // After the batch ends, the selection is moved to what the last update touched, so an undo
        // leaves the affected rows selected.
        GetVirtualList().EndUpdates();
        GetVirtualList().UpdateSelectionToLastUpdate();
    }

    void OnStateLockChanged(int index, bool locked)
    {
        // Only the change to locked selects a group. Unlocking leaves the selection alone.
        if (locked)
        {
            SelectGroupAfterUpdate(index);
        }
    }

    /// <summary>
    /// Persisted under the key "columnLayout" as widths keyed by each column's Key string, for
    /// example "song" maps to 150.
    /// </summary>
    [Json("columnLayout")]
    public Dictionary<string, double> ColumnLayout
    {
        get => GetColumnHeaders().ColumnWidthsByKey;
        set => GetColumnHeaders().ColumnWidthsByKey = value;
    }

    void OnObjectAdded(int index, RoutableObject obj)
    {
        InsertGroup(index);
    }

    void OnObjectRemoved(int index, RoutableObject obj)
    {
        RemoveGroup(index);
    }

    void OnObjectMoved(int from, int to)
    {
        MoveGroup(from, to);
    }

    /// <summary>
    /// Wire events pass the owning object, not its group index, so the index is found by searching
    /// the document's objects. This is a linear search on each event.
    /// </summary>
    void OnWireAdding(RoutableObject obj, int index, RoutableObject2 wire)
    {
        int groupIndex = document.GetObjects().IndexOf(obj);
        InsertChild(groupIndex, index);
    }

    void OnWireRemoved(RoutableObject obj, int index, RoutableObject2 wire)
    {
        int groupIndex = document.GetObjects().IndexOf(obj);
        RemoveChild(groupIndex, index);
    }

    void OnWireMoved(RoutableObject obj, int from, int to)
    {
        int groupIndex = document.GetObjects().IndexOf(obj);
        MoveChild(groupIndex, from, to);
    }

    /// <summary>
    /// "description" and "enable" have fixed widths. "details" can shrink to no less than 125.
    /// </summary>
    static Column[] CreateColumns()
    {
        return new Column[]
        {
            new Column{ Key="description", Title=Localizer.Translate("PlaylistEditor/ColumnHeader_Description", null), Width=142, Resizeable=false },
            new Column{ Key="song", Title=Localizer.Translate("PlaylistEditor/ColumnHeader_Song", null), Width=150 },
            new Column{ Key="songFile", Title=Localizer.Translate("PlaylistEditor/ColumnHeader_SongFile", null), Width=180 },
            new Column{ Key="details", Title=Localizer.Translate("PlaylistEditor/ColumnHeader_Details", null), Width=237, MinWidth=125 },
            new Column{ Key="enable", Title=Localizer.Translate("PlaylistEditor/ColumnHeader_Enable", null), Width=160, Resizeable=false },
            new Column{ Key="comment", Title=Localizer.Translate("PlaylistEditor/ColumnHeader_Comment", null), Width=300 },
        };
    }

    public override ThemedControl CreateGroupView(int index)
    {
        // The index equal to the object count is the extra group row that GetItemCount adds past
        // the last object.
        if (index >= document.GetObjects().Count)
            return GetVirtualList().GetReusableView<PagesMenuView>() ?? new PagesMenuView();

        // Views are taken from the list's reuse pool when one of the right type is free, then
        // rebound to this object. Each branch binds the concrete type it matched, so the order of
        // these type checks decides which view a type that satisfies more than one gets.
        var item = document.GetObjects()[index];

        // Plugin
        if (item is PluginHost plugin)
        {
            var row = GetVirtualList().GetReusableView<TrackView>() ?? new TrackView();
            row.BindModel(plugin);
            return row;
        }

        // Media player
        if (item is MediaPlayerRack mediaPlayer)
        {
            var row = GetVirtualList().GetReusableView<TrackInspectorView>() ?? new TrackInspectorView();
            row.BindTrack(mediaPlayer);
            return row;
        }

        // Rack
        if (item is RackHost2 rack)
        {
            var row = GetVirtualList().GetReusableView<SongPanelView>() ?? new SongPanelView();
            row.SetViewModel(rack);
            return row;
        }

        // Input ports
        if (item is RackInputPorts inputPorts)
        {
            var row = GetVirtualList().GetReusableView<RackInputPortsView>() ?? new RackInputPortsView();
            row.Bind(inputPorts);
            return row;
        }

        // Output ports
        if (item is OutputPorts outputPorts)
        {
            var row = GetVirtualList().GetReusableView<ItemEditorView>() ?? new ItemEditorView();
            row.Bind(outputPorts);
            return row;
        }

        // An object of any type not matched above cannot be shown and throws.
        throw new NotSupportedException();
    }

    public override ThemedControl CreateChildView(int index, int childIndex)
    {
        var item = document.GetObjects()[index];

        // Child index equal to the route count is the extra trailing child that GetChildCount
        // adds. It is bound to the owning object, not to a route.
        if (childIndex == item.GetRoutes().Count)
        {
            var row = GetVirtualList().GetReusableView<CategoryPopupView>() ?? new CategoryPopupView();
            row.SetProjectSource(item);
            return row;
        }

        var child = item.GetRoutes()[childIndex];
        var childRow = GetVirtualList().GetReusableView<TrackInspectorView2>() ?? new TrackInspectorView2();
        childRow.BindTrack(child);
        return childRow;
    }

    /// <summary>
    /// Routes plus one trailing row. For example, an object with 3 routes gives 4 children, with
    /// indices 0 to 3. OutputPorts groups and the extra group past the end have no children at all.
    /// </summary>
    public override int GetChildCount(int index)
    {
        if (index < document.GetObjects().Count)
        {
            var o = document.GetObjects()[index];
            if (o is OutputPorts)
                return 0;
            return o.GetRoutes().Count + 1;
        }
        return 0;
    }

    /// <summary>
    /// One more than the object count, for the trailing group row built in CreateGroupView.
    /// </summary>
    public override int GetItemCount()
    {
        if (document == null)
            return 0;
        return document.GetObjects().Count + 1;
    }

    /// <summary>
    /// The extra trailing group is never expanded.
    /// </summary>
    public override bool IsExpanded(int index)
    {
        return index < document.GetObjects().Count && document.GetObjects()[index].GetIsExpanded();
    }

    public override void SetExpanded(int index, bool expanded)
    {
        // Expansion is stored on the object itself and changed through SetItemSelected, which also
        // refreshes the list.
        if (index < document.GetObjects().Count)
            SetItemSelected(document.GetObjects()[index], expanded);
    }

    /// <summary>
    /// These overrides read and write the _indent field and nothing else.
    /// </summary>
    public override int GetCount()
    {
        return _indent;
    }

    public override void SetCount(int indent)
    {
        _indent = indent;
    }

    /// <summary>
    /// Enabled exactly when a real move up would succeed, because CanMoveUp runs MoveSelection in
    /// test-only mode.
    /// </summary>
    [CommandStateAttribute("edit.moveUp")]
    CommandState Edit_MoveUp_State()
    {
        return !CanMoveUp() ? CommandState.Disabled : CommandState.Enabled;
    }

    [CommandStateAttribute("edit.moveDown")]
    CommandState Edit_MoveDown_State()
    {
        return !CanMoveDown() ? CommandState.Disabled : CommandState.Enabled;
    }

    /// <summary>
    /// Returns the item at the specified index and subIndex
    /// </summary>
    public object GetItemAt(int index, int childIndex)
    {
        // The second index is -1 for the group row itself. It equals the route count for the
        // trailing child row, which returns null like the trailing group row does, because neither
        // stands for a model object.
        if (index >= document.GetObjects().Count)
            return null;

        var o = document.GetObjects()[index];
        if (childIndex == -1)
            return o;
        if (childIndex == o.GetRoutes().Count)
            return null;
        return o.GetRoutes()[childIndex];
    }

    public IEnumerable<object> GetSelectedObjects()
    {
        // Keys pointing at trailing rows become null and are dropped. Distinct removes repeats
        // when two keys resolve to the same object.
        return GetSelectedKeys()
            .Select(a => GetItemAt(a.Key, a.Value))
            .Where(x => x != null)
            .Distinct();
    }

    public object GetSingleSelectedItem()
    {
        var selection = GetSelectedObjects();
        // The query is lazy, so Count() and First() each run it again over the current selection.
        if (selection.Count() == 1)
            return selection.First();
        else
            return null;
    }

    public void SetItemSelected(RoutableObject a, bool b)
    {
        // A rack that reports it cannot expand is always stored as collapsed, whatever was asked.
        if (a is RackHost2 rack && !rack.CanExpand())
            b = false;

        // Returning early when nothing changes avoids a needless list refresh.
        if (a.GetIsExpanded() == b)
            return;

        a.SetIsExpanded(b);

        // Update list
        RefreshExpansion(document.GetObjects().IndexOf(a));
    }

    public int GetNextInsertIndex()
    {
        // Uses the highest selected group index. For example, a selection at groups 0 and 1 gives
        // 2, and a highest selected group of 5 gives 6, just below it.
        var fi = GetSelectedKeys().Max(x => x.Key);

        if (fi < 2)
            fi = 2;
        else
            fi++;

        // Done
        return fi;
    }

    public bool TryGetLastSelection(out RoutableObject obj, out int index)
    {
        if (!GetSelectedChildKeys().Any())
        {
            obj = null;
            index = -1;
            return false;
        }

        // Picks the bottom-most selected child, ordered by group and then by child position, and
        // returns the slot right after it. For example, selected children (1,2) and (3,0) give
        // object 3 at index 1.
        var last = GetSelectedChildKeys().OrderByDescending(x => x.Key).ThenByDescending(x => x.Value).First();

        obj = document.GetObjects()[last.Key];
        index = last.Value + 1;
        return true;
    }

    /// <summary>
    /// With no current entry, the result is the end of the objects. A current entry in group 0 or 1
    /// is pushed to 2. Otherwise the current group's own index is returned.
    /// </summary>
    public int GetInsertIndex()
    {
        var key = GetCurrentEntryKey();
        if (key.Key < 0)
            return document.GetObjects().Count;
        if (key.Key < 2)
            return 2;
        return key.Key;
    }

    /// <summary>
    /// A current group row (child -1) or the trailing child row both target the end of that
    /// object's routes. A current route row targets that route's position. The trailing group row
    /// and no current entry give false.
    /// </summary>
    public bool TryGetInsertTarget(out RoutableObject obj, out int index)
    {
        var key = GetCurrentEntryKey();
        if (key.Key < 0 || key.Key >= document.GetObjects().Count)
        {
            obj = null;
            index = -1;
            return false;
        }

        obj = document.GetObjects()[key.Key];
        if (key.Value < 0 || key.Value == obj.GetRoutes().Count)
            index = obj.GetRoutes().Count;
        else
            index = key.Value;

        return true;
    }

    protected override void OnSelectionChanged()
    {
        base.OnSelectionChanged();
    }

    #region Move Up/Down

    /// <summary>
    /// Shared by the command-state checks and the commands. With testOnly set, it only reports
    /// whether the move is possible. Moving a single selected object needs it to accept input and
    /// the target index to stay in range from 2 to count-1. A route moves only within its owner's
    /// route list.
    /// </summary>
    bool MoveSelection(int by, bool testOnly)
    {
        object o = GetSingleSelectedItem();
        if (o is RoutableObject obj)
        {
            if (!obj.AcceptsInput())
                return false;

            var i = document.GetObjects().IndexOf(obj);
            // For example, an object at index 2 cannot move up, since 2-1 falls below the lowest
            // movable index.
            if (i + by >= 2 && i + by < document.GetObjects().Count)
            {
                if (!testOnly)
                    document.ReorderObjects(i, i + by);
                return true;
            }
            else
            {
                return false;
            }
        }

        if (o is RoutableObject2 child)
        {
            var i = child.GetRoute().GetRoutes().IndexOf(child);
            if (i + by >= 0 && i + by < child.GetRoute().GetRoutes().Count)
            {
                if (!testOnly)
                    document.MoveWire(child.GetRoute(), i, i + by);
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    bool CanMoveUp()
    {
        return MoveSelection(-1, true);
    }

    bool CanMoveDown()
    {
        return MoveSelection(1, true);
    }

    [Command("edit.moveUp")]
    void Edit_MoveUp()
    {
        MoveSelection(-1, false);
    }

    [Command("edit.moveDown")]
    void Edit_MoveDown()
    {
        MoveSelection(1, false);
    }

    #endregion

    [Command("view.expandAll")]
    void View_ExpandAll()
    {
        // Each object goes through SetItemSelected, so racks that cannot expand stay collapsed.
        // The current item is then scrolled back into view, since expansion shifts rows.
        EnumerableExtensions2.ForEachItem<RoutableObject>(document.GetObjects(), ExpandItem);
        GetVirtualList().EnsureItemVisible(GetVirtualList().CurrentItem, 0);
    }

    [Command("view.collapseAll")]
    void View_CollapseAll()
    {
        // Runs before any group collapses, while the child rows are still in the list.
        MoveToCurrentChild();
        EnumerableExtensions2.ForEachItem<RoutableObject>(document.GetObjects(), CollapseItem);
        GetVirtualList().EnsureItemVisible(GetVirtualList().CurrentItem, 0);
    }

    /// <summary>
    /// Turns flat list row indices into model objects. Rows that do not resolve to an entry, rows
    /// past the objects, and trailing child rows are skipped, so the result can be shorter than the
    /// input.
    /// </summary>
    IEnumerable<object> EnumerateSelectedItems(IEnumerable<int> indices)
    {
        if (document == null)
            yield break;

        foreach (var index in indices)
        {
            if (!TryGetEntryIndices(index, out int groupIndex, out int childIndex) || groupIndex >= document.GetObjects().Count)
                continue;

            var obj = document.GetObjects()[groupIndex];
            if (childIndex < 0)
            {
                yield return obj;
                continue;
            }

            if (childIndex >= obj.GetRoutes().Count)
                continue;

            yield return obj.GetRoutes()[childIndex];
        }
    }

    /// <summary>
    /// If any object row is selected, any selected routes are ignored and only objects of
    /// MediaPlayer kind or above are returned. That set can be empty but is never null. Routes are
    /// returned only when they all share one owner. Null means the selection cannot be dragged.
    /// </summary>
    IEnumerable<object> GetMovableItems(IEnumerable<int> indices)
    {
        var items = EnumerateSelectedItems(indices).ToList();

        // Objects
        if (items.Any(x => x is RoutableObject))
            return items.OfType<RoutableObject>().Where(x => x.GetObjectKind() >= RoutableObjectKind.MediaPlayer);

        // Routes, only when all belong to the same object
        if (items.Any(x => x is RoutableObject2))
        {
            var children = items.OfType<RoutableObject2>();
            if (children.GroupBy(x => x.GetRoute()).Count() == 1)
                return children;
        }

        return null;
    }

    bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> a)
    {
        // A drag that only releases a held pointer lock is refused.
        if (MainWindow2.Instance.TryReleasePointerLock())
            return false;

        return GetMovableItems(a) != null;
    }

    /// <summary>
    /// The drop position b is adjusted in place. For routes it is clamped between the owner's first
    /// child row and its trailing row. For objects, a drop below the last row counts as the end,
    /// the group is clamped to between 2 and the object count, and b snaps to that group's header
    /// row.
    /// </summary>
    bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> a, ref int b)
    {
        if (MainWindow2.Instance.TryReleasePointerLock())
            return false;

        var things = GetMovableItems(a);
        if (things == null || !things.Any())
            return false;

        // GetMovableItems never mixes kinds, so the first item's type tells what the whole drag
        // holds.
        if (things.First() is RoutableObject2)
        {
            var owner = ((RoutableObject2)things.First()).GetRoute();
            var index = document.GetObjects().IndexOf(owner);

            // Keep within the owning object's routes
            var first = GetChildListIndex(index, 0);
            var last = GetChildListIndex(index, owner.GetRoutes().Count);
            if (b < first)
                b = first;
            if (b >= last)
                b = last;

            return true;
        }

        if (things.First() is RoutableObject)
        {
            if (!TryGetEntryIndices(b, out int groupIndex, out int childIndex))
            {
                if (b > 0)
                    groupIndex = document.GetObjects().Count;
                else
                    return false;
            }

            if (groupIndex < 2)
                groupIndex = 2;

            if (groupIndex >= document.GetObjects().Count)
                groupIndex = document.GetObjects().Count;

            b = GetChildListIndex(groupIndex, -1);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each item is moved to position in turn. When an item comes from above the target, removing
    /// it shifts the target up one, hence index--. When an item lands at or above its old place,
    /// the next item's target moves down one so that order is kept. For example, objects at 5 and 6
    /// dropped at 3 give the moves (5→3) then (6→4). Objects at 2 and 3 dropped at 6 give the moves
    /// (2→5) twice, ending at 4 and 5.
    /// </summary>
    void IVirtualListProviderWithMoveSupport.Move(IEnumerable<int> a, int b)
    {
        var movingItems = GetMovableItems(a);
        if (movingItems == null || !movingItems.Any())
            return;

        if (movingItems.First() is RoutableObject2)
        {
            var owner = ((RoutableObject2)movingItems.First()).GetRoute();

            // Only the child position of the drop row is used. CanMove has already clamped the
            // drop to within the owner's routes.
            if (!TryGetEntryIndices(b, out int groupIndex, out int position))
                return;

            // The whole drag is one undo group, so a single undo reverts every item moved.
            using (document.GetUndoStack().BeginGroup(Localizer.Translate("PlaylistEditor/Edit.Description.MoveDelayedAction", null)))
            {
                foreach (RoutableObject2 item in movingItems)
                {
                    var originalIndex = owner.GetRoutes().IndexOf(item);
                    var index = position;
                    if (index > originalIndex)
                        index--;

                    document.MoveWire(owner, originalIndex, index);

                    if (originalIndex >= index)
                    {
                        position++;
                    }
                }
            }
            return;
        }

        if (movingItems.First() is RoutableObject)
        {
            // Work out the target index
            if (!TryGetEntryIndices(b, out int position, out int childIndex))
                return;

            // Same floor as everywhere else: objects cannot be dropped above index 2.
            if (position < 2)
                position = 2;

            using (document.GetUndoStack().BeginGroup(Localizer.Translate("PlaylistEditor/Edit.Description.MoveItem", null)))
            {
                foreach (RoutableObject item in movingItems)
                {
                    var originalIndex = document.GetObjects().IndexOf(item);
                    var index = position;
                    if (index > originalIndex)
                        index--;

                    document.ReorderObjects(originalIndex, index);

                    if (originalIndex >= index)
                    {
                        position++;
                    }
                }
            }
        }
    }

    protected override void OnContextMenu(PointerKind kind, View v, Vector? position)
    {
        // A binding menu for the item under the pointer takes priority. The generic menu is built
        // only when none was shown.
        if (BindingMenuItem.ShowMenuAt(this, kind, v, position))
            return;

        var m = new Menu(null)
        {
            InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Translate("PlaylistEditor/CtxMenu_ExpandAll", null), StringDecoder.GetString(1410057347)),
                new MenuItem(Localizer.Translate("PlaylistEditor/CtxMenu_CollapseAll", null), StringDecoder.GetString(1410057368)),
                new MenuItem(Localizer.Translate("PlaylistEditor/CtxMenu_Follow", null), StringDecoder.GetString(1410059400)),
                new MenuItem(Localizer.Translate("PlaylistEditor/CtxMenu_FollowReverse", null), StringDecoder.GetString(1410057402)),
            }
        };

        // Add color menu for the selection
        var colored = GetSelectedObjects()
            .Where(x => x is not RouteConfig)
            .OfType<IColored>();
        if (colored.Any())
        {
            m.Items.Add(new MenuSeparator());
            m.Items.Add(new ColorMenu(new ColorGroup(colored), null, false, null));
        }

        // With no pointer position, such as a menu opened from the keyboard, the menu is placed
        // 120 units in from the left, level with the middle of the current row. With no current
        // row it falls back to (5,5).
        if (!position.HasValue && GetVirtualList().CurrentItem != -1)
        {
            var r = GetVirtualList().GetItemRect(GetVirtualList().CurrentItem);
            position = new Vector(120, GetVirtualList().ConvertCoordsTo(this, r.Center).Y);
        }

        TrackPopupMenu(m, position ?? new Vector(5, 5), kind);
    }

    public void AddConnectionView(RoutableObject2 child)
    {
        // Expand parent
        int x = document.GetObjects().IndexOf(child.GetRoute());
        int y = child.GetRoute().GetRoutes().IndexOf(child);
        SetChecked(x, true);
        SelectChild(x, y);
    }

    public void AddObjectView(RoutableObject obj)
    {
        base.SelectGroup(document.GetObjects().IndexOf(obj));
    }

    /// <summary>
    /// The two type checks are independent, so each one selects whichever kind of view matches.
    /// </summary>
    public void SelectItem(object thing)
    {
        if (thing is RoutableObject2 child)
            AddConnectionView(child);

        if (thing is RoutableObject obj)
            AddObjectView(obj);
    }

    [Command("edit.followRouteForward")]
    void RouteOut()
    {
        // Selects whatever ItemResolver gives back for the single selected item. Nothing is
        // selected when that item is neither a route nor an object.
        SelectItem(ItemResolver.ResolveValue(GetSingleSelectedItem()));
    }

    [Command("edit.followRouteReverse")]
    void RouteIn()
    {
        SelectItem(ItemResolver.PickItem(GetSingleSelectedItem()));
    }

    /// <summary>
    /// These wrappers adapt SetItemSelected to the one-argument callback that ForEachItem takes.
    /// </summary>
    void ExpandItem(RoutableObject item)
    {
        SetItemSelected(item, true);
    }

    void CollapseItem(RoutableObject item)
    {
        SetItemSelected(item, false);
    }
}

/// <summary>
/// Row for a rack's input ports, the counterpart of ItemEditorView for the outputs: the input
/// gain and the notes, with the ports' command menu. Bind subscribes to the ports' Changed event
/// and OnRetireView undoes it.
/// </summary>
public sealed class RackInputPortsView : ThemedControl, IBooleanState, IProvideCommandTarget
{
    /// <summary>
    /// Null while unbound. Set by Bind and cleared by OnRetireView, so a recycled view drops its
    /// old ports before being rebound.
    /// </summary>
    private RackInputPorts _inputPorts;
    private ViewSelectButton _viewSelectButton;
    private DropDownButton _menuButton;
    private GainSlider _gainSlider;
    private DropDownButton _notesButton;
    private ContextMenuProvider _menuProvider;

    public RackInputPortsView() : base(StringDecoder.GetString(1410057566))
    {
        _menuProvider = new ContextMenuProvider(null);
        // Built once per instance. The layout does not depend on any ports, and all values are
        // filled in later by UpdateFromPorts.
        InitSubViews = new View[]
        {
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.CenterVertical,
                InitSubViews = new View[]
                {
                    new PassThroughView(),
                    _viewSelectButton = new ViewSelectButton() { Visible = false },
                },
            },
            _menuButton = new DropDownButton(string.Empty)
            {
                InternalId = 6,
                ContextMenu = () => _menuProvider.CreateMenu(false, null),
            },
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.CenterVertical,
                Spacing = 3,
                MarginLeft = 27,
                InitSubViews = new View[]
                {
                    _gainSlider = new GainSlider()
                    {
                        Title = ResourceString.Placeholder("RackInputPortsView.GainTitle"),
                        InternalId = 9,
                        ValueChanged = () => _inputPorts.SetGain((float)_gainSlider.Value),
                        TooltipInfo = new ValueTooltipInfo(
                            ResourceString.Placeholder("RackInputPortsView.GainTitle"),
                            ResourceString.Placeholder("RackInputPortsView.GainTooltip")),
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },
                },
            },
            _notesButton = new DropDownButton(string.Empty)
            {
                InternalId = 13,
                Click = OnNotesClicked,
                TooltipInfo = new ValueTooltipInfo(
                    Localizer.Translate(StringDecoder.GetString(1410057224), null),
                    Localizer.Translate(StringDecoder.GetString(1410057241), null)),
                PointerLock = MainWindow2.Instance.TryReleasePointerLock,
            },
        };
        // The slider's ValueChanged writes straight back to the bound ports. Because it reads
        // _inputPorts, it relies on Bind having been called first.
        _gainSlider.SetKind(ActivationMode2.Volume);
    }

    public override string OnGetClassName()
    {
        return ResourceString.Placeholder("RackInputPortsView.ClassName");
    }

    /// <summary>
    /// Copies every shown value from the ports: color, active state, title, gain and notes. When
    /// the notes are empty, the button shows a fixed label instead.
    /// </summary>
    private void UpdateFromPorts()
    {
        SetBackgroundColor(_inputPorts.Color);
        _viewSelectButton.StateChecked = _inputPorts.IsActive();
        _menuButton.Text = _inputPorts.GetTitle();
        _gainSlider.Value = _inputPorts.GetGain();
        _notesButton.Text = string.IsNullOrEmpty(_inputPorts.GetUserNotes()) ? StringDecoder.GetString(1410057326) : _inputPorts.GetUserNotes();
    }

    protected override void OnRetireView()
    {
        // Removing the Changed handler stops a retired or reused view from updating for ports it
        // no longer shows. Clearing the menu context keeps menus from acting on them.
        if (_inputPorts != null)
        {
            _inputPorts.Changed.RemoveAction(UpdateFromPorts);
            _inputPorts = null;
            _menuProvider.SetContext(null);
        }
        base.OnRetireView();
    }

    /// <summary>
    /// Sets the menu context first, then subscribes, then fills the controls at once, since Changed
    /// fires only on later edits.
    /// </summary>
    public void Bind(RackInputPorts ports)
    {
        _inputPorts = ports;
        _menuProvider.SetContext(ports);
        // Gain and transpose changes both reach Changed through the ports' Notify.
        _inputPorts.Changed.AddAction(UpdateFromPorts, 0);
        UpdateFromPorts();
    }

    bool IBooleanState.IsReady()
    {
        return false;
    }

    object IBooleanState.GetState()
    {
        return _inputPorts;
    }

    ICommandTarget IProvideCommandTarget.GetCommandTarget(string name)
    {
        return _menuProvider;
    }

    /// <summary>
    /// The notes are written back only when the modal dialog is accepted. Cancelling leaves them as
    /// they were.
    /// </summary>
    private void OnNotesClicked()
    {
        var dialog = new TextInputDialog(_inputPorts.GetUserNotes());
        if (dialog.DoModal())
        {
            _inputPorts.SetUserNotes(dialog.GetText());
        }
    }
}
