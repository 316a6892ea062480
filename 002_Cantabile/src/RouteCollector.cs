/*
 * Works out which plugin ports in a rack document are named by routes, and takes port entries off
 * their owners. CollectFilteredRoutes starts from every port of the hosts the predicate accepts.
 * It then strikes each port that a route names as source or target, either in its live settings or
 * in a saved per-state setting, so only unreferenced ports remain. CollectRoutes walks the same
 * routes but gathers the referenced ports instead. RemoveRoutes takes such a list, groups it by
 * each entry's GetDocument result, and writes back that owner's port lists with the listed entries
 * taken out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Racks;

internal sealed class RouteCollector
{
    public static List<IDocumentRef> CollectFilteredRoutes(RackDocument document, Func<PluginHost, bool> predicate)
    {
        // These sets hold the candidates; whatever is left in them after the route walk is
        // returned. Striking the same port twice is harmless, since HashSet.Remove on a missing
        // item just returns false.
        var removableEventPorts = new HashSet<PluginItemBase>();
        var hiddenEventPorts = new HashSet<PluginItemBase>();
        var removableAudioPorts = new HashSet<ChannelGroup>();
        var hiddenAudioPorts = new HashSet<ChannelGroup>();

        // Each port goes into exactly one of two sets, inputs and outputs, so a route's target
        // strikes only inputs and its source only outputs.
        foreach (var host in document.GetObjects().OfType<PluginHost>().Where(predicate))
        {
            foreach (var port in host.GetAudioPorts())
            {
                if (port.IsInput())
                    removableAudioPorts.Add(port);
                else
                    hiddenAudioPorts.Add(port);
            }
            foreach (var port in host.GetMidiPorts())
            {
                if (port.IsInput())
                    removableEventPorts.Add(port);
                else
                    hiddenEventPorts.Add(port);
            }
        }

        // Strikes the MIDI folder that a route's target points at. The target is looked up by kind
        // and name, and a result that is missing or isn't a PluginHost is ignored. Only the
        // removable event set is touched.
        void RemoveEventLink(RoutableObjectKind kind, string name, string portName)
        {
            var target = document.FindObject(kind, name) as PluginHost;
            if (target == null)
                return;
            var folder = target.FindMidiFolderByName(target.ResolveMidiFolderName(portName));
            if (folder != null)
                removableEventPorts.Remove(folder);
        }

        // Strikes a route's source MIDI port from both event sets, so a port named as a source is
        // dropped whichever set it was placed in.
        void RemoveEventPort(RoutableObject owner, string portName)
        {
            var host = owner as PluginHost;
            if (host == null)
                return;
            var port = host.FindMidiPortByName(portName);
            if (port != null)
            {
                removableEventPorts.Remove(port);
                hiddenEventPorts.Remove(port);
            }
        }

        // Audio counterpart of RemoveEventLink: the resolved target folder is struck from the
        // removable audio set only.
        void RemoveAudioLink(RoutableObjectKind kind, string name, string portName)
        {
            var target = document.FindObject(kind, name) as PluginHost;
            if (target == null)
                return;
            var folder = target.FindAudioFolderByName(target.ResolveAudioPortName(portName));
            if (folder != null)
                removableAudioPorts.Remove(folder);
        }

        // A source audio port is struck from the hidden audio set only; the removable audio set is
        // cleared solely through targets.
        void RemoveAudioPort(RoutableObject owner, string portName)
        {
            var host = owner as PluginHost;
            if (host == null)
                return;
            var port = host.FindAudioPortByName(portName);
            if (port != null)
                hiddenAudioPorts.Remove(port);
        }

        // Every object in the document is walked, not just the hosts the predicate accepts,
        // because a route from any object can name a candidate port. Example: host H has audio
        // input In1 and output Out1, and a route runs from Out1 to another host. Out1 leaves
        // hiddenAudioPorts, and if no route's target resolves to In1, the result holds only In1.
        foreach (RoutableObject obj in document.GetObjects())
        {
            foreach (RoutableObject2 route in obj.GetRoutes())
            {
                if (route is RouteConfig)
                {
                    RemoveEventLink(route.GetTargetKind(), route.GetTargetName(), route.GetTargetPort());
                    RemoveEventPort(obj, route.GetSourcePort());
                    // The sequence carries both the flag bits and the saved settings for each
                    // state. Bit 4 makes each saved target count and bit 2 each saved source. With
                    // neither bit set, the loop below strikes nothing, and only the live target
                    // and source above apply.
                    var flags = ((ISourceBundle)route).GetSequence();
                    // One saved state per document state, looked up by the state's id; states
                    // the route holds nothing for come back null and are dropped.
                    var states = document.GetStateList()
                        .Select(s => (RouteConfig.SavedState)flags.GetValue(s.GetId()))
                        .Where(s => s != null);
                    foreach (var state in states)
                    {
                        if (flags.HasFlag(4L))
                            RemoveEventLink(state.targetKind, state.targetName, state.targetPort);
                        if (flags.HasFlag(2L))
                            RemoveEventPort(obj, state.sourcePort);
                    }
                }
                // Audio routes follow the same steps against the audio sets, reading the saved
                // target through TargetPort.
                if (route is AudioRouteObject)
                {
                    RemoveAudioLink(route.GetTargetKind(), route.GetTargetName(), route.GetTargetPort());
                    RemoveAudioPort(obj, route.GetSourcePort());
                    var flags = ((ISourceBundle)route).GetSequence();
                    var states = document.GetStateList()
                        .Select(s => (AudioRouteObject.RouteState)flags.GetValue(s.GetId()))
                        .Where(s => s != null);
                    foreach (var state in states)
                    {
                        if (flags.HasFlag(4L))
                            RemoveAudioLink(state.targetKind, state.targetName, state.TargetPort);
                        if (flags.HasFlag(2L))
                            RemoveAudioPort(obj, state.sourcePort);
                    }
                }
            }
        }

        // Groups come out in this order: removable audio, hidden audio, removable event, hidden
        // event. Within a group the order is whatever the HashSet enumerates, which isn't defined.
        var result = new List<IDocumentRef>();
        result.AddRange(removableAudioPorts);
        result.AddRange(hiddenAudioPorts);
        result.AddRange(removableEventPorts);
        result.AddRange(hiddenEventPorts);
        return result;
    }

    /// <summary>
    /// Uses the same lookups as CollectFilteredRoutes, but adds each port a route names instead of
    /// striking it. The walk covers every object in the document and both live and flagged saved
    /// settings.
    /// </summary>
    public static List<IDocumentRef> CollectRoutes(RackDocument document, Func<PluginHost, bool> predicate)
    {
        // One set serves both audio and MIDI entries, so a port named by several routes or states
        // appears once.
        var collected = new HashSet<IDocumentRef>();

        // Unlike the filtered variant, targets and sources land in one set with no input/output
        // split.
        void AddEventLink(RoutableObjectKind kind, string name, string portName)
        {
            var target = document.FindObject(kind, name) as PluginHost;
            if (target == null)
                return;
            var folder = target.FindMidiFolderByName(target.ResolveMidiFolderName(portName));
            if (folder != null)
                collected.Add(folder);
        }

        void AddEventPort(RoutableObject owner, string portName)
        {
            var host = owner as PluginHost;
            if (host == null)
                return;
            var port = host.FindMidiPortByName(portName);
            if (port != null)
                collected.Add(port);
        }

        void AddAudioLink(RoutableObjectKind kind, string name, string portName)
        {
            var target = document.FindObject(kind, name) as PluginHost;
            if (target == null)
                return;
            var folder = target.FindAudioFolderByName(target.ResolveAudioPortName(portName));
            if (folder != null)
                collected.Add(folder);
        }

        void AddAudioPort(RoutableObject owner, string portName)
        {
            var host = owner as PluginHost;
            if (host == null)
                return;
            var port = host.FindAudioPortByName(portName);
            if (port != null)
                collected.Add(port);
        }

        foreach (RoutableObject obj in document.GetObjects())
        {
            foreach (RoutableObject2 route in obj.GetRoutes())
            {
                if (route is RouteConfig)
                {
                    AddEventLink(route.GetTargetKind(), route.GetTargetName(), route.GetTargetPort());
                    AddEventPort(obj, route.GetSourcePort());
                    var flags = ((ISourceBundle)route).GetSequence();
                    var states = document.GetStateList()
                        .Select(s => (RouteConfig.SavedState)flags.GetValue(s.GetId()))
                        .Where(s => s != null);
                    foreach (var state in states)
                    {
                        if (flags.HasFlag(4L))
                            AddEventLink(state.targetKind, state.targetName, state.targetPort);
                        if (flags.HasFlag(2L))
                            AddEventPort(obj, state.sourcePort);
                    }
                }
                if (route is AudioRouteObject)
                {
                    AddAudioLink(route.GetTargetKind(), route.GetTargetName(), route.GetTargetPort());
                    AddAudioPort(obj, route.GetSourcePort());
                    var flags = ((ISourceBundle)route).GetSequence();
                    var states = document.GetStateList()
                        .Select(s => (AudioRouteObject.RouteState)flags.GetValue(s.GetId()))
                        .Where(s => s != null);
                    foreach (var state in states)
                    {
                        if (flags.HasFlag(4L))
                            AddAudioLink(state.targetKind, state.targetName, state.TargetPort);
                        if (flags.HasFlag(2L))
                            AddAudioPort(obj, state.sourcePort);
                    }
                }
            }
        }

        // The list order follows the set's enumeration and carries no meaning.
        return collected.ToList();
    }

    /// <summary>
    /// Each entry's GetDocument result is treated as the owner whose audio and MIDI port lists hold
    /// it.
    /// </summary>
    public static void RemoveRoutes(List<IDocumentRef> routes)
    {
        // The distinct owners are fixed up front, so each owner's lists are rebuilt once however
        // many entries point at it.
        foreach (var owner in routes.Select(x => x.GetDocument()).Distinct().ToList())
        {
            // Removals go into copies made by ToList, and each original list is replaced only
            // through the setter; a null list stays null.
            var audioPorts = owner.GetAudioPorts();
            List<ChannelGroup> audioPortsCopy;
            if (audioPorts == null)
                audioPortsCopy = null;
            else
                audioPortsCopy = audioPorts.ToList();
            var midiPorts = owner.GetMidiPorts();
            List<PluginItemBase> midiPortsCopy;
            if (midiPorts == null)
                midiPortsCopy = null;
            else
                midiPortsCopy = midiPorts.ToList();
            bool midiChanged = false;
            bool audioChanged = false;
            foreach (var route in routes.Where(x => x.GetDocument() == owner))
            {
                // IsActive picks the list: true removes the entry from the MIDI copy, false from
                // the audio copy.
                if (route.IsActive())
                {
                    midiPortsCopy.Remove(route as PluginItemBase);
                    midiChanged = true;
                }
                else
                {
                    audioPortsCopy.Remove(route as ChannelGroup);
                    audioChanged = true;
                }
            }
            // A list is written back only when at least one entry was sent to it, even if Remove
            // found nothing. An owner whose entries all go to one kind leaves the other list
            // untouched.
            if (audioChanged)
                owner.SetAudioPorts(audioPortsCopy);
            if (midiChanged)
                owner.SetMidiPorts(midiPortsCopy);
        }
    }
}
