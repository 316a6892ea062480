using SkiaSharp;

namespace Topten.GuiKit
{
    /// <summary>
    /// A frame: the band of Thickness along the inside of the rectangle's edges (only those in
    /// Edges)
    /// </summary>
    public class DrawableFrame : DrawableShape
    {
        public double Thickness { get; set; } = 1;

        public EdgeMask Edges { get; set; } = EdgeMask.Default;

        protected override Rectangle GetTightBounds() => new Rectangle(0, 0, 1, 1);

        protected override SKPath CreatePath(ref PathOptions opts)
        {
            var path = new SKPath();
            var r = opts.TargetBounds;
            var t = Thickness;
            if (Edges.HasFlag(EdgeMask.Left))
                path.AddRect(new Rectangle(r.Left, r.Top, t, r.Height).ToSK());
            if (Edges.HasFlag(EdgeMask.Top))
                path.AddRect(new Rectangle(r.Left, r.Top, r.Width, t).ToSK());
            if (Edges.HasFlag(EdgeMask.Right))
                path.AddRect(new Rectangle(r.Right - t, r.Top, t, r.Height).ToSK());
            if (Edges.HasFlag(EdgeMask.Bottom))
                path.AddRect(new Rectangle(r.Left, r.Bottom - t, r.Width, t).ToSK());
            if (Edges.HasFlag(EdgeMask.HCenter))
                path.AddRect(new Rectangle(r.Left + (r.Width - t) / 2, r.Top, t, r.Height).ToSK());
            if (Edges.HasFlag(EdgeMask.VCenter))
                path.AddRect(new Rectangle(r.Left, r.Top + (r.Height - t) / 2, r.Width, t).ToSK());
            return path;
        }
    }
}
