/*
 * Rendering backend for a window client. It is attached and detached, told about scale changes,
 * invalidates and tests dirty rectangles, redraws, and receives will-render and did-render calls
 * around an OS context.
 */
namespace Topten.GuiKit
{
    public interface IClientRenderer
    {
        void Attach(WindowClient client);
        void Detach(WindowClient client);
        void Dispose(bool disposing);
        void WindowDidChangeScale();
        void Invalidate(Rectangle? rect);
        bool IsRectDirty(Rectangle rect);
        void Redraw();
        void OnWillRender(object osContext);
        void OnDidRender(object osContext);
        DrawingContext GetDrawingContext();
    }
}
