using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// A pixel surface with a scale: its size in points is its size in pixels over the scale
    /// </summary>
    public abstract class BitmapBase : IBitmap, IDisposable
    {
        public abstract int PixelWidth { get; }
        public abstract int PixelHeight { get; }
        public abstract Size PointSize { get; }

        /// <summary>
        /// Pixels per point
        /// </summary>
        public abstract double Scale { get; }

        Size? IDrawable.PointSize => PointSize;

        /// <summary>
        /// A drawing context that draws into this bitmap in points
        /// </summary>
        public abstract SkiaDrawingContext CreateDrawingContext();

        public abstract Bitmap GetBitmap(double dpiScale);

        /// <summary>
        /// The number of the frame that last drew this bitmap (kept by the renderer to drop
        /// bitmaps no longer drawn)
        /// </summary>
        public uint LastUsedFrame { get; set; }

        internal abstract bool IsDisposed { get; }

        /// <summary>
        /// Counts changes to the pixels, so that copies of them (eg: a texture) can tell they're stale
        /// </summary>
        internal uint revision;

        /// <summary>
        /// Tells bitmaps apart (eg: as the key of their copies in a texture atlas)
        /// </summary>
        internal readonly uint uniqueId = (uint)System.Threading.Interlocked.Increment(ref _nextUniqueId);
        static int _nextUniqueId;

        /// <summary>
        /// The whole pixels a length in points covers at a scale (rounded to the nearest)
        /// </summary>
        public static int RoundPointsToPixels(double points, double scale)
        {
            return (int)Math.Round(points * scale);
        }

        private protected abstract void Dispose(bool disposing);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
