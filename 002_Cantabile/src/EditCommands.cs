/*
 * Implements the edit commands for racks and their connectors against the host passed in, with
 * each handler and its state query bound through Command and CommandState attributes. Selections
 * are filtered into copyable or deletable items. Copy puts one of two formats on the clipboard:
 * rack items as serialized project data, or connectors as a serialized array. Paste and duplicate
 * read that data back, zero every unique id so the model assigns new ones, and insert at positions
 * taken from a RouteListProvider when the host is one, otherwise from the selection or the end of
 * the object list. Delete, duplicate and connector paste run inside a scope opened on the model's
 * undo stack with a translated label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Topten.GuiKit;
using Topten.GuiKit.Docking;
using Topten.JsonKit;
using Microsoft.Win32;
using System.Net.Http;
using Topten.RichTextKit;
using System.ComponentModel.Design;
using SkiaSharp;
using Topten.GuiKit.DataTransfer;
using Cantabile;
using Cantabile.Core;
using Cantabile.Utils;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Net.Sockets;
using System.Runtime;

public sealed class EditCommands
{
    public EditCommands(IRackItemHost app)
    {
        _app = app;
    }

    IRackItemHost _app;

    [Command("state.allRacksSetReset")]
    [Command("state.allRacksClearReset")]
    void OnResetAllRacks(string commandId)
    {
        // Both command ids share this handler: the set-reset id passes true to
        // SetEmbeddedRacksActive and the clear-reset id passes false.
        bool active = commandId == Strings.CommandId.state_allRacksSetReset;
        _app.GetModel().SetEmbeddedRacksActive(active);
    }

    public IEnumerable<object> GetSelectableItems()
    {
        // The broadest filter, covering plugin hosts, media players, rack hosts and
        // RoutableObject2 items; delete and its state query use it.
        return _app.GetSelectedObjects().Where(x => x is PluginHost || x is RoutableObject2 || x is MediaPlayerRack || x is RackHost2);
    }

    // We can only process a relevent object selection if it contains
    // objects only relavent to our command type. A selection that contains
    // a mix of both root will fail.
    public IEnumerable<object> GetCopyableItems()
    {
        // Example: a rack host A plus a RoutableObject2 routed to A yields just A. Adding a
        // RoutableObject2 routed to an unselected B leaves one item after the removal, so the
        // result is empty and cut, copy and duplicate are disabled.
        var relevant = _app.GetSelectedObjects().Where(x => x is PluginHost || x is MediaPlayerRack || x is RackHost2).ToList();
        var racks    = _app.GetSelectedObjects().OfType<RoutableObject2>().ToList();

        if (relevant.Count == 0)
            return racks;
        else
        {
            racks.RemoveAll(x => relevant.Contains(x.GetRoute()));
            if (racks.Count > 0)
                return Enumerable.Empty<object>();
            else
                return relevant;
        }
    }

    public bool CanPasteFromClipboard()
    {
        // Rack items can always be pasted; a connector list also needs a target, found the same
        // way OnPaste finds it.
        if (DataBundle.QueryClipboardFormat(Strings.DataBundleFormats.RackItems))
            return true;
        if (DataBundle.QueryClipboardFormat(Strings.DataBundleFormats.ConnectorList))
        {
            if (TryGetPasteTarget(out var _, out int _))
                return true;
        }

        return false;
    }


    /// <summary>
    /// Get the index at which pasted items are inserted
    /// </summary>
    /// <returns>The insert index</returns>
    public int GetFirstInsertIndex()
    {
        // Without a RouteListProvider, both this and GetLastInsertIndex fall back to the end of
        // the model's object list.
        if (_app is RouteListProvider provider)
        {
            return provider.GetInsertIndex();
        }
        else
        {
            return _app.GetModel().GetObjects().Count;
        }
    }

    /// <summary>
    /// Get the index at which duplicated items are inserted
    /// </summary>
    /// <returns>The insert index</returns>
    public int GetLastInsertIndex()
    {
        if (_app is RouteListProvider provider)
        {
            return provider.GetNextInsertIndex();
        }
        else
        {
            return _app.GetModel().GetObjects().Count;
        }
    }


    /// <summary>
    /// Get the paste target
    /// </summary>
    public bool TryGetPasteTarget(out RoutableObject rack, out int insertPosition)
    {
        if (_app is RouteListProvider provider)
        {
            return provider.TryGetInsertTarget(out rack, out insertPosition);
        }


        // Without a provider, the target is the single selected item when it is a RoutableObject,
        // and connectors are appended after its existing routes.
        rack = _app.GetSingleSelectedItem() as RoutableObject;
        if (rack != null)
        {
            insertPosition = rack.GetRoutes().Count;
            return true;
        }
        else
        {
            rack = null;
            // -1 marks that there is no position; callers check the return value before using it.
            insertPosition = -1;
            return false;
        }
    }

    public bool TryGetDuplicateTarget(out RoutableObject rack, out int insertPosition)
    {
        if (_app is RouteListProvider provider)
        {
            // With a provider, duplicates go after its last selection instead of at the paste
            // position.
            return provider.TryGetLastSelection(out rack, out insertPosition);
        }
        else
        {
            return TryGetPasteTarget(out rack, out insertPosition);
        }
    }

    [Command("edit.cut")]
    void OnCut()
    {
        OnCopy();
        // Passes the plain delete id, so the cut removes items without keeping their connections.
        OnDelete(Strings.CommandId.edit_delete);
    }

    [CommandState("edit.cut")]
    CommandState OnCutState()
    {
        if (!GetCopyableItems().Any())
            return CommandState.Disabled;

        return CommandState.Normal;
    }


    [Command("edit.copy")]
    void OnCopy()
    {
        List<object> eligibleSelections = GetCopyableItems().ToList();
        // Rack-like objects take precedence: connectors are put on the clipboard only when no
        // RoutableObject is copyable, so a copy never holds both formats.
        List<RoutableObject> rackItems = eligibleSelections.OfType<RoutableObject>().ToList();
        if (rackItems.Count > 0)
        {
            ProjectData data = _app.GetModel().CopyObjects(rackItems, false);
            DataBundle bundle = new DataBundle();
            bundle.Add(Strings.DataBundleFormats.RackItems, Json.Format(data));
            bundle.SetClipboard();
        }
        else
        {
            List<RoutableObject2> items = eligibleSelections.OfType<RoutableObject2>().ToList();
            if (items.Count > 0)
            {
                DataBundle bundle = new DataBundle();
                bundle.Add(Strings.DataBundleFormats.ConnectorList, Json.Format(items));
                bundle.SetClipboard();
            }
        }
    }

    [CommandState("edit.copy")]
    [CommandState("edit.duplicate")]
    CommandState OnCopyState()
    {
        if (!GetCopyableItems().Any())
            return CommandState.Disabled;

        return CommandState.Normal;
    }

    private void PasteRacks(ProjectData items, bool offset)
    {
        foreach (var i in items.objects)
        {
            // Pasted objects and their routes lose their unique ids, so they get new ones when
            // they are added.
            i.UniqueId = 0;
            foreach (var j in i.GetRoutes())
                j.UniqueID = 0;
            if (i is RackHost2 rackPatch)
            {
                // A rack host without a rack file passes with no checks.
                if (rackPatch.GetRackFile() != null)
                {
                    // A linked rack may only be pasted into a song, and only when the song does not
                    // already reference that rack file.
                    if (_app.GetModel().IsSong())
                    {
                        if (_app.GetModel().FindItemForPlayer(rackPatch.GetRackFile()) != null)
                        {
                            MessageBox.Error(Localizer.Translate("ErrorCannotPasteCannotDuplicatePatch", null));
                            // One failing linked rack aborts the whole paste; objects checked
                            // before it already have zeroed ids, but nothing is added to the
                            // model.
                            return;
                        }
                    }

                    else
                    {
                        MessageBox.Error(Localizer.Translate("ErrorCannotPasteCannotAddPatchFromPerformanceMode", null));
                        return;
                    }
                }
            }

        }

        foreach (var rc in items.sourceRoutes)
        {
            // Routes carried alongside the objects lose their unique ids as well.
            rc.Route.UniqueID = 0;
        }

        // Duplicate (offset true) inserts at the next insert index and paste at the first insert
        // index.
        _app.GetModel().PasteObjects(items, offset ? GetLastInsertIndex() : GetFirstInsertIndex());
        MainWindow2.Instance.Activate();
    }

    void PasteConnectors(RoutableObject2[] items, RoutableObject rackItem, int posConnector)
    {
        // Pasted routes lose their unique ids
        foreach (var i in items)
        {
            i.UniqueID = 0;
        }

        // Finally add the rack items
        foreach (var item in items)
        {
            // The position increases with each item, so two connectors pasted at 3 land at 3 and 4
            // in clipboard order.
            _app.GetModel().AddWire(rackItem, item, posConnector++);
        }
    }

    [Command("edit.paste")]
    void OnPaste()
    {
        IDataBundle bundle = DataBundle.FromClipboard();

        // Pasting racks
        if (bundle.QueryFormat(Strings.DataBundleFormats.RackItems))
        {
            // Rack items are checked first, so a bundle holding both formats pastes only the
            // racks; data that parses to null is ignored.
            var items = Json.Parse<ProjectData>(bundle.GetData<string>(Strings.DataBundleFormats.RackItems));
            if (items == null)
                return;

            PasteRacks(items, false);
            return;
        }


        // Pasting connectors
        if (bundle.QueryFormat(Strings.DataBundleFormats.ConnectorList))
        {

            // Ask the strategy for the paste target
            if (!TryGetPasteTarget(out var rackTarget, out int rackPos))
                return;

            // Parsing happens only after a target is found; null data leaves the model untouched.
            var items = Json.Parse<RoutableObject2[]>(bundle.GetData<string>(Strings.DataBundleFormats.ConnectorList));
            if (items == null)
                return;

            // The disposable that Subscribe returns for the undo stack is held while the wires are
            // added and released afterwards.
            using (ObservableExtensions.Subscribe(_app.GetModel().GetUndoStack(), Localizer.Translate("EditKeyboardActionPaste", null)))
            {
                PasteConnectors(items, rackTarget, rackPos);
            }
        }
    }

    [CommandState("edit.paste")]
    CommandState OnPasteState()
    {
        if (!CanPasteFromClipboard())
            return CommandState.Disabled;
        return CommandState.Normal;
    }

    [Command("edit.duplicate")]
    void OnDuplicate()
    {
        List<object> eligibleSelections = GetCopyableItems().ToList();
        List<RoutableObject> rackItems = eligibleSelections.OfType<RoutableObject>().ToList();
        if (rackItems.Count > 0)
        {
            // The JSON clone gives PasteRacks its own copy, so zeroing ids and pasting do not
            // touch the data CopyObjects returned.
            var items = Json.Clone(_app.GetModel().CopyObjects(rackItems, false));
            using (ObservableExtensions.Subscribe(_app.GetModel().GetUndoStack(), Localizer.Translate("EditKeyboardActionDuplicateRack", null)))
            {
                PasteRacks(items, true);
            }
        }
        else
        {
            List<RoutableObject2> connectors = eligibleSelections.OfType<RoutableObject2>().ToList();
            if (connectors.Count > 0)
            {
                // Without a duplicate target, the selected connectors are not duplicated.
                if (TryGetDuplicateTarget(out RoutableObject rackTarget, out int rackPos))
                {
                    using (ObservableExtensions.Subscribe(_app.GetModel().GetUndoStack(), Localizer.Translate("EditKeyboardActionDuplicateConnector", null)))
                    {
                        // Cloning keeps the selected connectors intact, since PasteConnectors
                        // zeroes the ids of the objects it receives.
                        var newConnectors = Json.Clone(connectors);
                        PasteConnectors(newConnectors.ToArray(), rackTarget, rackPos);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Handler for 'delete' and 'deleteKeepConnections'
    /// </summary>
    /// <param name="commandId"></param>
    [Command("edit.delete")]
    [Command("edit.deleteKeepConnections")]
    void OnDelete(string commandId)
    {
        // Filter racks and connectors only

        List<object> eligibleSelections = GetSelectableItems().ToList();

        List<RoutableObject> rackItems = eligibleSelections.OfType<RoutableObject>().ToList();

        // True for edit.delete and false for edit.deleteKeepConnections; RemoveObjects receives it
        // together with each object's index in the model's list.
        var bypass = commandId != Strings.CommandId.edit_deleteKeepConnections ? true : false;

        using (ObservableExtensions.Subscribe(_app.GetModel().GetUndoStack(), Localizer.Translate("EditActionDeleteRacks", null)))
        {
            if (rackItems.Any())
            {
                // Work out connect/remove actions 
                _app.GetModel().RemoveObjects(
                        rackItems.Select(x => _app.GetModel().GetObjects().IndexOf(x)), bypass);
            }

            // Delete explicity selected connectors
            foreach (var i in eligibleSelections.OfType<RoutableObject2>().Where(x => x.GetRoute() != null && !rackItems.Contains(x.GetRoute())))
            {
                // The filter above skips connectors without a route and connectors whose route is
                // among the objects just removed.
                _app.GetModel().RemoveWire(i);
            }
        }
    }

    [CommandState("edit.delete")]
    [CommandState("edit.deleteKeepConnections")]
    CommandState OnDeleteRackState()
    {
        if (!GetSelectableItems().Any())
            return CommandState.Disabled;
        return CommandState.Normal;
    }


    [Command("edit.midiFilters")]
    void OnMidiFilters()
    {
        // The picker resolves a command source from the single selected item; nothing happens when
        // it returns null.
        var source = GenericPickerDialog<IRootedCommandSource>.PickOne(_app.GetSingleSelectedItem());
        if (source != null)
        {
            MidiFilterDialog.Show(source);
        }
    }

    [CommandState("edit.midiFilters")]
    CommandState OnMidiFiltersState()
    {
        // Enabled only when the picker can find a command source for the current selection.
        if (!GenericPickerDialog<IRootedCommandSource>.Exists(_app.GetSingleSelectedItem()))
            return CommandState.Disabled;

        return CommandState.Normal;
    }

    [Command("view.midiMonitor")]
    void OnMidiMonitor()
    {
        var item = GenericPickerDialog<ISearchable>.PickOne(_app.GetSingleSelectedItem());
        if (item != null)
        {
            ApplicationView.ShowForSource(item);
        }
    }

    [CommandState("view.midiMonitor")]
    CommandState OnMidiMonitorState()
    {
        // Enabled only when the picker can find a searchable item for the current selection.
        if (!GenericPickerDialog<ISearchable>.Exists(_app.GetSingleSelectedItem()))
            return CommandState.Disabled;

        return CommandState.Normal;
    }
}
