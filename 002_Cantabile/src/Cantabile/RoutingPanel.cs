/*
 * Shows a rack or song's routing either as a table or as a wiring diagram, swapping between them
 * whenever the rack's diagram flag changes, and implements rename, cut, copy, paste, delete and
 * MIDI tool commands on the current view's selection. Copy serializes either objects, as an
 * exported set, or bare routes to JSON under two custom clipboard formats. Paste reads them back,
 * zeroes their unique IDs and inserts them into the rack. Both views are created up front and kept
 * on the same rack through the RackBase property, and CurrentView casts whichever one is shown to
 * IRoutingPanelView.
 */
using Cantabile.Racks;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile.Dialogs;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;
using Topten.GuiKit.Screens;
using Cantabile.Wiring;

namespace Cantabile
{
    public class RoutingPanel : FrameLayout, IProvideCommandTarget
    {
        CommandDispatcher _commandDispatcher;

        TablePanel _tablePanel;
        WiringPanel _wiringPanel;
        RackBase _rackBase;

        /// <summary>
        /// Paste checks the object format before the route format, so a bundle holding both would
        /// paste as objects.
        /// </summary>
        const string RoutableObjectsClipboardFormat = "Cantabile.RoutableObjects";
        const string RoutesClipboardFormat = "Cantabile.Routes";
        


        public RoutingPanel()
        {
            _tablePanel = new TablePanel();
            _wiringPanel = new WiringPanel();
            ContentView = _wiringPanel;

            _commandDispatcher = new CommandDispatcher(this);
        }

        public TablePanel TablePanel
        {
            get { return _tablePanel; }
        }

        public WiringPanel WiringPanel
        {
            get { return _wiringPanel; }
        }

        public RackBase RackBase
        {
            get
            {
                return _rackBase;
            }
            set
            {
                // Unhooks the old rack's view-change event before switching so a replaced rack no
                // longer swaps this panel's view, then refreshes the shown view for the new rack.
                if (_rackBase != null)
                {
                    _rackBase.ViewAsRoutingDiagramChanged -= OnWiringViewChanged;
                }

                _rackBase = value;
                _tablePanel.RackBase = value;
                _wiringPanel.RackBase = value;

                if (_rackBase != null)
                {
                    _rackBase.ViewAsRoutingDiagramChanged += OnWiringViewChanged;
                }

                OnWiringViewChanged();
            }
        }

        public object ViewState { get; set; }

        protected override void OnHostAttached()
        {
            // Re-evaluated on attach and detach so the shown view matches the rack's current
            // setting.
            OnWiringViewChanged();
        }

        protected override void OnHostDetached()
        {
            OnWiringViewChanged();
        }

        void OnWiringViewChanged()
        {
            // Captured before swapping the content so focus can be handed to the new view if this
            // panel held it; with no rack the table is shown.
            bool CurrentlyFocused = InactiveFocusPresence != Presence.Absent;
            this.ContentView = (_rackBase == null || !_rackBase.ViewAsRoutingDiagram) ? (View)_tablePanel : (View)_wiringPanel;
            if (CurrentlyFocused)
                this.ContentView.TakeFocus();
        }

        IRoutingPanelView CurrentView => (IRoutingPanelView)ContentView;

        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            return _commandDispatcher;
        }

        [Command("state.allRacksSetReset")]
        [Command("state.allRacksClearReset")]
        void onAllRacksReset(string command)
        {
            // Both reset commands land here, and the command id picks whether the reset is set or
            // cleared for all racks; a rack must be assigned.
            bool set = command == "state.allRacksSetReset";
            _rackBase.SetResetForAllRacks(set);
        }

        public IEnumerable<object> DeleteSelection
        {
            get
            {
                // Extract supported deleteable items from the selection
                return CurrentView.SelectedObjects.Where(x => x is Plugin || x is Route || x is MediaPlayer || x is RackHost);
            }
        }

        public IEnumerable<object> CopySelection
        {
            get
            {
                // Objects and routes are never copied together. Routes owned by a selected object
                // are ignored, and if any other route remains the selection is empty; e.g. plugin
                // P plus P's route copies P, while P plus a route owned by Q copies nothing.
                var objects = CurrentView.SelectedObjects.Where(x => x is Plugin || x is MediaPlayer || x is RackHost).ToList();
                var routes = CurrentView.SelectedObjects.OfType<Route>().ToList();

                if (objects.Count == 0)
                    return routes;

                // Remove all routes connected to eg: Plugins we intend to copy
                routes.RemoveAll(x => objects.Contains(x.Owner));

                return routes.Count != 0 ? Enumerable.Empty<object>() : objects;
            }
        }


        public bool CanPaste
        {
            get
            {
                // Any object set on the clipboard can be pasted; routes also need a target object,
                // as decided by PasteRoutePosition.
                if (DataBundle.QueryClipboardFormat(RoutableObjectsClipboardFormat))
                    return true;

                if (DataBundle.QueryClipboardFormat(RoutesClipboardFormat))
                {
                    RoutableObject obj;
                    int position;
                    if (PasteRoutePosition(out obj, out position))
                        return true;
                }

                return false;
            }
        }



