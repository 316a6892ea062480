using System;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// Abstraction of a bitmap data source (typically used as its more lazy
    /// than a Bitmap because it doesn't load actual pixel data until required
    /// </summary>
    public interface IBitmap : IDrawable
    {
        /// <summary>
        /// Gets the size of the bitmap in points
        /// </summary>
        new Size PointSize { get; }

        /// <summary>
        /// Gets a bitmap
        /// </summary>
        /// <param name="dpiScale">The required DPI (which may be used to select from different sized images)</param>
        /// <returns></returns>
        Bitmap GetBitmap(double dpiScale);
    }

    /// <summary>
    /// Represents an abstract image resource
    /// </summary>
    /// <remarks>
    /// We really need a better name for this interface, it can't be called IImage as its
    /// confused with System.Drawing.Image and is too ambigous within the context of theming
    /// because the concept is also used for application icons
    /// </remarks>
    public abstract class ImageBase : IBitmap, IDrawingContextDrawable, IDrawableRecolor
    {
        /// <summary>
        /// Get the size of the image in point sizes
        /// </summary>
        public abstract Size PointSize { get; }

        /// <summary>
        /// Get a Bitmap (if required) as the specified DPI scale
        /// </summary>
        /// <param name="dpiScale">The desired scale</param>
        /// <returns></returns>
        public abstract Bitmap GetBitmap(double scale);

        /// <summary>
        /// Gets an ImageBase object for this image that has been adjusted with
        /// a recolor.  If this object is already affected by a recolor (or any
        /// other color adjustment) then that color is overridden.
        /// </summary>
        /// <param name="color">The color to recolor to</param>
        /// <returns>A new image</returns>
        /// <remarks>
        /// This is very crude, simple method to re-color a bitmap 
        /// (primarially for bitmap based menu icons where (where the
        /// associated menu item text colour is changed).
        /// </remarks>
        public ImageBase Recolor(Color color)
        {
            // The new filter wraps the existing one, so earlier filters run first.
            var copy = OnClone();
            copy.Alpha = Alpha;
            copy.Gravity = Gravity;
            copy._filter = new ImageFilterRecolor(_filter, color.Value);
            return copy;
        }

        public ImageBase Mulcolor(Color color, float brighten)
        {
            var copy = OnClone();
            copy.Alpha = Alpha;
            copy.Gravity = Gravity;
            copy._filter = new ImageFilterMulColor(_filter, color.Value, brighten);
            return copy;
        }

        protected abstract ImageBase OnClone();
        private protected ImageFilter _filter;

        /// <summary>
        /// Gets a HICON for this image
        /// </summary>
        /// <param name="size">The required size in pixels (the closest available will be selected and resized to this size)</param>
        /// <returns></returns>
        public nint AsHIcon(int size)
        {
            // Work out the nearest integer scale
            double scale = Math.Ceiling(size / PointSize.Width);
            return GetBitmap(scale).AsHIcon();
        }

        Size IBitmap.PointSize => PointSize;
        Bitmap IBitmap.GetBitmap(double dpiScale) => GetBitmap(dpiScale);

        /// <summary>
        /// Specifies the gravity used for positioning this image within a drawing context
        /// </summary>
        public Gravity Gravity { get; set; } = Gravity.Center;

        /// <summary>
        /// Gets or sets an overall alpha value to be applied to the image when drawing
        /// </summary>
        public float Alpha { get; set; } = 1;

        void IDrawingContextDrawable.Draw(DrawingContext context, Rectangle rect, DrawableOptions options)
        {
            // The final alpha is the product of the options alpha and the image's own alpha.
            context.DrawBitmap(this, rect, Gravity, options.Alpha * Alpha);
        }

        Size? IDrawable.PointSize => PointSize;

        IDrawable IDrawableRecolor.Recolor(Color newColor) => Recolor(newColor);
    }
}
