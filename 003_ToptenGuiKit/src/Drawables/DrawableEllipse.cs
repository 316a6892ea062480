using SkiaSharp;

namespace Topten.GuiKit
{
    /// <summary>
    /// An ellipse filling its rectangle
    /// </summary>
    public class DrawableEllipse : DrawableShape
    {
        protected override Rectangle GetTightBounds() => new Rectangle(0, 0, 1, 1);

        protected override SKPath CreatePath(ref PathOptions opts)
        {
            var path = new SKPath();
            path.AddOval(opts.TargetBounds.ToSK());
            return path;
        }
    }
}
