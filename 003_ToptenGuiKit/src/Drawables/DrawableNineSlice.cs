namespace Topten.GuiKit
{
    /// <summary>
    /// An image stretched to a rectangle by its middle, its edges (FixedEdges wide) kept as they are
    /// </summary>
    public class DrawableNineSlice : IDrawingContextDrawable
    {
        public DrawableNineSlice()
        {
        }

        public DrawableNineSlice(IResourceProvider provider, string imageName, EdgeInsets fixedEdges)
        {
            Image = new Image(provider ?? Application.DefaultResourceProvider, imageName);
            FixedEdges = fixedEdges;
        }

        public IBitmap Image { get; set; }

        public EdgeInsets FixedEdges { get; set; }

        public Size? PointSize => Image?.PointSize;

        public void Draw(DrawingContext context, Rectangle rect, DrawableOptions options)
        {
            if (Image != null)
                context.DrawNineSlice(Image, rect, FixedEdges, options.Alpha);
        }
    }
}
