/*
 * Shows the objects of a RackBase as a grouped table, with each routable object as a top-level
 * row, its routes as sub-rows, and footer rows for adding objects and routes. Assigning RackBase
 * subscribes to the rack's change events, and each event becomes an insert, remove or move on the
 * table. Undo operations bracket those changes in a batch of list updates. Move-up and move-down,
 * expand and collapse, and follow-route commands reach the attribute-tagged methods through a
 * CommandDispatcher. Drag-and-drop is handled in two steps: CanMove clamps the drop target, and
 * Move performs the moves through the rack.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using static Topten.GuiKit.VirtualList;
using Topten.GuiKit.Primitives;
using Cantabile.Gui;
using Cantabile.Racks;
using Topten.JsonKit;

namespace Cantabile
{
    public class TablePanel : TableViewGrouped, IProvideCommandTarget, IVirtualListProviderWithMoveSupport, IRoutingPanelView
    {
        RackBase _rackBase;
        /// <summary>
        /// Initial current column ID. It is only read and written through GetCurrentColumnID and
        /// SetCurrentColumnID.
        /// </summary>
        int _currentColumn = 6;
        CommandDispatcher _commandDispatcher;

        public TablePanel() : base(CreateColumnDefinitions())
        {
            // The dispatcher wraps this panel. GetCommandTarget returns it for every command id.
            _commandDispatcher = new CommandDispatcher(this);

            // The tip text goes through Translation.T, so it is shown in the current language.
            TipPanel.Text = Translation.T("Use this Routing panel to load instrument and effect plugins, media players and racks.\nConnect objects by creating Audio and MIDI Routes (expand the source object slot to see its outgoing routes).");
            TipPanel.TipFlag = 1u;
            TipPanel.Url = "https://docs.example/guides/workingWithPlugins";
        }

        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            return _commandDispatcher;
        }

        public RackBase RackBase
        {
            get { return _rackBase; }
            // Handlers are detached from the previous rack before the field is replaced, so the
            // old rack stops driving this view. A null value is allowed: nothing is subscribed and
            // GetItemCount then reports zero rows.
            set
            {
                if (_rackBase != null)
                {
                    _rackBase.ObjectAdded -= OnObjectAdded;
                    _rackBase.ObjectRemoved -= OnObjectRemoved;
                    _rackBase.ObjectMoved -= OnObjectMoved;
                    _rackBase.RouteAdded -= OnRouteAdded;
                    _rackBase.RouteRemoved -= OnRouteRemoved;
                    _rackBase.RouteMoved -= OnRouteMoved;
                    _rackBase.UndoManager.StartOperation -= OnStartUndoOperation;
                    _rackBase.UndoManager.EndOperation -= OnEndUndoOperation;
                    _rackBase.SelectObject -= OnSelectObject;
                }

                _rackBase = value;

                if (_rackBase != null)
                {
                    _rackBase.ObjectAdded += OnObjectAdded;
                    _rackBase.ObjectRemoved += OnObjectRemoved;
                    _rackBase.ObjectMoved += OnObjectMoved;
                    _rackBase.RouteAdded += OnRouteAdded;
                    _rackBase.RouteRemoved += OnRouteRemoved;
                    _rackBase.RouteMoved += OnRouteMoved;
                    _rackBase.UndoManager.StartOperation += OnStartUndoOperation;
                    _rackBase.UndoManager.EndOperation += OnEndUndoOperation;
                    _rackBase.SelectObject += OnSelectObject;
                }


                // Rebuilds all rows from the new rack, or clears them when the value is null.
                ReloadData();
                if (_rackBase != null)
                {
                    // Setting RackBase before the table has been completely intialized
                    // results in the top object not being selected.  So, force it here.
                    VirtualList.MoveCurrentItem(0, SelectMode.Default, true, true);
                }
            }
        }


        /// <summary>
        /// Starts a batch of list updates. It is paired with OnEndUndoOperation, so the row changes
        /// raised during one undo operation are applied together.
        /// </summary>
        void OnStartUndoOperation()
        {
            VirtualList.StartUpdates();
        }

        void OnEndUndoOperation()
        {
            // Closes the batch opened in OnStartUndoOperation, then moves the selection to match
            // the rows touched by that batch.
            VirtualList.EndUpdates();
            VirtualList.UpdateSelectionToLastUpdate();
        }

        /// <summary>
        /// Only select requests are acted on, and the selection is applied after the pending
        /// update. A false value is ignored and never deselects anything.
        /// </summary>
        void OnSelectObject(int position, bool select)
        {
            if (select)
                SelectItemAfterUpdate(position);
        }


        /// <summary>
        /// The widths are keyed by each column's Key and saved through JsonKit under
        /// "columnLayout".
        /// </summary>
        [Json("columnLayout")]
        public Dictionary<string, double> ColumnLayout
        {
            get { return GetColumnLayout().ColumnWidthsByKey; }
            set { GetColumnLayout().ColumnWidthsByKey = value; }
        }

        /// <summary>
        /// The rack's object index maps directly to the table item index because the object rows
        /// come first and the footer row is always last.
        /// </summary>
        void OnObjectAdded(int pos, RoutableObject o)
        {
            InsertItem(pos);
        }

        void OnObjectRemoved(int pos, RoutableObject o)
        {
            RemoveItem(pos);
        }

        void OnObjectMoved(int from, int to)
        {
            MoveItem(from, to);
        }

        void OnRouteAdded(RoutableObject obj, int pos, Route route)
        {
            // Route events identify their owner by object, so the owner is turned into its item
            // index before the sub-row is changed.
            int objPos = _rackBase.Objects.IndexOf(obj);
            InsertSubItem(objPos, pos);
        }

        void OnRouteRemoved(RoutableObject obj, int pos, Route route)
        {
            int objPos = _rackBase.Objects.IndexOf(obj);
            RemoveSubItem(objPos, pos);
        }

        void OnRouteMoved(RoutableObject obj, int from, int to)
        {
            int objPos = _rackBase.Objects.IndexOf(obj);
            MoveSubItem(objPos, from, to);
        }

        /// <summary>
        /// Six columns are defined. Their Key values are the keys used by ColumnLayout. State and
        /// Indicators have a fixed width, and Control cannot be narrowed below 125.
        /// </summary>
        static Column[] CreateColumnDefinitions()
        {
            return new Column[]
            {
                new Column
                {
                    Key = "state",
                    Title = Translation.T("State"),
                    Width = 142,
                    Resizeable = false,
                },
                new Column
                {
                    Key = "name",
                    Title = Translation.T("Name/Source"),
                    Width = 150,
                },
                new Column
                {
                    Key = "preset",
                    Title = Translation.T("Preset/Destination"),
                    Width = 180,
                },
                new Column
                {
                    Key = "control",
                    Title = Translation.T("Control"),
                    Width = 215,
                    MinWidth = 125,
                },
                new Column
                {
                    Key = "indicators",
                    Title = Translation.T("Indicators"),
                    Width = 160,
                    Resizeable = false,
                },
                new Column
                {
                    Key = "userNotes",
                    Title = Translation.T("Comments"),
                    Width = 300,
                },
            };
        }


        /// <summary>
        /// An index equal to Objects.Count is the extra footer row counted by GetItemCount. Views
        /// are reused from the list's pool when one is available, and Init rebinds a reused view to
        /// the current object. Any other object type throws.
        /// </summary>
        public override TableRow GetItemSlot(int index)
        {
            // Check for the "add unit" footer slot
            if (index >= _rackBase.Objects.Count)
            {
                var v = VirtualList.GetReusableView<AddObjectFooterSlot>() ?? new AddObjectFooterSlot();
                return v;
            }

            var o = _rackBase.Objects[index];
            if (o is Cantabile.Racks.Plugin)
            {
                var v = VirtualList.GetReusableView<PluginSlot>() ?? new PluginSlot();
                v.Init(o as Cantabile.Racks.Plugin);
                return v;
            }
            else if (o is Cantabile.Racks.MediaPlayer)
            {
                var v = VirtualList.GetReusableView<MediaPlayerSlot>() ?? new MediaPlayerSlot();
                v.Init(o as Cantabile.Racks.MediaPlayer);
                return v;
            }
            else if (o is Cantabile.Racks.RackHost)
            {
                var v = VirtualList.GetReusableView<RackHostSlot>() ?? new RackHostSlot();
                v.Init(o as Cantabile.Racks.RackHost);
                return v;
            }
            else if (o is Cantabile.Racks.ExternalInputPorts)
            {
                var v = VirtualList.GetReusableView<InputPortsSlot>() ?? new InputPortsSlot();
                v.Init(o as Cantabile.Racks.ExternalInputPorts);
                return v;
            }
            else if (o is Cantabile.Racks.ExternalOutputPorts)
            {
                var v = VirtualList.GetReusableView<OutputPortsSlot>() ?? new OutputPortsSlot();
                v.Init(o as Cantabile.Racks.ExternalOutputPorts);
                return v;
            }
            else
            {
                throw new InvalidOperationException("Unsupported object type");
            }
        }

        public override TableRow GetSubItemSlot(int item, int subitem)
        {
            var o = _rackBase.Objects[item];
            // GetSubItemCount reserves one sub-row past the last route. That index gets the
            // add-route footer, bound to the owning object.
            if (subitem == o.Routes.Count)
            {
                var v = VirtualList.GetReusableView<AddRouteFooterSlot>() ?? new AddRouteFooterSlot();
                v.Init(o);
                return v;
            }

            var r = o.Routes[subitem];
            {
                var v = VirtualList.GetReusableView<RouteSlot>() ?? new RouteSlot();
                v.Init(r);
                return v;
            }
        }

        /// <summary>
        /// The footer row has no sub-rows, and neither do ExternalOutputPorts objects, which get no
        /// add-route footer either. Any other object with 3 routes reports 4 sub-rows, the 4th
        /// being the footer.
        /// </summary>
        public override int GetSubItemCount(int item)
        {
            if (item >= _rackBase.Objects.Count)
                return 0;

            var o = _rackBase.Objects[item];
            if (o is Cantabile.Racks.ExternalOutputPorts)
                return 0;
            else
                return o.Routes.Count + 1;
        }

        public override int GetItemCount()
        {
            // The extra row is the add-object footer.
            if (_rackBase != null)
            {
                return _rackBase.Objects.Count + 1;
            }
            else
            {
                return 0;
            }
        }

        public override bool IsItemExpanded(int item)
        {
            // The footer row is never expanded. Object rows take their state from DisplayExpanded.
            return item < _rackBase.Objects.Count && _rackBase.Objects[item].DisplayExpanded;
        }

        public override void OnExpandItem(int item, bool expanded)
        {
            if (item >= _rackBase.Objects.Count)
                return;

            SetObjectExpanded(_rackBase.Objects[item], expanded);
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
        /// Both state handlers run MoveBy in test-only mode, so a command is enabled exactly when
        /// the matching move would succeed.
        /// </summary>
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

        /// <summary>
        /// Maps a table position back to a model object. A subItem of -1 means the object's own
        /// row. The add-object and add-route footers map to null.
        /// </summary>
        public object ObjectAtListPosition(int item, int subItem)
        {
            if (item >= _rackBase.Objects.Count)
                return null;

            var o = _rackBase.Objects[item];
            if (subItem == -1)
                return o;

            if (subItem == o.Routes.Count)
                return null;

            return o.Routes[subItem];
        }

        public IEnumerable<object> SelectedObjects
        {
            get
            {
                // Footer rows resolve to null and are dropped, and Distinct removes repeats, so
                // the result holds only real objects and routes.
                return SelectedItemsAndSubItems.Select(x => ObjectAtListPosition(x.Key, x.Value)).Where(x => x != null).Distinct();
            }
        }

        public object SelectedObject
        {
            get
            {
                var objects = SelectedObjects;
                // Returns an object only when exactly one is selected. An empty or multiple
                // selection gives null.
                return objects.Count() == 1 ? objects.First() : null;
            }
        }

        public void SetObjectExpanded(RoutableObject obj, bool expanded)
        {
            // Expansion disabled for objects that can't route out
            if (obj is RackHost)
            {
                RackHost ho = obj as RackHost;
                if (!ho.CanRouteOut)
                    expanded = false;
            }

            // When the state does not change, nothing is raised. Otherwise the flag is stored
            // first and the table is told which item index changed.
            if (obj.DisplayExpanded == expanded)
                return;
            obj.DisplayExpanded = expanded;
            ExpandedStateChanged(_rackBase.Objects.IndexOf(obj));
        }

        /// <summary>
        /// Chooses where pasted objects are inserted. With no current item they go at the end. A
        /// current item at index 0 or 1 gives 2, so pasted objects never go before the first two
        /// positions. Otherwise the current index is used: current item 5 gives 5, and the footer
        /// row (index Count) gives Count, which appends.
        /// </summary>
        public int PasteObjectPosition()
        {
            var p = CurrentItem;
            if (p.Key < 0)
            {
                return _rackBase.Objects.Count;
            }

            if (p.Key < 2)
                return 2;

            return p.Key;
        }

        /// <summary>
        /// Returns false when there is no current item or the current item is the add-object
        /// footer. On the object row or its add-route footer, the position is the end of its route
        /// list. On a route row, it is that route's index: with 3 routes, sub-row 1 gives 1 and
        /// sub-row 3 gives 3.
        /// </summary>
        public bool PasteRoutePosition(out RoutableObject obj, out int position)
        {
            var p = CurrentItem;
            if (p.Key < 0 || p.Key >= _rackBase.Objects.Count)
            {
                obj = null;
                position = -1;
                return false;
            }

            obj = _rackBase.Objects[p.Key];

            if (p.Value < 0 || p.Value == obj.Routes.Count)
            {
                position = obj.Routes.Count;
            }
            else
            {
                position = p.Value;
            }

            return true;
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
        }

        /// <summary>
        /// Shared by the command-state handlers (testOnly true) and the commands (testOnly false).
        /// Only a single selected object or route can move. Null, a footer or a multiple selection
        /// falls through to false.
        /// </summary>
        bool MoveBy(int delta, bool testOnly)
        {
            var o = SelectedObject;

            {
                var ro = o as RoutableObject;
                if (ro != null)
                {
                    // Must be able to move
                    if (!ro.CanUserMove)
                        return false;

                    int min_slot_index = 2;

                    int slot = _rackBase.Objects.IndexOf(ro);
                    // Objects stay between index 2 and the last object. An object at index 2
                    // moving up gives 1, which is rejected.
                    if (slot + delta >= min_slot_index && slot + delta < _rackBase.Objects.Count)
                    {
                        if (!testOnly)
                        {
                            _rackBase.MoveObject(slot, slot + delta);
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            {
                var r = o as Route;
                if (r != null)
                {
                    int index = r.Owner.Routes.IndexOf(r);

                    // A route moves only within its owner's list, and never onto the add-route
                    // footer.
                    if (index + delta >= 0 && index + delta < r.Owner.Routes.Count)
                    {
                        if (!testOnly)
                        {
                            _rackBase.MoveRoute(r.Owner, index, index + delta);
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// These test-only wrappers compute the result but never move anything.
        /// </summary>
        bool CanMoveUp => MoveBy(-1, true);
        bool CanMoveDown => MoveBy(1, true);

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


        [Command("view.expandAll")]
        void onExpandAll()
        {
            // Expands every object. RackHosts that cannot route out stay collapsed because
            // SetObjectExpanded forces them. Afterwards the current item is scrolled into view.
            _rackBase.Objects.ForEach(x =>
            {
                SetObjectExpanded(x, true);
            });
            VirtualList.EnsureItemVisible(VirtualList.CurrentItem, 0);
        }

        [Command("view.collapseAll")]
        void onCollapseAll()
        {
            // Runs before collapsing, so the current item is not left on a sub-row that is about
            // to be hidden.
            EnsureCurrentItemNotSubItem();

            _rackBase.Objects.ForEach(x =>
            {
                SetObjectExpanded(x, false);
            });
            VirtualList.EnsureItemVisible(VirtualList.CurrentItem, 0);
        }

        /// <summary>
        /// Converts flat list indices into objects and routes, skipping indices that do not
        /// resolve, the add-object footer and add-route footers. The iterator is lazy, so it reads
        /// the rack only when enumerated.
        /// </summary>
        private IEnumerable<object> ObjectsFromIndicies(IEnumerable<int> indicies)
        {
            if (_rackBase == null)
                yield break;

            foreach (var i in indicies)
            {
                int item, subItem;
                if (ItemFromIndex(i, out item, out subItem))
                {
                    if (item < _rackBase.Objects.Count)
                    {
                        var obj = _rackBase.Objects[item];
                        if (subItem < 0)
                        {
                            yield return obj;
                        }
                        else if (subItem < obj.Routes.Count)
                        {
                            yield return obj.Routes[subItem];
                        }
                    }
                }
            }
        }

        IEnumerable<object> GetMoveableObjects(IEnumerable<int> indicies)
        {
            // The list is materialised once so that the Any and OfType passes below do not re-run
            // the index lookups.
            var list = ObjectsFromIndicies(indicies).ToList();
            if (list.Any(x => x is RoutableObject))
            {
                // If any object row is selected, selected routes are ignored and only objects
                // whose Kind is at or above RackHost are kept. The result can be empty.
                return list.OfType<RoutableObject>().Where(x => x.Kind >= RoutableObject.ObjectKind.RackHost);
            }
            else if (list.Any(x => x is Route))
            {
                var objs = list.OfType<Route>();

                // Check if multiple selection relates to single parent
                if (objs.GroupBy(x => x.Owner).Count() == 1)
                {
                    return objs;
                }
            }

            return null;
        }

        bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items)
        {
            // If TryReleasePointerLock returns true, the drag is refused.
            if (MainWindow.Instance.TryReleasePointerLock())
                return false;

            return GetMoveableObjects(items) != null;
        }

        /// <summary>
        /// Adjusts targetItem in place. A route drop is clamped to the range from the owner's first
        /// route to its add-route footer, so for an owner at flat index 10 with 2 routes the target
        /// stays within 11 to 13. An object drop is clamped to item 2 through Objects.Count, then
        /// turned back into that item's flat row index.
        /// </summary>
        bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items, ref int targetItem)
        {
            if (MainWindow.Instance.TryReleasePointerLock())
                return false;

            var objs = GetMoveableObjects(items);
            if (objs == null || !objs.Any())
                return false;

            var firstObj = objs.First();

            if (firstObj is Route)
            {
                // If dragging a route clip to the same parent object 
                var parent = ((Route)objs.First()).Owner;
                int parentPos = _rackBase.Objects.IndexOf(parent);

                int firstRoutePos = IndexOfItem(parentPos, 0);
                int lastRoutePos = IndexOfItem(parentPos, parent.Routes.Count);

                if (targetItem < firstRoutePos)
                    targetItem = firstRoutePos;
                if (targetItem >= lastRoutePos)
                    targetItem = lastRoutePos;
                return true;
            }
            else if (firstObj is RoutableObject)
            {
                int item, subItem;
                if (!ItemFromIndex(targetItem, out item, out subItem))
                {
                    // An unresolved index past the start is treated as a drop at the end. An
                    // unresolved index at or before 0 refuses the drop.
                    if (targetItem > 0)
                    {
                        item = _rackBase.Objects.Count;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Can't drop before system objects
                if (item < 2)
                    item = 2;

                // Ensure within range
                if (item >= _rackBase.Objects.Count)
                    item = _rackBase.Objects.Count;

                targetItem = IndexOfItem(item, -1);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Performs the drop. Only subItem is read for routes, and only dragToItem for objects.
        /// Several items are collected into one named undo group.
        /// </summary>
        void IVirtualListProviderWithMoveSupport.Move(IEnumerable<int> items, int targetItem)
        {
            var objs = GetMoveableObjects(items);
            if (objs == null || !objs.Any())
                return;

            // Route drop
            if (objs.First() is Route)
            {
                var parent = ((Route)objs.First()).Owner;

                int dragToItem, subItem;
                if (!ItemFromIndex(targetItem, out dragToItem, out subItem))
                    return;

                // Multiple?
                if (objs.Count() > 1)
                {
                    _rackBase.UndoManager.StartGroup(Translation.T("Move Routes"));
                }

                foreach (var r in objs)
                {
                    int from = parent.Routes.IndexOf(r as Route);
                    int to = subItem;

                    // Each item is removed before it is reinserted, so a target below the source
                    // shifts down by one. After each step the target advances when the item landed
                    // at or above it, so that the next item follows it. Example: routes at 4 and 5
                    // dropped at 1 go 4→1, then 5→2, which keeps their order.
                    if (to > from)
                        to--;

                    _rackBase.MoveRoute(parent, from, to);

                    if (from >= to)
                        subItem++;
                }

                if (objs.Count() > 1)
                {
                    _rackBase.UndoManager.EndGroup();
                }
            }
            else if (objs.First() is RoutableObject)
            {
                int dragToItem, subItem;
                if (!ItemFromIndex(targetItem, out dragToItem, out subItem))
                    return;

                // Can't drop before system objects
                if (dragToItem < 2)
                    dragToItem = 2;


                // Multiple?
                if (objs.Count() > 1)
                {
                    _rackBase.UndoManager.StartGroup(Translation.T("Move Objects"));
                }

                foreach (var o in objs)
                {
                    int from = _rackBase.Objects.IndexOf(o as RoutableObject);
                    int to = dragToItem;

                    // Same adjustment as for routes. Objects at 2 and 3 dropped at 6: the first
                    // moves 2→5 and the target stays 6; the second, now at 2, moves to 5 and
                    // pushes the first to 4, so the order is kept.
                    if (to > from)
                        to--;

                    _rackBase.MoveObject(from, to);

                    if (from >= to)
                        dragToItem++;
                }

                if (objs.Count() > 1)
                    _rackBase.UndoManager.EndGroup();
            }
        }

        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // The binding menu gets the first chance to handle the click. If it handles it, no
            // edit menu is shown.
            if (CreateBindingMenuItem.OnContextMenu(this, pointerKind, subView, pt))
                return;


            var fileMenu = new Menu()
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Translation.T("Cut"), "edit.cut"),
                    new MenuItem(Translation.T("Copy"), "edit.copy"),
                    new MenuItem(Translation.T("Paste"), "edit.paste"),
                    new MenuItem(Translation.T("Delete"), "edit.delete"),
                }
            };

            // Add color options
            var colorizables = SelectedObjects.Where(x => !(x is MidiRoute)).OfType<IObjectWithBasicColor>();
            // MIDI routes are excluded before the color submenu is offered. The submenu appears
            // only when some selected object supports a basic color.
            if (colorizables.Any())
            {
                fileMenu.Items.Add(new MenuSeparator());
                fileMenu.Items.Add(new ColorMenu(new ObjectsWithBasicColor(colorizables)));
            }

            var v = new Vector(5, 5);
            // With no pointer position and a current row, the menu opens at x 120, level with the
            // vertical centre of that row. Otherwise it falls back to (5, 5).
            if (!pt.HasValue && VirtualList.CurrentItem != -1)
            {
                var rc = VirtualList.GetItemRect(VirtualList.CurrentItem);
                pt = new Vector(120, VirtualList.ConvertCoordsTo(this, rc.Center).Y);
            }
            TrackPopupMenu(fileMenu, pt ?? v, pointerKind);
        }

        /// <summary>
        /// The owning object is expanded first, so the route's sub-row exists before it is
        /// selected.
        /// </summary>
        public void SelectRoute(Route r)
        {
            int item = _rackBase.Objects.IndexOf(r.Owner);
            int subItem = r.Owner.Routes.IndexOf(r);
            ExpandItem(item, true);
            SelectSubItem(item,subItem);
        }

        public void SelectObject(RoutableObject ro)
        {
            int item = _rackBase.Objects.IndexOf(ro);
            SelectItem(item);
        }

        /// <summary>
        /// Routes and routable objects are selected through their own overloads. Any other type is
        /// ignored.
        /// </summary>
        public void SelectObject(object o)
        {
            var r = o as Route;
            if (r != null)
                SelectRoute(r);

            var ro = o as RoutableObject;
            if (ro != null)
                SelectObject(ro);
        }

        /// <summary>
        /// Follows the selected item's route forward and selects the object or route found, if
        /// there is one. With no single selection, obj is null.
        /// </summary>
        [Command("edit.followRouteForward")]
        void onFollowRouteForward()
        {
            var obj = SelectedObject;
            var rr = FollowRoute.FollowRouteForward(obj);
            if (rr != null)
                SelectObject(rr);
        }

        /// <summary>
        /// The same as following forward, but through FollowRouteReverse.
        /// </summary>
        [Command("edit.followRouteReverse")]
        void onFollowRouteReverse()
        {
            var obj = SelectedObject;
            var rr = FollowRoute.FollowRouteReverse(obj);
            if (rr != null)
                SelectObject(rr);
        }
    }
}
