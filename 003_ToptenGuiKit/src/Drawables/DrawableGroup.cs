using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// Drawables drawn one over the other in the same rectangle
    /// </summary>
    public class DrawableGroup : IDrawingContextDrawable
    {
        public List<IDrawable> Items { get; set; } = new List<IDrawable>();

        /// <summary>
        /// The largest size of the items that have one
        /// </summary>
        public Size? PointSize
        {
            get
            {
                Size? size = null;
                foreach (var i in Items)
                {
                    if (i?.PointSize is Size s)
                        size = size == null ? s : new Size(System.Math.Max(size.Value.Width, s.Width), System.Math.Max(size.Value.Height, s.Height));
                }
                return size;
            }
        }

        public void Draw(DrawingContext context, Rectangle rect, DrawableOptions options)
        {
            foreach (var i in Items)
            {
                if (i != null)
                    context.DrawDrawable(i, rect, options);
            }
        }
    }
}
