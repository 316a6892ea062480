using SkiaSharp;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// Renders an IDrawable into bitmaps at the requested scale and caches one bitmap per scale
    /// value. Changing Size, Inner or Padding disposes every cached bitmap, so bitmaps handed out
    /// earlier must not be used after such a change.
    /// </summary>
    public class RasterizedImage : ImageBase
    {
        public RasterizedImage()
        {
        }

        public RasterizedImage(IDrawable inner, Size pointSize)
        {
            _inner = inner;
            _pointSize = pointSize;
        }

        protected override ImageBase OnClone()
        {
            return new RasterizedImage(_inner, _pointSize);
        }

        public Size Size
        {
            get => _pointSize;
            set
            {
                _pointSize = value; 
                ClearCache();
            }
        }

        public override Size PointSize => _pointSize;

        public IDrawable Inner
        {
            get => _inner;
            set
            {
                _inner = value;
                ClearCache();
            }
        }

        public EdgeInsets Padding
        {
            get => _padding;
            set
            {
                _padding = value;
                ClearCache();
            }
        }

        private void ClearCache()
        {
            foreach (var bitmap in _cache.Values)
                bitmap.Dispose();
            _cache.Clear();
        }


        /// <summary>
        /// On a cache miss, draws the inner drawable into a new bitmap the size of PointSize, inset
        /// by the padding. It then applies any filter chain, which can alter the result.
        /// </summary>
        public override Bitmap GetBitmap(double scale)
        {
            if (_cache.TryGetValue(scale, out var bitmap))
                return bitmap;

            bitmap = new Bitmap(_pointSize.Width, _pointSize.Height, scale);
            // Adds the new bitmap to the cache before it is drawn.
            _cache.Add(scale, bitmap);

            using (var ctx = bitmap.CreateDrawingContext())
            {
                ctx.DrawDrawable(_inner, new Rectangle(Vector.Zero, PointSize).ApplyInsets(_padding));
            }

            _filter?.Apply(bitmap);

            return bitmap;
        }

        private IDrawable _inner;
        private Dictionary<double, Bitmap> _cache = new Dictionary<double, Bitmap>();
        private Size _pointSize = default;
        private EdgeInsets _padding = default;
    }
}
