namespace Topten.GuiKit
{
    /// <summary>
    /// Options to be passed when drawing
    /// </summary>
    public class DrawableOptions
    {
        /// <summary>
        /// The current state of a stateful control
        /// </summary>
        public ControlState ControlState { get; set; }

        /// <summary>
        /// A gobal alpha value to use when drawing an IDrawable.  This
        /// value is in addition to the IDrawableWithAlpha.Alpha value.
        /// (the final drawn alpha will be the product of the two)
        /// </summary>
        public float Alpha { get; set; } = 1;

		/// <summary>
		/// A X tile index to draw (only for drawables implementing IDrawableWithTiles
		/// </summary>
		public int TileX { get; set; }

		/// <summary>
		/// A Y tile index to draw (only for drawables implementing IDrawableWithTiles
		/// </summary>
		public int TileY { get; set; }

        /// <summary>
        /// When drawing a group of vectors, this field should be set to the bounding rectangle of
        /// all vectors in the group
        /// </summary>
        public Rectangle GroupVectorBounds { get; set; }
	}
}
