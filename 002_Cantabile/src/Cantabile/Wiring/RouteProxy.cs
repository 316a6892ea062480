/*
 * Presents a rack Route as a wiring-view Wire. Its end components are looked up through the
 * ProxySet on every read, port names and kind come from the route, and the curve insets are stored
 * on the route itself. Setters for endpoints, ports and kind throw, so the wire's connections
 * change only through the route.
 */
using System;
using Cantabile.Racks;

namespace Cantabile.Wiring
{
    public class RouteProxy : Wire
    {
        public RouteProxy(ProxySet set, Route route)
        {
            _route = route;
            _proxySet = set;
        }

        public Route Route { get { return _route; } }

        public override string ToString()
        {
            return string.Format("{0}.{1} -> {2}.{3}", SourceComponent, SourcePort, TargetComponent, TargetPort);
        }

        public override Component SourceComponent
        {
            // The source is the route owner's proxy, or null if the owner has none.
            get => _proxySet.TryGetObjectProxy(_route.Owner);
            set => throw new InvalidOperationException();
        }

        /// <summary>
        /// The target is found by kind and name on each read, so it is null when the route has no
        /// target name, no rack is attached or nothing matches.
        /// </summary>
        public override Component TargetComponent
        {
            get 
            {
                if (_proxySet == null)
                    return null;
                if (_route == null)
                    return null;
                if (_route.TargetName == null)
                    return null;
                return _proxySet.GetObjectProxy(_route.TargetKind, _route.TargetName);
            }
            set => throw new InvalidOperationException();
        }

        // Source port name
        public override string SourcePort
        {
            get => _route.SourcePort;
            set => throw new InvalidOperationException();
        }

        // Target port name
        public override string TargetPort
        {
            get => _route.TargetPort;
            set => throw new InvalidOperationException();
        }

        public override string Kind
        {
            // Any MidiRoute reports "MIDI"; every other route reports "Audio".
            get => _route is MidiRoute ? "MIDI" : "Audio";
            set => throw new InvalidOperationException();
        }

        // Starting position of the curve
        public override double StartCurveInset
        {
            get => _route.WiringStartInset;
            set => _route.WiringStartInset = value;
        }

        // Ending position of the curve
        public override double EndCurveInset
        {
            get => _route.WiringEndInset;
            set => _route.WiringEndInset = value;
        }

        // Is the wire currently disabled?
        public override bool IsDisabled
        {
            // Disabled when the state comes after Active in the enum order, or when the route is
            // switched off.
            get => _route.State > RouteState.Active || _route.Enabled == false;
        }

        ProxySet _proxySet;
        Route _route;
    }
}
