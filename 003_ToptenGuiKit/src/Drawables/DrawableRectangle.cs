using SkiaSharp;

namespace Topten.GuiKit
{
    /// <summary>
    /// A rectangle, its corners rounded by CornerRadius (only those in Corners)
    /// </summary>
    public class DrawableRectangle : DrawableShape
    {
        public double CornerRadius { get; set; }

        public CornerMask Corners { get; set; } = CornerMask.All;

        protected override Rectangle GetTightBounds() => new Rectangle(0, 0, 1, 1);

        protected override SKPath CreatePath(ref PathOptions opts)
        {
            var path = new SKPath();
            var rect = opts.TargetBounds.ToSK();
            if (CornerRadius <= 0 || Corners == CornerMask.None)
            {
                path.AddRect(rect);
                return path;
            }

            var r = new SKPoint((float)CornerRadius, (float)CornerRadius);
            var rr = new SKRoundRect();
            rr.SetRectRadii(rect, new[]
            {
                Corners.HasFlag(CornerMask.TopLeft) ? r : SKPoint.Empty,
                Corners.HasFlag(CornerMask.TopRight) ? r : SKPoint.Empty,
                Corners.HasFlag(CornerMask.BottomRight) ? r : SKPoint.Empty,
                Corners.HasFlag(CornerMask.BottomLeft) ? r : SKPoint.Empty,
            });
            path.AddRoundRect(rr);
            return path;
        }
    }
}
