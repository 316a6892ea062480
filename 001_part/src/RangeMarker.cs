/// <summary>
/// Tags layout nodes by following fwx links. Starting at end, each node gets MarkKind.yy until
/// fxr(start) holds or the chain ends. Then start gets yz, and every node reached from it gets za.
/// Equal endpoints mark nothing. The second method makes the same walk but calls bsb instead of
/// brx.
/// </summary>
internal static class RangeMarker
{
    public static void MarkRange(LayoutNode start, LayoutNode end)
    {
        if (ReferenceEquals(start, end))
        {
            return;
        }
        LayoutNode node = end;
        while (node != null && !node.fxr(start))
        {
            node.brx(MarkKind.yy);
            node = node.fwx();
        }
        if (start != null)
        {
            node = start;
            node.brx(MarkKind.yz);
            for (node = node.fwx(); node != null; node = node.fwx())
            {
                node.brx(MarkKind.za);
            }
        }
    }
    public static void MarkRangeSecondary(LayoutNode start, LayoutNode end)
    {
        if (ReferenceEquals(start, end))
        {
            return;
        }
        LayoutNode node = end;
        while (node != null && !node.fxr(start))
        {
            node.bsb(MarkKind.yy);
            node = node.fwx();
        }
        if (start != null)
        {
            node = start;
            node.bsb(MarkKind.yz);
            for (node = node.fwx(); node != null; node = node.fwx())
            {
                node.bsb(MarkKind.za);
            }
        }
    }
}
