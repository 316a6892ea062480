/*
 * Provides a Skia drawing surface whose pixels are written straight into an OpenGL pixel-unpack
 * buffer, so it can be drawn to but not read back as a Bitmap. MapSurface creates the buffer on
 * first use, sizes it with an optional one-pixel border, maps it and wraps the mapping in an
 * SKSurface. UnmapSurface disposes that surface and unmaps the buffer. CreateDrawingContext pairs
 * each map with one unmap by unmapping when the returned context is disposed.
 */
using System;
using System.Linq;
using SkiaSharp;
using Topten.GuiKit.OpenGL;

namespace Topten.GuiKit
{
    public class GpuBitmap : BitmapBase
    {
        public GpuBitmap(double width, double height, double scale)
        {
            // Converts the point size to whole pixels at the given scale, so PointSize, which
            // divides back by the scale, can differ slightly from the requested size.
            _pixelWidth = BitmapBase.RoundPointsToPixels(width, scale);
            _pixelHeight = BitmapBase.RoundPointsToPixels(height, scale);
            _scale = scale;
        }

        public GpuBitmap(double scale, int pixelWidth, int pixelHeight)
        {
            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _scale = scale;
        }

        public override int PixelWidth => _pixelWidth;
        public override int PixelHeight => _pixelHeight;
        public override Size PointSize => new Size(_pixelWidth, _pixelHeight) / _scale;
        public override double Scale => _scale;
        public uint Handle => _pixelBuffer;

        /// <summary>
        /// Set to true to have the surface automatically cleared before
        /// each drawing 
        /// </summary>
        public bool AutoClear { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the pixels are padded to the begining and end
        /// to allow filtering.
        /// </summary>
        public bool Padded { get; set; } = true;

        /// <summary>
        /// Padding adds a one-pixel border on each side, then the width is rounded down to a
        /// multiple of four. Width 10 gives (10+6)&amp;~3 = 16 and width 11 gives 17&amp;~3 = 16.
        /// The height only gains the two border rows.
        /// </summary>
        public int ActualPixelWidth => Padded ? (_pixelWidth + 2 + 4) & ~3 : _pixelWidth;
        public int ActualPixelHeight => Padded ? (_pixelHeight + 2) : _pixelHeight;

        private PixelFormat _pixelFormat = Gl.PlatformPixelFormat;
        public PixelFormat PixelFormat => _pixelFormat;


        /// <summary>
        /// Map a drawing surface into the pixel buffer memory.
        /// </summary>
        /// <returns></returns>
        public SKSurface MapSurface()
        {
            if (_pixelBuffer == 0)
            {
                _pixelBuffer = Gl.GenBuffer();
                if (_pixelBuffer == 0)
                    throw new InvalidOperationException("Failed to allocate buffer");
            }

            try
            {
                Gl.BindBuffer(BufferTarget.PixelUnpackBuffer, _pixelBuffer);
                {
                    // Records the buffer dimensions for this mapping. The byte size is padded
                    // width × 4 bytes × padded height, so a padded 10×10 bitmap needs 16×4×12 =
                    // 768 bytes.
                    int w = _pboWidth = ActualPixelWidth;
                    int h = _pboHeight = ActualPixelHeight;
                    w = w * 4;


                    _pboBufferSize = w * h;
                    Gl.BufferData(BufferTarget.PixelUnpackBuffer, (uint)_pboBufferSize, IntPtr.Zero, BufferUsage.StreamDraw);

                    var mapped = MapBuffer();

                    if (AutoClear)
                        Platform.ZeroMemory(mapped, _pboBufferSize);

                    // The surface keeps the unpadded size but uses the padded row stride. When
                    // padded, the start pointer skips one full row plus one 4-byte pixel (64+4 =
                    // 68 bytes in the 10×10 case), so drawing never touches the border.
                    var surface = SKSurface.Create(new SKImageInfo(_pixelWidth, _pixelHeight, SKImageInfo.PlatformColorType, SKAlphaType.Premul),
                        mapped + (Padded ? (w + 4) : 0), w);

                    // Scaling the canvas lets callers draw in points while the pixels are laid out
                    // at the bitmap's scale.
                    if (Scale != 1)
                    {
                        surface.Canvas.Scale((float)Scale);
                    }

                    revision++;
                    return _mappedSurface = surface;
                }
            }
            catch (Exception)
            {
                // Releases the mapping if any later step throws. The finally block unbinds the
                // target in both cases.
                UnmapBuffer();
                throw;
            }
            finally
            {
                Gl.BindBuffer(BufferTarget.PixelUnpackBuffer, 0);
            }
        }

        IntPtr MapBuffer()
        {
            Gl.BindBuffer(BufferTarget.PixelUnpackBuffer, _pixelBuffer);
            return Gl.MapBuffer(BufferTarget.PixelUnpackBuffer, MapBufferAccess.WriteOnly);
        }

        bool UnmapBuffer()
        {
            Gl.BindBuffer(BufferTarget.PixelUnpackBuffer, _pixelBuffer);
            return Gl.UnmapBuffer(BufferTarget.PixelUnpackBuffer);
        }

        public void UnmapSurface()
        {
            // The Skia surface writes into the mapped memory, so it must be disposed before the
            // buffer is unmapped.
            if (_mappedSurface != null)
            {
                _mappedSurface.Dispose();
                _mappedSurface = null;
            }

            if (_pixelBuffer == 0)
                throw new Exception("UnmapBuffer failed: pixelBuffer not created");

            Gl.BindBuffer(BufferTarget.PixelUnpackBuffer, _pixelBuffer);
            if (!UnmapBuffer())
            {
                Gl.BindBuffer(BufferTarget.PixelUnpackBuffer, 0);
                throw new Exception("UnmapBuffer failed");
            }

            Gl.BindBuffer(BufferTarget.PixelUnpackBuffer, 0);
        }

        private SKSurface _mappedSurface;

        private uint _pixelBuffer;
        private int _pixelWidth;
        private int _pixelHeight;
        private double _scale;

        int _pboWidth;
        int _pboHeight;
        int _pboBufferSize;

        public override SkiaDrawingContext CreateDrawingContext()
        {
            var surface = MapSurface();
            if (surface == null)
                return null;    // Probably too big gor a glTexture
            var ctx = new SkiaDrawingContext(surface);
            // Unmapping waits for the context's Disposed event, so the surface stays valid for as
            // long as the context lives.
            ctx.Disposed += () => UnmapSurface();
            return ctx;
        }

        private protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_pixelBuffer != 0)
                {
                    Gl.DeleteBuffers([_pixelBuffer]);
                    _pixelBuffer = 0;
                }
            }
        }

        internal override bool IsDisposed => _pixelBuffer == 0;

        public override Bitmap GetBitmap(double dpiScale)
        {
            throw new InvalidOperationException("A GpuBitmap can't be read from");
        }
    }
}
