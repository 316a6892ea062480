/*
 * Keeps a wiring view in step with a rack by giving each routable object an ObjectProxy component
 * and each route a RouteProxy wire, both keyed by the rack's own model objects. BuildProxies drops
 * any earlier state, subscribes to the rack, its undo manager and the app's show-ports event, then
 * builds proxies for what the rack already holds. Later rack events add, remove or refresh single
 * proxies. Selection requests raised inside an undo operation are queued and applied when it ends.
 * Reset undoes the subscriptions and empties both the view and the maps.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;
using Cantabile.Racks;

namespace Cantabile.Wiring
{
    public class ProxySet
    {
        public ProxySet(WiringView wiringView)
        {
            _wiringView = wiringView;
        }
        /// <summary>
        /// Passing null leaves the set empty and subscribed to nothing, because Reset runs before
        /// the null check.
        /// </summary>
        public void BuildProxies(RackBase rack)
        {
            // Clear
            Reset();

            _rack = rack;
            if (rack == null)
                return;

            CantabileApp.Instance.ShowPortsChanged += OnShowPortsChanged;

            // Hook rack events
            _rack.UndoManager.StartOperation += OnStartUndoOperation;
            _rack.UndoManager.EndOperation += OnEndUndoOperation;
            _rack.SelectObject += OnSelectObject;
            _rack.ObjectPortsChanged += OnObjectPortsChanged;
            _rack.ObjectUpdateDisplay += OnObjectUpdateDisplay;
            _rack.ObjectAdded += OnObjectAdded;
            _rack.ObjectRemoved += OnObjectRemoved;
            _rack.RouteUpdateDisplay += OnRouteUpdateDisplay;
            _rack.RouteAdded += OnRouteAdded;
            _rack.RouteRemoved += OnRouteRemoved;

            // Create objects
            foreach (var o in _rack.Objects)
            {
                this.AddObject(o);
            }

            // And go
            foreach (var o in _rack.Objects)
            {
                // Wires are created only after every object has a proxy, since a RouteProxy looks
                // up its source and target components through this set.
                foreach (var r in o.Routes)
                {
                    this.AddRoute(r);
                }
            }
        }

        /// <summary>
        /// The object must already have a proxy: GetObjectProxy indexes the map directly and throws
        /// KeyNotFoundException for an unknown object.
        /// </summary>
        void OnObjectPortsChanged(RoutableObject o)
        {
            var obj = GetObjectProxy(o);
            obj.Update();
            _wiringView.UpdateComponent(obj);
        }

        /// <summary>
        /// Unlike a ports change, a display refresh for an object with no proxy is silently
        /// ignored.
        /// </summary>
        void OnObjectUpdateDisplay(int index, RoutableObject o)
        {
            var obj = TryGetObjectProxy(o);
            if (obj != null)
            {
                _wiringView.UpdateComponent(obj);
            }
        }

        /// <summary>
        /// Only input-port and output-port objects are refreshed, then the whole view is re-laid
        /// out.
        /// </summary>
        void OnShowPortsChanged()
        {
            foreach (var o in _rack.Objects)
            {
                if (o.Kind == RoutableObjectKind.InputPorts || o.Kind == RoutableObjectKind.OutputPorts)
                {
                    OnObjectPortsChanged(o);
                }
            }
            _wiringView.AutoArrange(true);
        }


        /// <summary>
        /// Starting an undo operation discards selections queued by an earlier one.
        /// </summary>
        void OnStartUndoOperation()
        {
            _objectsToSelect.Clear();
        }

        /// <summary>
        /// Queued objects replace the current selection only if at least one was queued; objects
        /// that lost their proxy during the operation are skipped. The queue is emptied either way,
        /// and auto-arrange runs only while the view has a host.
        /// </summary>
        void OnEndUndoOperation()
        {
            if (_objectsToSelect.Count > 0)
            {
                _wiringView.SetSelection(null);

                foreach (var o in _objectsToSelect)
                {
                    var obj = TryGetObjectProxy(o);
                    if (obj != null)
                    {
                        _wiringView.SetSelected(obj, true);
                    }
                }
            }
            _objectsToSelect.Clear();

            if (_wiringView.IsHostAttached)
            {
                _wiringView.AutoArrange(true);
            }
        }

        /// <summary>
        /// Position indexes the rack's object list at the time of the event; deselect requests are
        /// not queued.
        /// </summary>
        void OnSelectObject(int position, bool select)
        {
            if (select)
            {
                _objectsToSelect.Add(_rack.Objects[position]);
            }
        }

        /// <summary>
        /// A newly added object may already carry routes, so its wires are created along with it.
        /// </summary>
        void OnObjectAdded(int index, RoutableObject o)
        {
            AddObject(o);

            foreach (var r in o.Routes)
            {
                AddRoute(r);
            }
        }

        /// <summary>
        /// Routes are removed before their object so no wire is left attached to a component that
        /// is gone.
        /// </summary>
        void OnObjectRemoved(int index, RoutableObject o)
        {
            foreach (var r in o.Routes)
            {
                RemoveRoute(r);
            }
            RemoveObject(o);
        }

        void OnRouteUpdateDisplay(Route r)
        {
            _wiringView.UpdateWire(GetRouteProxy(r));
        }

        void OnRouteAdded(RoutableObject o, int index, Route r)
        {
            AddRoute(r);
        }

        void OnRouteRemoved(RoutableObject o, int index, Route r)
        {
            RemoveRoute(r);
        }

        /// <summary>
        /// View content and both maps are cleared even when no rack was attached.
        /// </summary>
        public void Reset()
        {
            // Can be called mulitple times, more than strictly needed by BuildProxies,
            // so this guard avoids unsubscribing multiple times
            if (_rack != null)
            {
                // Unhook events
                CantabileApp.Instance.ShowPortsChanged -= OnShowPortsChanged;
                _rack.UndoManager.StartOperation -= OnStartUndoOperation;
                _rack.UndoManager.EndOperation -= OnEndUndoOperation;
                _rack.SelectObject -= OnSelectObject;
                _rack.ObjectAdded -= OnObjectAdded;
                _rack.ObjectRemoved -= OnObjectRemoved;
                _rack.ObjectUpdateDisplay -= OnObjectUpdateDisplay;
                _rack.ObjectPortsChanged -= OnObjectPortsChanged;
                _rack.RouteAdded -= OnRouteAdded;
                _rack.RouteRemoved -= OnRouteRemoved;
                _rack.RouteUpdateDisplay -= OnRouteUpdateDisplay;
            }
            _rack = null;

            // Clear
            _wiringView.ResetContent();
            _objectProxies.Clear();
            _routeProxies.Clear();
        }

        /// <summary>
        /// Assigning through the indexer overwrites any earlier map entry for the same object.
        /// </summary>
        public ObjectProxy AddObject(RoutableObject o)
        {
            var item = new ObjectProxy(this, o);
            _objectProxies[o] = item;
            _wiringView.AddComponent(item);
            return item;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the object has no proxy.
        /// </summary>
        public void RemoveObject(RoutableObject o)
        {
            var item = GetObjectProxy(o);
            _objectProxies.Remove(o);
            _wiringView.RemoveComponent(item);
        }

        public RouteProxy AddRoute(Route r)
        {
            var item = new RouteProxy(this, r);
            _routeProxies[r] = item;
            _wiringView.AddWire(item);
            return item;
        }

        /// <summary>
        /// An unknown route yields a null proxy, and Dictionary.Remove on a missing key just
        /// returns false.
        /// </summary>
        public void RemoveRoute(Route r)
        {
            var item = GetRouteProxy(r);
            _routeProxies.Remove(r);
            _wiringView.RemoveWire(item);
        }

        /// <summary>
        /// Returns null when no rack is attached or the rack finds no object of that kind and name.
        /// </summary>
        public ObjectProxy GetObjectProxy(RoutableObjectKind kind, string name)
        {
            var o = _rack?.FindObject(kind, name);
            if (o == null)
                return null;
            return GetObjectProxy(o);
        }

        /// <summary>
        /// Returns null when the object has no proxy, as TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        public ObjectProxy TryGetObjectProxy(RoutableObject o)
        {
            ObjectProxy obj;
            _objectProxies.TryGetValue(o, out obj);
            return obj;
        }

        /// <summary>
        /// A null object gives null; any other object must have a proxy or the indexer throws.
        /// </summary>
        public ObjectProxy GetObjectProxy(RoutableObject o)
        {
            if (o == null)
                return null;
            return _objectProxies[o];
        }

        public RouteProxy GetRouteProxy(Route r)
        {
            RouteProxy proxy;
            if (_routeProxies.TryGetValue(r, out proxy))
                return proxy;
            return null;
        }

        /// <summary>
        /// Maps a view item back to its model object; anything other than the two proxy types
        /// throws.
        /// </summary>
        public object GetObjectFromProxy(object o)
        {
            var objectProxy = o as ObjectProxy;
            if (objectProxy != null)
            {
                return objectProxy.RoutableObject;
            }

            var routeProxy = o as RouteProxy;
            if (routeProxy != null)
            {
                return routeProxy.Route;
            }

            throw new InvalidOperationException("Unknown wiring object proxy");
        }

        WiringView _wiringView;
        RackBase _rack;
        /// <summary>
        /// Objects asked to be selected between an undo operation's start and end events.
        /// </summary>
        List<RoutableObject> _objectsToSelect = new List<RoutableObject>();
        Dictionary<RoutableObject, ObjectProxy> _objectProxies = new Dictionary<RoutableObject, ObjectProxy>();
        Dictionary<Route, RouteProxy> _routeProxies = new Dictionary<Route, RouteProxy>();
    }
}
