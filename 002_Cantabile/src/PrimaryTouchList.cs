/*
 * Drops non-primary mouse pointer input; other pointers and the primary mouse pass to the list.
 */
using Topten.GuiKit;

internal sealed class PrimaryTouchList : VirtualList
{
    public PrimaryTouchList()
    {
    }

    protected override void OnTouch(Topten.GuiKit.Touch t)
    {
        if (t.PointerKind == PointerKind.Mouse && !t.IsPrimary)
            return;

        base.OnTouch(t);
    }
}