        public int PasteObjectPosition()
        {
            // The table view picks the position from its own selection.
            var tablePanel = CurrentView as TablePanel;
            if (tablePanel != null)
                return tablePanel.PasteObjectPosition();

            // Wiring view always adds to the end
            return _rackBase.Objects.Count;
        }

        public bool PasteRoutePosition(out RoutableObject obj, out int position)
        {
            var tablePanel = CurrentView as TablePanel;
            if (tablePanel != null)
                return tablePanel.PasteRoutePosition(out obj, out position);

            // In the diagram, routes go after the selected object's existing routes, e.g. an
            // object with 3 routes gets pasted routes at 3, 4 and so on; with nothing routable
            // selected it fails with -1.
            var deviceOrBus = CurrentView.SelectedObject as RoutableObject;
            if (deviceOrBus == null)
            {
                obj = null;
                position = -1;
                return false;
            }

            obj = deviceOrBus;
            position = obj.Routes.Count;
            return true;

        }

        bool Rename(bool testOnly)
        {
            // testOnly reports whether the selection can be renamed without opening the dialog,
            // which is how the command state is computed; the dialog checks each proposed name
            // with ThrowIfExists for the object's kind.
            var obj = CurrentView.SelectedObject as RoutableObject;

            if (obj == null || !obj.CanUserRename)
                return false;

            if (!testOnly)
            {
                var dlg = new RenameDialog(Translation.T("Rename Object"), obj.Name, (name) =>
                {
                    // Check for duplicates
                    _rackBase.ThrowIfExists(obj.Kind, name);
                });
                if (dlg.DoModal())
                {
                    _rackBase.RenameObject(obj, dlg.NewName);
                }
            }
            return true;
        }

        bool CanRename => Rename(true);

        [Command("edit.rename")]
        void OnRename()
        {
            Rename(false);
        }

        [CommandState("edit.rename")]
        CommandState onCommandStateRename()
        {
            return CanRename ? CommandState.Normal : CommandState.Disabled;
        }

        [Command("edit.cut")]
        void onCut()
        {
            // Cut copies first and then runs the ordinary delete with rerouting; its enabled state
            // follows the copy selection.
            onCopy();
            onDelete("edit.delete");
        }

        [CommandState("edit.cut")]
        CommandState onCommandStateCut()
        {
            return CopySelection.Any() ? CommandState.Normal : CommandState.Disabled;
        }

        [Command("edit.copy")]
        void onCopy()
        {
            var objects = CopySelection.ToList();

            var routableObjects = objects.OfType<RoutableObject>().ToList();
            // Because CopySelection never mixes objects and routes, at most one of these branches
            // puts data on the clipboard.
            if (routableObjects.Count > 0)
            {
                // Export the selected objects to a set
                RoutableObjectSet set = _rackBase.ExportObjects(routableObjects, false);

                // Copy to clipboard
                var data = new DataBundle();
                data.Add(RoutableObjectsClipboardFormat, Json.Format(set));
                data.SetClipboard();
                return;
            }

            var routes = objects.OfType<Route>().ToList();
            if (routes.Count > 0)
            {
                // Copy to clipboard
                var data = new DataBundle();
                data.Add(RoutesClipboardFormat, Json.Format(routes));
                data.SetClipboard();
                return;
            }
        }

        [CommandState("edit.copy")]
        CommandState onCommandStateCopy()
        {
            return CopySelection.Any() ? CommandState.Normal : CommandState.Disabled;
        }


