using System;
using System.IO;
using SkiaSharp;

namespace Topten.GuiKit
{
    /// <summary>
    /// A bitmap in memory, wrapping a Skia bitmap, with the scale it's meant to be shown at
    /// </summary>
    public class Bitmap : BitmapBase
    {
        SKBitmap _bitmap;
        double _scale = 1;

        /// <summary>
        /// Decodes an image (PNG, JPEG, ...) from a stream
        /// </summary>
        public Bitmap(Stream stream, double scale = 1)
        {
            _bitmap = SKBitmap.Decode(stream) ?? throw new InvalidDataException("Unable to decode image");
            _scale = scale;
        }

        /// <summary>
        /// Decodes an image file
        /// </summary>
        public Bitmap(string fileName, double scale)
        {
            using (var stream = File.OpenRead(fileName))
            {
                _bitmap = SKBitmap.Decode(stream) ?? throw new InvalidDataException($"Unable to decode image '{fileName}'");
            }
            _scale = scale;
        }

        /// <summary>
        /// A clear bitmap of a size in points at a scale
        /// </summary>
        public Bitmap(double width, double height, double scale)
            : this(RoundPointsToPixels(width, scale), RoundPointsToPixels(height, scale), ColorFormat.Platform, SKAlphaType.Premul)
        {
            _scale = scale;
        }

        /// <summary>
        /// A clear bitmap of a size in pixels, at scale 1
        /// </summary>
        public Bitmap(int pixelWidth, int pixelHeight, ColorFormat format, SKAlphaType alphaType)
        {
            _bitmap = new SKBitmap(new SKImageInfo(pixelWidth, pixelHeight, ToSK(format), alphaType));
            _bitmap.Erase(SKColors.Transparent);
        }

        Bitmap(SKBitmap bitmap, double scale)
        {
            _bitmap = bitmap;
            _scale = scale;
        }

        static SKColorType ToSK(ColorFormat format)
        {
            switch (format)
            {
                case ColorFormat.BGRA: return SKColorType.Bgra8888;
                case ColorFormat.RGBA: return SKColorType.Rgba8888;
                default: return SKImageInfo.PlatformColorType;
            }
        }

        public SKBitmap SKBitmap => _bitmap;

        public SKColorType ColorType => _bitmap.ColorType;

        public override int PixelWidth => _bitmap.Width;
        public override int PixelHeight => _bitmap.Height;
        public override double Scale => _scale;
        public override Size PointSize => new Size(PixelWidth / _scale, PixelHeight / _scale);

        /// <summary>
        /// Says what scale the pixels are meant for (the pixels stay as they are)
        /// </summary>
        public void SetScale(double scale)
        {
            _scale = scale;
        }

        /// <summary>
        /// A resampled copy at another pixel size, at the same scale
        /// </summary>
        public Bitmap Resize(int pixelWidth, int pixelHeight)
        {
            var info = new SKImageInfo(pixelWidth, pixelHeight, _bitmap.ColorType, _bitmap.AlphaType);
            return new Bitmap(_bitmap.Resize(info, SKFilterQuality.High), _scale);
        }

        /// <summary>
        /// A Skia surface drawing straight into the pixels
        /// </summary>
        public SKSurface CreateSurface()
        {
            return SKSurface.Create(_bitmap.Info, _bitmap.GetPixels(), _bitmap.RowBytes);
        }

        public override SkiaDrawingContext CreateDrawingContext()
        {
            var ctx = new SkiaDrawingContext(CreateSurface());
            // Draw in points
            ctx.Scale(_scale);
            return ctx;
        }

        public override Bitmap GetBitmap(double dpiScale) => this;

        /// <summary>
        /// Clears every pixel to transparent
        /// </summary>
        public void Clear()
        {
            _bitmap.Erase(SKColors.Transparent);
        }

        /// <summary>
        /// A Windows icon (HICON) of these pixels; the caller destroys it
        /// </summary>
        public IntPtr AsHIcon()
        {
            // Icons take premultiplied BGRA; the mask is unused with 32 bit colour but must exist
            using (var bgra = new SKBitmap(new SKImageInfo(PixelWidth, PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul)))
            {
                _bitmap.CopyTo(bgra, SKColorType.Bgra8888);
                var hColor = CreateBitmap(PixelWidth, PixelHeight, 1, 32, bgra.GetPixels());
                var hMask = CreateBitmap(PixelWidth, PixelHeight, 1, 1, IntPtr.Zero);
                try
                {
                    var info = new ICONINFO() { fIcon = true, hbmMask = hMask, hbmColor = hColor };
                    return CreateIconIndirect(ref info);
                }
                finally
                {
                    DeleteObject(hColor);
                    DeleteObject(hMask);
                }
            }
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        struct ICONINFO
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern IntPtr CreateBitmap(int nWidth, int nHeight, uint nPlanes, uint nBitCount, IntPtr lpBits);

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern IntPtr CreateIconIndirect(ref ICONINFO piconinfo);

        public IntPtr GetPixels(out IntPtr length)
        {
            length = _bitmap.ByteCount;
            return _bitmap.GetPixels();
        }

        /// <summary>
        /// Paints every pixel in one colour, keeping its coverage: the pixel's alpha times the
        /// colour's alpha
        /// </summary>
        public void Recolor(uint argb)
        {
            var color = new Color(argb);
            MapPixels(c =>
            {
                byte a = (byte)(c.Alpha * color.A / 255);
                return new SKColor(color.R, color.G, color.B, a);
            });
        }

        /// <summary>
        /// Multiplies every pixel by a colour, then moves it towards white by the brighten
        /// fraction (0 leaves it, 1 gives white); alpha is multiplied too
        /// </summary>
        public void Mulcolor(uint argb, float brighten)
        {
            var color = new Color(argb);
            byte mul(byte c, byte m) => (byte)Math.Round(c * m / 255.0 + (255 - c * m / 255.0) * brighten);
            MapPixels(c => new SKColor(mul(c.Red, color.R), mul(c.Green, color.G), mul(c.Blue, color.B), (byte)(c.Alpha * color.A / 255)));
        }

        void MapPixels(Func<SKColor, SKColor> map)
        {
            for (int y = 0; y < _bitmap.Height; y++)
            {
                for (int x = 0; x < _bitmap.Width; x++)
                {
                    _bitmap.SetPixel(x, y, map(_bitmap.GetPixel(x, y)));
                }
            }
            _bitmap.NotifyPixelsChanged();
        }

        internal override bool IsDisposed => _bitmap == null;

        private protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _bitmap?.Dispose();
                _bitmap = null;
            }
        }
    }
}
