/*
 * Keeps a RackView in step with a RackDocument by holding one RoutableObjectView per rack object
 * and one ControlAdapter per wire, each in a dictionary keyed by the model object. AttachRack
 * subscribes to rack, undo stack, host port and main window events and builds every view, and it
 * always calls DetachRack first, which removes those subscriptions and clears all views. Rack
 * events add, remove or refresh views. An undo or redo wraps the host in BeginUpdate and EndUpdate
 * while it collects the objects reported as selected, then reselects them. After wiring changes,
 * UpdateConnectionOffsets spreads wires that share a target around zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Racks;

public sealed class RackWiringController
{
    RackView _host;
    RackDocument _rack;
    /// <summary>
    /// Objects reported as selected while an undo or redo runs. Rack_StateLockChanges fills it, and
    /// it is emptied when the history change starts and when it ends.
    /// </summary>
    List<RoutableObject> _selectedRoutableObjects = new List<RoutableObject>();
    /// <summary>
    /// Maps each rack object to its node view. GetRoutableView indexes it directly and throws
    /// KeyNotFoundException for an object without a view.
    /// </summary>
    Dictionary<RoutableObject, RoutableObjectView> _routableViews = new Dictionary<RoutableObject, RoutableObjectView>();
    /// <summary>
    /// Maps each wire to its view, and views are detached before they leave this map.
    /// </summary>
    Dictionary<RoutableObject2, ControlAdapter> _wireViews = new Dictionary<RoutableObject2, ControlAdapter>();

    public RackWiringController(RackView host)
    {
        _host = host;
    }

    public void AttachRack(RackDocument rack)
    {
        // Detaching first means a rack is never subscribed twice, and a null rack leaves the
        // controller detached with all views cleared.
        DetachRack();

        _rack = rack;
        if (rack == null)
            return;

        AppHost.GetInstance().PortsActivated.AddAction(AppHost_PortsChanged, 0);
        MainWindow2.Instance.PortWiringDirty.AddAction(MainWindow_PortWiringDirty, 0);
        _rack.GetUndoStack().ChangingHistory.AddAction(UndoStack_UndoRedoStarting, 0);
        _rack.GetUndoStack().ChangedHistory.AddAction(UndoStack_UndoRedoFinished, 0);
        _rack.loadingStarted.AddAction(Rack_LoadingStarted, 0);
        _rack.resetRequested.AddAction(Rack_ResetRequested, 0);
        _rack.stateLockChanges.AddHandler(Rack_StateLockChanges, 0);
        _rack.removedObjects.AddHandler(RefreshRoutableView, 0);
        _rack.objectAddingAt.AddHandler(Rack_ObjectAddingAt, 0);
        _rack.objectAddedAt.AddHandler(Rack_ObjectAddedAt, 0);
        _rack.objectRemovedAt.AddHandler(Rack_ObjectRemovedAt, 0);
        _rack.removedWires.AddHandler(Rack_RemovedWires, 0);
        _rack.wireAddingAt.Subscribe(Rack_WireAddingAt, 0);
        _rack.wireAddedAt.Subscribe(Rack_WireAddedAt, 0);
        _rack.wiringLayoutChanged.AddAction(Rack_WiringLayoutChanged, 0);

        // All node views are created before any wire view, and offsets are computed only after
        // every wire view exists, because UpdateConnectionOffsets skips wires without a view.
        foreach (var obj in rack.GetObjects())
        {
            CreateRoutableView(obj);
        }

        foreach (var obj in rack.GetObjects())
        {
            foreach (var connection in obj.GetWires())
            {
                CreateConnectionView(connection);
            }
        }

        foreach (var obj in rack.GetObjects())
        {
            UpdateConnectionOffsets(obj);
        }
    }

    void RefreshRoutableView(RoutableObject obj)
    {
        // Throws KeyNotFoundException if obj has no view, since this goes through the dictionary
        // indexer.
        var view = GetRoutableView(obj);
        view.UpdateHiddenPorts();
        _host.RefreshNode(view);
    }

    void Rack_ObjectAddingAt(int index, RoutableObject obj)
    {
        // An object not yet shown is ignored, and only an existing view is refreshed.
        var view = TryGetRoutableView(obj);
        if (view != null)
        {
            _host.RefreshNode(view);
        }
    }

    public void RefreshConnectionView(ControlAdapter view)
    {
        _host.RefreshWire(view);
    }

    void AppHost_PortsChanged()
    {
        foreach (var obj in _rack.GetObjects())
        {
            // Only port provider objects are refreshed, then a single relayout covers them all.
            if (obj.GetObjectKind() == RoutableObjectKind.InputPortProvider || obj.GetObjectKind() == RoutableObjectKind.OutputPortProvider)
            {
                RefreshRoutableView(obj);
            }
        }

        _host.Relayout(true);
    }

    void MainWindow_PortWiringDirty()
    {
        _host.Invalidate();
    }

    void UndoStack_UndoRedoStarting()
    {
        // Selections reported during the undo or redo are collected from empty, and host updates
        // stay batched until UndoStack_UndoRedoFinished calls EndUpdate.
        _selectedRoutableObjects.Clear();
        _host.BeginUpdate();
    }

    void UndoStack_UndoRedoFinished()
    {
        // When nothing was collected, the current selection is left as it is. Otherwise it is
        // cleared and replaced by the collected objects that still have a view.
        if (_selectedRoutableObjects.Count > 0)
        {
            _host.SelectSingle(null);
            foreach (var obj in _selectedRoutableObjects)
            {
                var view = TryGetRoutableView(obj);
                if (view != null)
                {
                    _host.SetSelected(view, true);
                }
            }
        }

        _selectedRoutableObjects.Clear();
        _host.EndUpdate();
        // Relayout runs only while the host is attached.
        if (_host.IsHostAttached)
        {
            _host.Relayout(true);
        }
    }

    void Rack_LoadingStarted()
    {
        // Paired with the EndUpdate call in Rack_ResetRequested.
        _host.BeginUpdate();
    }

    void Rack_ResetRequested()
    {
        _host.EndUpdate();
    }

    void Rack_StateLockChanges(int index, bool selected)
    {
        // The index refers to GetObjects at the time of the event, and deselection reports are
        // ignored.
        if (selected)
        {
            _selectedRoutableObjects.Add(_rack.GetObjects()[index]);
        }
    }

    void Rack_ObjectAddedAt(int index, RoutableObject obj)
    {
        // The node view must exist before offsets are set, because UpdateConnectionOffsets returns
        // early for an object without one.
        CreateRoutableView(obj);
        foreach (var connection in obj.GetWires())
        {
            CreateConnectionView(connection);
        }
        UpdateConnectionOffsets(obj);
    }

    void Rack_ObjectRemovedAt(int index, RoutableObject obj)
    {
        // Wire views are removed before the node view, the reverse of the creation order.
        foreach (var connection in obj.GetWires())
        {
            RemoveConnectionView(connection);
        }
        RemoveRoutableView(obj);
    }

    void Rack_RemovedWires(RoutableObject2 connection)
    {
        UpdateConnectionOffsets(connection.GetRoute());
        _host.RefreshWire(TryGetConnectionView(connection));
    }

    void Rack_WireAddingAt(RoutableObject obj, int index, RoutableObject2 connection)
    {
        CreateConnectionView(connection);
        UpdateConnectionOffsets(obj);
    }

    void Rack_WireAddedAt(RoutableObject obj, int index, RoutableObject2 connection)
    {
        RemoveConnectionView(connection);
        UpdateConnectionOffsets(obj);
    }

    void Rack_WiringLayoutChanged()
    {
        var inputView = GetRoutableView(_rack.GetMainInput());
        inputView?.UpdateHiddenPortPositions();
        var outputView = GetRoutableView(_rack.GetMainOutput());
        outputView?.UpdateHiddenPortPositions();
        _host.RefreshNode(inputView);
        _host.RefreshNode(outputView);
    }

    // Unsubscribe from all rack events
    public void DetachRack()
    {
        // With no rack attached, unsubscribing is skipped but all views are still cleared below.
        if (_rack != null)
        {
            AppHost.GetInstance().PortsActivated.RemoveAction(AppHost_PortsChanged);
            MainWindow2.Instance.PortWiringDirty.RemoveAction(MainWindow_PortWiringDirty);
            _rack.GetUndoStack().ChangingHistory.RemoveAction(UndoStack_UndoRedoStarting);
            _rack.GetUndoStack().ChangedHistory.RemoveAction(UndoStack_UndoRedoFinished);
            _rack.loadingStarted.RemoveAction(Rack_LoadingStarted);
            _rack.resetRequested.RemoveAction(Rack_ResetRequested);
            _rack.stateLockChanges.RemoveHandler(Rack_StateLockChanges);
            _rack.objectAddedAt.RemoveHandler(Rack_ObjectAddedAt);
            _rack.objectRemovedAt.RemoveHandler(Rack_ObjectRemovedAt);
            _rack.objectAddingAt.RemoveHandler(Rack_ObjectAddingAt);
            _rack.removedObjects.RemoveHandler(RefreshRoutableView);
            _rack.wireAddingAt.Unsubscribe(Rack_WireAddingAt);
            _rack.wireAddedAt.Unsubscribe(Rack_WireAddedAt);
            _rack.removedWires.RemoveHandler(Rack_RemovedWires);
            _rack.wiringLayoutChanged.RemoveAction(Rack_WiringLayoutChanged);
        }

        _rack = null;
        _host.ClearAll();
        _routableViews.Clear();
        EnumerableExtensions2.ForEachItem(_wireViews.Values, view => view.Detach());
        _wireViews.Clear();
    }

    void UpdateConnectionOffsets(RoutableObject obj)
    {
        // Objects without a node view get no offsets.
        if (!_routableViews.TryGetValue(obj, out _))
            return;

        // Wires to the same target kind and name share a scale. Positions step by 8 and are
        // centred on zero: with count 3, indices 0, 1 and 2 give -8, 0 and 8; with count 2 they
        // give -4 and 4; a lone wire gets 0.
        foreach (var group in obj.GetWires().GroupBy(c => (c.GetTargetKind(), c.GetTargetName())))
        {
            int count = group.Count();
            int index = 0;
            foreach (var connection in group)
            {
                if (_wireViews.TryGetValue(connection, out var view))
                {
                    view.SetScale(index * 8.0 - (count - 1) * 8.0 / 2.0);
                }
                // The index advances even for a wire without a view, so each view keeps its slot
                // within the group.
                index++;
            }
        }

        // Within a target, wires that also share source and target ports get an offset from the
        // same formula, so one wire's scale and offset can differ.
        foreach (var group in obj.GetWires().GroupBy(c => (c.GetTargetKind(), c.GetTargetName(), c.GetSourcePort(), c.GetTargetPort())))
        {
            int count = group.Count();
            int index = 0;
            foreach (var connection in group)
            {
                if (_wireViews.TryGetValue(connection, out var view))
                {
                    view.SetOffset(index * 8.0 - (count - 1) * 8.0 / 2.0);
                }
                index++;
            }
        }
    }

    public RoutableObjectView CreateRoutableView(RoutableObject obj)
    {
        var view = new RoutableObjectView(this, obj);
        // The indexer assignment replaces any earlier mapping for the same object.
        _routableViews[obj] = view;
        _host.AddNode(view);
        return view;
    }

    public void RemoveRoutableView(RoutableObject obj)
    {
        var view = GetRoutableView(obj);
        _routableViews.Remove(obj);
        _host.RemoveNode(view);
    }

    public ControlAdapter CreateConnectionView(RoutableObject2 connection)
    {
        var view = new ControlAdapter(this, connection);
        _wireViews[connection] = view;
        _host.AddWire(view);
        return view;
    }

    public void RemoveConnectionView(RoutableObject2 connection)
    {
        var view = TryGetConnectionView(connection);
        // The view is detached before it leaves the map and the host.
        view.Detach();
        _wireViews.Remove(connection);
        _host.RemoveWire(view);
    }

    public RoutableObjectView GetRoutableView(RoutableObjectKind kind, string name)
    {
        // Returns null when no rack is attached or the object is not found, and a found object
        // without a view throws.
        var obj = _rack?.FindObject(kind, name);
        if (obj == null)
            return null;
        return GetRoutableView(obj);
    }

    public RoutableObjectView TryGetRoutableView(RoutableObject obj)
    {
        RoutableObjectView view;
        _routableViews.TryGetValue(obj, out view);
        return view;
    }

    public RoutableObjectView GetRoutableView(RoutableObject obj)
    {
        if (obj == null)
            return null;
        return _routableViews[obj];
    }

    public ControlAdapter TryGetConnectionView(RoutableObject2 connection)
    {
        ControlAdapter view;
        if (_wireViews.TryGetValue(connection, out view))
            return view;
        return null;
    }

    public object GetViewValue(object view)
    {
        // Node views yield their port provider and wire views their source, and any other type
        // throws InvalidOperationException.
        var routableView = view as RoutableObjectView;
        if (routableView != null)
            return routableView.GetPortProvider();

        var connectionView = view as ControlAdapter;
        if (connectionView != null)
            return connectionView.GetSource();

        throw new InvalidOperationException(StringDecoder.GetString(1409889048));
    }

    public void ShiftWiringPositions(double delta)
    {
        // Requires an attached rack. WiredNodeBase objects keep their position, while all others
        // move by delta.
        foreach (var obj in _rack.GetObjects())
        {
            if (!(obj is WiredNodeBase))
            {
                obj.WiringPositionX += delta;
            }
        }
    }
}
