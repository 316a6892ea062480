namespace Topten.GuiKit
{
    /// <summary>
    /// A background with lines of a colour along some of its edges
    /// </summary>
    public class DrawableBorder : IDrawingContextDrawable, IDrawableStateSensitive
    {
        public DrawableBorder(IDrawable background, IColor color, EdgeMask edges, double thickness)
        {
            Background = background;
            Color = color;
            Edges = edges;
            Thickness = thickness;
        }

        public IDrawable Background { get; set; }
        public IColor Color { get; set; }
        public EdgeMask Edges { get; set; }
        public double Thickness { get; set; }

        /// <summary>
        /// The size comes from the background alone and is null without one.
        /// </summary>
        public Size? PointSize => Background?.PointSize;

        public void Draw(DrawingContext context, Rectangle r, DrawableOptions options)
        {
            if (Background != null)
                context.DrawDrawable(Background, r, options);

            // Without a colour only the background is drawn.
            if (Color == null)
                return;

            var color = Color.Resolve(options.ControlState);
            var t = Thickness;
            // Lines lie inside r and overlap at the corners. With r 100 wide and t 2, the right
            // line starts at Right - 2.
            if (Edges.HasFlag(EdgeMask.Left))
                context.FillRectangle(new Rectangle(r.Left, r.Top, t, r.Height), color);
            if (Edges.HasFlag(EdgeMask.Top))
                context.FillRectangle(new Rectangle(r.Left, r.Top, r.Width, t), color);
            if (Edges.HasFlag(EdgeMask.Right))
                context.FillRectangle(new Rectangle(r.Right - t, r.Top, t, r.Height), color);
            if (Edges.HasFlag(EdgeMask.Bottom))
                context.FillRectangle(new Rectangle(r.Left, r.Bottom - t, r.Width, t), color);
            if (Edges.HasFlag(EdgeMask.HCenter))
                context.FillRectangle(new Rectangle(r.Left + (r.Width - t) / 2, r.Top, t, r.Height), color);
            if (Edges.HasFlag(EdgeMask.VCenter))
                context.FillRectangle(new Rectangle(r.Left, r.Top + (r.Height - t) / 2, r.Width, t), color);
        }

        public bool DoesNeedRedraw(ControlState oldState, ControlState newState)
        {
            return Background.DoesNeedRedraw(oldState, newState) || Color.DoesNeedRedraw(oldState, newState);
        }
    }
}
