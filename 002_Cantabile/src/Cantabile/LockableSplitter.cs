/*
 * A splitter with a Locked flag: while it is set, touch input is ignored and the arrow cursor
 * replaces the splitter's own, so the divider cannot be dragged until the flag is cleared.
 */
using Topten.GuiKit;

namespace Cantabile
{
    /// <summary>
    /// A splitter that has an additional property to temporarily lock the splitter
    /// </summary>
    public class LockableSplitter : Splitter
    {
        public LockableSplitter(Orientation orientation)
            : base(orientation)
        {
            ThemeClass = "none";
        }

        public bool Locked
        {
            get;
            set;
        }

        protected override void OnTouch(Topten.GuiKit.Touch touch)
        {
            if (!Locked)
                base.OnTouch(touch);
        }

        protected override void OnSetCursor(Vector pt)
        {
            if (Locked)
                SetCursor(CursorKind.Arrow);
            else
                base.OnSetCursor(pt);
        }
    }
}
