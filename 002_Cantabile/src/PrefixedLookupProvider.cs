/*
 * Extends a value binding with entries from a remote root: set names under setlist: and visible
 * live-set names under livesets:. GetChildren lists them after the base entries when the remote
 * feature is enabled, and Format keeps their prefixes. FindBinding and FindTarget turn them into
 * objects that look the item up by uid on the remote root's current wiring path each time they are
 * used. Until SetSource supplies a root, only the base behaviour applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal abstract class PrefixedLookupProvider : ValueBinding
{
    /// <summary>
    /// Null until SetSource is called; each remote-specific path checks it before use.
    /// </summary>
    private RoutableObject remoteRoot;
    public static Action<RoutableObject> SourceRegistered;

    public PrefixedLookupProvider(string url, string name) : base(url, name)
    {
    }

    protected void SetSource(RoutableObject remoteRoot)
    {
        this.remoteRoot = remoteRoot;
    }

    public override IEnumerable<ResourceEntry> GetChildren()
    {
        // With the remote feature off, not even the base children are listed.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.EnableRemote))
        {
            yield break;
        }

        foreach (var i in base.GetChildren())
        {
            yield return i;
        }

        if (remoteRoot == null)
        {
            yield break;
        }

        foreach (var s in remoteRoot.GetMidiFolderNames(true))
        {
            yield return new ResourceEntry
            {
                name = "setlist:" + s,
                path = @"Set: " + s,
                data = ItemKind.Set
            };
        }

        // Live sets are listed only when IsNameVisible accepts the name.
        foreach (var s in from x in remoteRoot.GetMidiPortNames(true) where IsAvailable(x) select x)
        {
            yield return new ResourceEntry
            {
                name = "livesets:" + s,
                path = @"Live set: " + s,
                data = ItemKind.Live
            };
        }
    }

    public override string Translate(string match_text)
    {
        return base.Translate(match_text);
    }

    /// <summary>
    /// Keeps the set and live-set prefixes. The lengths 8 and 9 match "setlist:" and "livesets:".
    /// </summary>
    public override string Format(string value)
    {
        // For example "setlist:Encore" comes back as "setlist:Encore" rather than going through
        // base formatting.
        if (value.StartsWith("setlist:"))
        {
            return "setlist:" + value.Substring(8);
        }

        if (value.StartsWith("livesets:"))
        {
            return "livesets:" + value.Substring(9);
        }

        return base.Format(value);
    }

    public override IBindingSource FindBinding(string s)
    {
        if (s == null)
        {
            return null;
        }

        if (remoteRoot != null && s.StartsWith("livesets:"))
        {
            // The name is resolved to a uid once, here; the delegate then resolves that uid
            // against the wiring path on every call, giving null when there is no wiring path. The
            // cast throws if the value isn't an ObservableItemHost.
            var uid = remoteRoot.FindMidiPortName(s.Substring(9));
            return new MidiHookBinding(() =>
            {
                var session = remoteRoot.GetWiringPath();
                return (ObservableItemHost)session?.ResolveValue(NodeKind.Application, uid);
            });
        }

        return base.FindBinding(s);
    }

    public override IBindingTarget FindTarget(string s)
    {
        if (s == null)
        {
            return null;
        }

        if (remoteRoot != null && s.StartsWith("setlist:"))
        {
            var uid = remoteRoot.ResolveMidiFolderName(s.Substring(8));
            return new MidiEventTrigger(null, () =>
            {
                var session = remoteRoot.GetWiringPath();
                // Unlike FindBinding, the as cast gives null rather than throwing when the value
                // is not a MidiOutputNode.
                return session?.ResolveValue(NodeKind.Live, uid) as MidiOutputNode;
            });
        }

        return base.FindTarget(s);
    }

    private bool IsAvailable(string x)
    {
        return remoteRoot.IsNameVisible(x);
    }
}
