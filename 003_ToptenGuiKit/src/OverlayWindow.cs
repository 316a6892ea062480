namespace Topten.GuiKit
{
    /// <summary>
    /// An overlay window that can be used burn custom content on top of another window.
    /// 
    /// This window is a popup window that is transparent and does not accept user input.
    /// When creating this window, you must give it another window as a parent. The window
    /// will track the parent window's position and size and always be drawn on top.
    /// </summary>
    public class OverlayWindow : PopupWindow
    {
        /// <summary>
        /// Constructs a new overlay window instance
        /// </summary>
        public OverlayWindow() :
            base(false)
        {
            // Transparent and click-through, so the parent window still receives all input.
            Transparent = true;
            ClickThrough = true;
            Client = new OverlayClient();
        }

        /// <summary>
        /// Called whenever the content of the overlay should be (re)drawn.
        /// </summary>
        /// <param name="ctx"></param>
        protected virtual void OnDraw(DrawingContext ctx)
        {
            // The default drawing is a translucent blue wash. Override OnDraw to replace it.
            ctx.Clear(Color.Blue.WithAlpha(0.2f));
        }

        /// <summary>
        /// Invalidate the content of the overlay.
        /// </summary>
        public void Invalidate()
        {
            ((OverlayClient)Client).Invalidate();
        }

        private class OverlayClient : WindowClient
        {
            public OverlayClient()
            {
                Renderer = new SkiaClientRenderer();
            }
            /// <summary>
            /// Forwards drawing to the owning OverlayWindow so that subclasses only need to
            /// override OnDraw.
            /// </summary>
            protected override void OnDraw(DrawingContext ctx)
            {
                ((OverlayWindow)WindowCore).OnDraw(ctx);
            }
        }
    }
}
