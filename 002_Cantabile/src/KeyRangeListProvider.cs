using System.Collections.Generic;
using System.Linq;
using Cantabile;

/// <summary>
/// Pushes split ranges to web clients and sends an event only when the computed list differs from
/// the last one sent.
/// </summary>
internal sealed class KeyRangeListProvider : HttpRouter
{
    private List<KeyRangeEntry> _keyRanges;

    public KeyRangeListProvider()
    {
    }

    public override void OnEnter()
    {
        // Subscribed only while clients are attached; OnClose must unsubscribe the same delegate.
        AppHost.GetInstance().setListSongsChanged.AddHandler(OnRoutesChanged, 0);
        base.OnEnter();
    }

    public override void OnClose()
    {
        AppHost.GetInstance().setListSongsChanged.RemoveHandler(OnRoutesChanged);
        base.OnClose();
    }

    private void OnRoutesChanged(List<RouteConfig> routes)
    {
        var keyRanges = BuildKeyRanges(routes);
        if (!AreEqual(keyRanges, _keyRanges))
        {
            // The field holds the last list sent, so the next change compares against what clients
            // have.
            _keyRanges = keyRanges;
            SendEvent(StringDecoder.GetString(1409971917), new ResponseData<List<KeyRangeEntry>>(_keyRanges));
        }
    }

    private List<KeyRangeEntry> BuildKeyRanges(List<RouteConfig> routes)
    {
        return routes
            .Where(x => x.KeyRangeMin != 0 || x.KeyRangeMax != 127)
            .Select(CreateEntry)
            .ToList();
    }

    private static KeyRangeEntry CreateEntry(RouteConfig route)
    {
        var target = route.GetRoute().GetDocument().FindObject(route.GetTargetKind(), route.GetTargetName());
        return new KeyRangeEntry()
        {
            LowKey = route.KeyRangeMin,
            HighKey = route.KeyRangeMax,
            Offset = route.Transpose,
            ColorValue = (int)(route.GetKeyRangeColor() == BasicColor.Auto ? (target == null ? BasicColor.Default : target.Color) : route.GetKeyRangeColor()),
            Label = target == null ? null : route.GetRouteLabel(),
        };
    }

    /// <summary>
    /// The comparison depends on order; the same ranges in another order count as a change and are
    /// sent again.
    /// </summary>
    private bool AreEqual(List<KeyRangeEntry> a, List<KeyRangeEntry> b)
    {
        if (a == null && b == null)
            return true;
        if (a == null || b == null)
            return false;
        if (a.Count != b.Count)
            return false;

        for (int i = 0; i < a.Count; i++)
        {
            if (!a[i].Matches(b[i]))
                return false;
        }
        return true;
    }

    [PlaylistLabel]
    [Name("/")]
    private object GetKeyRanges()
    {
        // A direct request also resets the baseline, so the next change event is compared against
        // what this client received.
        _keyRanges = BuildKeyRanges(AppHost.GetInstance().GetEnabledPlugins());
        return new ResponseData<List<KeyRangeEntry>>(_keyRanges);
    }

    private sealed class KeyRangeEntry
    {
        public int LowKey;
        public int HighKey;
        public int Offset;
        public int ColorValue;
        public string Label;

        public KeyRangeEntry()
        {
        }

        public bool Matches(KeyRangeEntry other)
        {
            return LowKey == other.LowKey && HighKey == other.HighKey && Offset == other.Offset && ColorValue == other.ColorValue && Label == other.Label;
        }
    }
}
