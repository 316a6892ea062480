/*
 * A window client whose content is drawn by a Skia renderer.
 */
namespace Topten.GuiKit
{
    public class SkiaClient : WindowClient
    {
        public SkiaClient() 
        {
            Renderer = new SkiaClientRenderer();
        }
    }
}