        [Command("edit.paste")]
        void onPaste()
        {
            var data = DataBundle.FromClipboard();
            if (data.QueryFormat(RoutableObjectsClipboardFormat))
            {
                // Get the routable object set
                var set = Json.Parse<RoutableObjectSet>(data.GetData<string>(RoutableObjectsClipboardFormat));
                if (set == null)
                    return;

                // Clear unique id's of objects that'll be imported
                foreach (var o in set.Objects)
                {
                    // IDs are cleared on every pasted object and its routes before import, so the
                    // copies don't carry the source objects' IDs.
                    o.UniqueID = 0;
                    foreach (var r in o.Routes)
                        r.UniqueID = 0;

                    // Work out if it's a linked rack
                    var linkedOwner = o as RackHost;
                    if (linkedOwner != null)
                    {
                        // Pasted rack hosts never become the primary view.
                        linkedOwner.PrimaryView = false;

                        // A linked rack file can only be pasted into a song that doesn't already
                        // host it; pasting it into a rack, or a duplicate into a song, aborts the
                        // whole paste with an error before anything is imported.
                        if (linkedOwner.RackFile != null)
                        {
                            // Check if it's a song being changed
                            if (_rackBase.IsSong)
                            {
                                // Target song can't reference the same rack more than once
                                if (_rackBase.FindRackHost(linkedOwner.RackFile) == null)
                                {
                                    continue;
                                }

                                // Error...
                                MessageBox.Error(Translation.T("The pasted selection includes a linked rack that's already referenced by this song"));
                                return;
                            }
                            else
                            {
                                // Error...
                                MessageBox.Error(Translation.T("The pasted selection includes a linked rack and can't be loaded into a another rack "));
                                return;
                            }
                        }
                    }
                }

                // Also clear unique id's of any source routes
                foreach (var sr in set.SourceRoutes)
                {
                    sr.Route.UniqueID = 0;

                }

                // Imported at the table's chosen position, or at the end in the diagram, after
                // which the main window is activated.
                _rackBase.ImportObjects(set, PasteObjectPosition());
                MainWindow.Instance.Activate();
                return;
            }

            if (data.QueryFormat(RoutesClipboardFormat))
            {
                // Get position 
                RoutableObject obj;
                int position;
                // Nothing is pasted when no target object is selected.
                if (!PasteRoutePosition(out obj, out position))
                    return;

                Route[] routes = Json.Parse<Route[]>(data.GetData<string>(RoutesClipboardFormat));
                if (routes == null)
                    return;

                foreach (var route in routes)
                    route.UniqueID = 0;

                // All routes form one undoable Paste step and are inserted at consecutive
                // positions, e.g. starting at 2 gives 2, 3, 4.
                _rackBase.UndoManager.StartGroup(Translation.T("Paste"));

                foreach (var route in routes)
                {
                    _rackBase.InsertRoute(obj, route, position++);
                }

                _rackBase.UndoManager.EndGroup();
                return;
            }
        }

        [CommandState("edit.paste")]
        CommandState onCommandStatePaste()
        {
            return CanPaste ? CommandState.Normal : CommandState.Disabled;
        }

        [Command("edit.delete")]
        [Command("edit.deleteKeepConnections")]
        void onDelete(string id)
        {
            var selection = DeleteSelection.ToList();
            var objs = selection.OfType<RoutableObject>();

            _rackBase.UndoManager.StartGroup(Translation.T("Delete"));

            // edit.delete passes reroute as true, edit.deleteKeepConnections as false.
            bool reroute = id != "edit.deleteKeepConnections";
            if (objs.Any())
            {
                // Selected objects are deleted together by their indexes in the rack's object
                // list.
                _rackBase.DeleteObjects(objs.Select(x => _rackBase.Objects.IndexOf(x)), reroute);
            }

            // Routes whose owner is also being deleted are skipped here, and routes with no owner
            // are ignored.
            foreach (var route in selection.OfType<Route>().Where(x => x.Owner != null && !objs.Contains(x.Owner)))
            {
                _rackBase.DeleteRoute(route);
            }

            _rackBase.UndoManager.EndGroup();
        }

        [CommandState("edit.delete")]
        [CommandState("edit.deleteKeepConnections")]
        CommandState onCommandStateDelete()
        {
            return DeleteSelection.Any() ? CommandState.Normal : CommandState.Disabled;
        }

        [Command("edit.midiFilters")]
        void onMidiFilters()
        {
            // A null result means no target was chosen, and no dialog opens.
            var target = ChooseObjectDialog<IObjectWithMidiFilter>.ChooseInterface(CurrentView.SelectedObject);
            if (target != null)
                MidiFilterDialog.Show(target);
        }

        [CommandState("edit.midiFilters")]
        CommandState onCommandStateMidiFilters()
        {
            return ChooseObjectDialog<IObjectWithMidiFilter>.IsInterfaceSupported(CurrentView.SelectedObject) ? CommandState.Normal : CommandState.Disabled;
        }

        [Command("view.midiMonitor")]
        void onMidiMonitor()
        {
            var target = ChooseObjectDialog<IObjectWithMidiMonitor>.ChooseInterface(CurrentView.SelectedObject);
            if (target != null)
                MidiMonitorWindow.Show(target);
        }

        [CommandState("view.midiMonitor")]
        CommandState onCommandStateMidiMonitor()
        {
            return ChooseObjectDialog<IObjectWithMidiMonitor>.IsInterfaceSupported(CurrentView.SelectedObject) ? CommandState.Normal : CommandState.Disabled;
        }

        public void SelectRoute(Route r)
        {
            // Selection is forwarded to whichever view is currently shown; with neither view shown
            // nothing happens.
            var tablePanel = this.ContentView as TablePanel;
            if (tablePanel != null)
            {
                tablePanel.SelectRoute(r);
                return;
            }

            var wiringPanel = ContentView as WiringPanel;
            if (wiringPanel != null)
            {
                wiringPanel.SelectRoute(r);
            }
        }

        public void SelectObject(Racks.RoutableObject ro)
        {
            // Same forwarding as SelectRoute, for objects instead of routes.
            var tablePanel = this.ContentView as TablePanel;
            if (tablePanel != null)
            {
                tablePanel.SelectObject(ro);
                return;
            }

            var wiringPanel = ContentView as WiringPanel;
            if (wiringPanel != null)
            {
                wiringPanel.SelectObject(ro);
            }
        }
    }
}
