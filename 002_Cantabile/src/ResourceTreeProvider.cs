/*
 * Publishes the host's MIDI ports as a tree of bindable resources and turns string keys back into
 * live endpoints. Each key is one of four kinds: the fixed default-output key, or a name that
 * carries the route, router or loopback prefix. GetChildren lists these keys for the enabled
 * ports. Translate and Format rewrite the text that follows a prefix. FindBinding and FindTarget
 * look up the named port when they are called and return null when no port has that name.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ResourceTreeProvider : ValueBinding
{
    static readonly string DefaultOutputKey = StringDecoder.GetString(1410066329);
    static readonly string RoutePrefix = StringDecoder.GetString(1410069715);
    static readonly string RouterPrefix = StringDecoder.GetString(1410069753);
    static readonly string LoopbackPrefix = StringDecoder.GetString(1410069737);

    private AppHost _host;

    public ResourceTreeProvider(AppHost host)
        : base(StringDecoder.GetString(1410072389), Localizer.Translate(StringDecoder.GetString(1410065927), null))
    {
        _host = host;
    }

    /// <summary>
    /// This is an iterator, so the host is queried again each time the result is enumerated, and
    /// the list follows ports as they are enabled or disabled. The default-output entry always
    /// comes first, then the input ports, then the output ports, then any loopbacks.
    /// </summary>
    public override IEnumerable<ResourceEntry> GetChildren()
    {
        yield return new ResourceEntry
        {
            name = DefaultOutputKey,
            path = StringDecoder.GetString(1410066358),
            data = ItemKind.Output,
        };

        foreach (var route in _host.GetMidiInputPorts().Where(x => x.Enabled))
        {
            yield return new ResourceEntry
            {
                name = RoutePrefix + route.GetName(),
                path = route.GetName() + Localizer.Translate(StringDecoder.GetString(1410066394), null),
                data = ItemKind.Route,
            };
        }

        foreach (var router in _host.GetMidiOutputPorts().Where(x => x.Enabled))
        {
            yield return new ResourceEntry
            {
                name = RouterPrefix + router.GetName(),
                path = router.GetName() + Localizer.Translate(StringDecoder.GetString(1410066406), null),
                data = ItemKind.Router,
            };
        }

        // Loopback entries appear only while the host shows loopback ports, and only for routes that
        // have it turned on.
        if (_host.GetShowLoopbackPorts())
        {
            // A loopback entry takes the route's name but is tagged as an output. FindTarget
            // resolves it to the route's loopback bus.
            foreach (var route in _host.GetMidiInputPorts().Where(x => x.Enabled && x.EnableLoopback))
            {
                yield return new ResourceEntry
                {
                    name = LoopbackPrefix + route.GetName(),
                    path = route.GetName() + Localizer.Translate(StringDecoder.GetString(1410066417), null),
                    data = ItemKind.Output,
                };
            }
        }
    }

    /// <summary>
    /// The route prefix is tested before the router prefix, so a key that matches both takes the
    /// route branch. In each branch the name after the first three or four characters is resolved
    /// against the matching port list, and the key's own prefix is put back in front.
    /// </summary>
    public override string Translate(string key)
    {
        if (string.IsNullOrEmpty(key))
            return key;

        if (key.StartsWith(RoutePrefix))
            return RoutePrefix + IndicatorDefinition.ResolveName(_host.GetMidiInputPorts(), key.Substring(3));

        if (key.StartsWith(RouterPrefix))
            return RouterPrefix + IndicatorDefinition.ResolveName(_host.GetMidiOutputPorts(), key.Substring(4));

        return base.Translate(key);
    }

    /// <summary>
    /// Keys without either prefix fall through to the base formatting.
    /// </summary>
    public override string Format(string key)
    {
        // Keeps each prefix together with the name that follows.
        if (key.StartsWith(RoutePrefix))
            return RoutePrefix + key.Substring(3);

        if (key.StartsWith(RouterPrefix))
            return RouterPrefix + key.Substring(4);

        return base.Format(key);
    }

    /// <summary>
    /// Only route and router keys give a source; any other key, including the default-output and
    /// loopback keys, yields null. Each lambda captures the port object found now, so later calls
    /// fetch that port's current chain or mix node.
    /// </summary>
    public override IBindingSource FindBinding(string key)
    {
        if (string.IsNullOrEmpty(key))
            return null;

        if (key.StartsWith(RoutePrefix))
        {
            var route = (MidiRoute)IndicatorDefinition.FindByName(_host.GetMidiInputPorts(), key.Substring(3));
            if (route == null)
                return null;
            return new MidiHookBinding(() => route.GetRootChain());
        }

        if (key.StartsWith(RouterPrefix))
        {
            var router = (ChannelRouter)IndicatorDefinition.FindByName(_host.GetMidiOutputPorts(), key.Substring(4));
            if (router == null)
                return null;
            return new MidiHookBinding(() => router.GetMixNode());
        }

        return null;
    }

    /// <summary>
    /// The router of the MIDI output port marked as the default one (null when none is), as the
    /// default audio output port is found.
    /// </summary>
    MidiOutputNode GetDefaultOutputNode()
    {
        return _host.GetMidiOutputPorts().FirstOrDefault(x => x.Default)?.GetRouter();
    }

    /// <summary>
    /// Resolves a key to an event trigger. Only the router branch passes a name to the trigger; the
    /// others pass null.
    /// </summary>
    public override IBindingTarget FindTarget(string key)
    {
        if (string.IsNullOrEmpty(key))
            return null;

        if (key == DefaultOutputKey)
            return new MidiEventTrigger(null, GetDefaultOutputNode);

        if (key.StartsWith(RoutePrefix))
        {
            var route = (MidiRoute)IndicatorDefinition.FindByName(_host.GetMidiInputPorts(), key.Substring(3));
            if (route == null)
                return null;
            return new MidiEventTrigger(null, () => route.GetMergeBus());
        }

        if (key.StartsWith(RouterPrefix))
        {
            var router = (ChannelRouter)IndicatorDefinition.FindByName(_host.GetMidiOutputPorts(), key.Substring(4));
            if (router == null)
                return null;
            return new MidiEventTrigger(router.GetName(), () => router.GetRouter());
        }

        // The name starts nine characters into the key. A route without loopback enabled gives no
        // target, just like a missing route.
        if (key.StartsWith(LoopbackPrefix))
        {
            var route = (MidiRoute)IndicatorDefinition.FindByName(_host.GetMidiInputPorts(), key.Substring(9));
            if (route == null || !route.EnableLoopback)
                return null;
            return new MidiEventTrigger(null, () => route.GetLoopbackBus());
        }

        return null;
    }
}
