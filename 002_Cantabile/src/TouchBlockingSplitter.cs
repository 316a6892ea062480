/*
 * A splitter whose dragging can be switched off. While blocked, it ignores every touch and shows
 * the arrow cursor instead of whatever the base splitter would set.
 */
using Topten.GuiKit;

public class TouchBlockingSplitter : Topten.GuiKit.Splitter
{
    bool _touchBlocked;

    public TouchBlockingSplitter(Orientation orientation) : base(orientation)
    {
        ThemeClass = "splitter";
    }

    public bool IsTouchBlocked()
    {
        return _touchBlocked;
    }


    public void SetTouchBlocked(bool blocked)
    {
        _touchBlocked = blocked;
    }

    protected override void OnTouch(Touch t)
    {
        // No touch reaches the base handler, so no drag can start.
        if (IsTouchBlocked())
            return;

        base.OnTouch(t);
    }

    protected override void OnSetCursor(Vector pt)
    {
        if (IsTouchBlocked())
        {
            SetCursor(CursorKind.Arrow);
        }
        else
        {
            base.OnSetCursor(pt);
        }
    }
}
