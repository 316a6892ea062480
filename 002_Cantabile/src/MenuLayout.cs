/*
 * Assigns horizontal positions to the port names on a rack's input side, output side or both,
 * choosing which port sources to arrange from the rack and the layout settings. LayoutRack selects
 * the sides, and LayoutInputs and LayoutOutputs pick the sources. LayoutPorts sorts each source's
 * names and writes a position for each back through the same ILayoutTarget. The main input and
 * output are notified afterwards so their structure is refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

public static class MenuLayout
{
    public static void LayoutRack(RackDocument rt, bool bInputs, LayoutSettings settings)
    {
        // bInputs picks one side, and ArrangeInputsAndOutput makes both sides run regardless of
        // it.
        if (bInputs || settings.ArrangeInputsAndOutput)
            LayoutInputs(rt, settings);

        if (!bInputs || settings.ArrangeInputsAndOutput)
            LayoutOutputs(rt, settings);

        // Both ends are notified even when only one side was arranged.
        rt.GetMainInput().NotifyStructureChanged();
        rt.GetMainOutput().NotifyStructureChanged();
    }

    public static void LayoutInputs(RackDocument rt, LayoutSettings settings)
    {
        if (rt.GetUseSharedWiringLayout())
        {
            // Shared ports are arranged for songs always, and otherwise only when
            // ArrangeSharedPorts is set and racks show the environment ports.
            if (rt.IsSong() || (settings.ArrangeSharedPorts && AppHost.GetInstance().GetShowEnvironmentPorts()))
            {
                LayoutPorts(new MidiPortProvider(true), settings);
            }

            // Rack ports are arranged separately, for racks only and only when ArrangeRackPorts is
            // set.
            if (settings.ArrangeRackPorts && !rt.IsSong())
            {
                LayoutPorts(new PrefixFilteredSource(rt.GetMainInput(), true), settings);
            }
        }
        else
        {
            LayoutPorts(new PrefixFilteredSource(rt.GetMainInput(), false), settings);
        }
    }

    public static void LayoutOutputs(RackDocument rt, LayoutSettings settings)
    {
        if (rt.GetUseSharedWiringLayout())
        {
            if (rt.IsSong() || (settings.ArrangeSharedPorts && AppHost.GetInstance().GetShowEnvironmentPorts()))
            {
                LayoutPorts(new MidiPortProvider(false), settings);
            }

            if (settings.ArrangeRackPorts && !rt.IsSong())
            {
                LayoutPorts(new PrefixFilteredSource(rt.GetMainOutput(), true), settings);
            }
        }
        else
        {
            LayoutPorts(new PrefixFilteredSource(rt.GetMainOutput(), false), settings);
        }
    }

    static void LayoutPorts(ILayoutTarget rt, LayoutSettings settings)
    {
        // Source names become items flagged IsMidi, and target names become items not flagged, in
        // one sequence.
        var items = rt.GetSourceNames()
            .Select(x => new LayoutItem
            {
                Label = x,
                IsMidi = true,
            })
            .Concat(rt.GetTargetNames().Select(x => new LayoutItem
            {
                Label = x,
                IsMidi = false
            }));

        bool gapBetweenKinds = false;
        bool gapBetweenGroups = false;
        IEnumerable<LayoutItem> newActions;

        switch (settings.SortMode)
        {
            default:
            case LayoutSettings.SortModes.None:
            {
                // With no sort mode, items are ordered by the value rt.GetValue currently returns
                // for each display name, which is the same key used for writing.
                newActions = items.OrderBy(x => {
                    return rt.GetValue(x.GetDisplayName());
                 });
                 break;
            }

            case LayoutSettings.SortModes.ByName:
            {
                // OrderBy on IsHeader puts non-header items first, because false sorts before
                // true; labels then sort alphabetically within each group.
                newActions = items
                    .OrderBy(x => x.IsHeader())
                    .ThenBy(x => x.Label)
                    ;

                gapBetweenGroups = settings.GroupGaps;
                break;
            }

            // This mode sorts on !IsMidi so MIDI items come first within each header group;
            // AudioThenMidi below sorts on IsMidi for the reverse.
            case LayoutSettings.SortModes.MidiThenAudio:
            {
                newActions = items
                    .OrderBy(x => x.IsHeader())
                    .ThenBy(x => !x.IsMidi)
                    .ThenBy(x => x.Label)
                    ;

                gapBetweenKinds = settings.GroupGaps;
                gapBetweenGroups = settings.GroupGaps;
                break;
            }

            case LayoutSettings.SortModes.AudioThenMidi:
            {
                newActions = items
                    .OrderBy(x => x.IsHeader())
                    .ThenBy(x => x.IsMidi)
                    .ThenBy(x => x.Label)
                    ;

                gapBetweenKinds = settings.GroupGaps;
                gapBetweenGroups = settings.GroupGaps;
                break;
            }
        }

        // The first item sits at horzSpacingCol1, and each later one sits horzSpacingColN further
        // on. Example: Medium spacing gives 40, 90, 140, and Loose gives 125, 275, 425; any other
        // Spacings value keeps 40 and 25.
        double horzSpacingCol1 = 40;
        double horzSpacingColN = 25;
        switch (settings.Spacing)
        {
            case LayoutSettings.Spacings.Medium:
                horzSpacingColN = 50;
                break;

            case LayoutSettings.Spacings.Loose:
                horzSpacingColN = 150;
                horzSpacingCol1 = 125;
                break;
        }

        bool started = false;
        bool lastIsMidi = false;
        bool lastIsHeader = false;

        double horzPos = horzSpacingCol1;
        foreach (var a in newActions)
        {
            if (started)
            {
                // && binds tighter than ||, so one extra step is added when either enabled gap
                // condition changes between neighbours, never two. Example: with Medium spacing
                // and a kind change after the first item, the second item lands at 140 instead of
                // 90.
                if (gapBetweenKinds && lastIsMidi != a.IsMidi || gapBetweenGroups && lastIsHeader != a.IsHeader())
                    horzPos += horzSpacingColN;
            }

            rt.SetValue(a.GetDisplayName(), horzPos);
            horzPos += horzSpacingColN;

            started = true;
            lastIsMidi = a.IsMidi;
            lastIsHeader = a.IsHeader();
        }
    }

    sealed class LayoutItem
    {
        public string Label;
        public bool IsMidi;

        public string GetDisplayName()
        {
            // The display name joins one of two prefixes chosen by IsMidi, a fixed string and the
            // label; it is the key for both reading and writing positions.
            return (IsMidi ? StringDecoder.GetString(1410011599) : StringDecoder.GetString(1409916307)) + StringDecoder.GetString(1410061836) + Label;
        }

        public bool IsHeader()
        {
            return Label.StartsWith(StringDecoder.GetString(1410069721));
        }
    }
}
