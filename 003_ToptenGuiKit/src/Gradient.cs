namespace Topten.GuiKit
{
    /// <summary>
    /// A simple gradient drawable
    /// </summary>
    public class Gradient : IDrawingContextDrawable, IDrawable
    {
        /// <summary>
        /// Initialize a new instance of the gradient class
        /// </summary>
        /// <param name="colorA">The starting color of the gradient</param>
        /// <param name="colorB">The ending color of the gradient</param>
        /// <param name="vertical">Specifies whether gradient is vertical (or horizontal)</param>
        public Gradient(Color colorA, Color colorB, bool vertical)
        {
            ColorA = colorA;
            ColorB = colorB;
            Vertical = vertical;
        }

        /// <summary>
        /// The starting color of the gradient
        /// </summary>
        public Color ColorA;

        /// <summary>
        /// The ending color of the gradient
        /// </summary>
        public Color ColorB;

        /// <summary>
        /// Specifies whether the gradient is vertical (or horizontal)
        /// </summary>
        public bool Vertical;

        /// <summary>
        /// Fills the whole rectangle and ignores the control state and the alpha in options.
        /// </summary>
        void IDrawingContextDrawable.Draw(DrawingContext ctx, Rectangle r, DrawableOptions options)
        {
            ctx.FillGradient(r, ColorA, ColorB, Vertical);
        }

        /// <summary>
        /// Null means the gradient has no natural size and stretches to whatever rectangle it's
        /// given.
        /// </summary>
        Size? IDrawable.PointSize => null;
    }
}
