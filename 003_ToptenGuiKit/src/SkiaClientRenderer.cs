/*
 * Renders a window's client area with Skia into a top-down 32-bit DIB section whose memory backs
 * the Skia bitmap, then puts it on screen. Each frame runs OnWillRender, which sizes the bitmap
 * and begins painting, then GetDrawingContext for a surface clipped to the invalid area, then
 * OnDidRender, which flushes, presents and clears the invalid state. Invalid areas are kept in
 * device pixels, with _invalidUniverse standing for the whole surface.
 */
using System;
using SkiaSharp;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
	/// <summary>
	/// Windows SkiaSharp implementation for <see cref="IClientRenderer"/>.
	/// </summary>
	public class SkiaClientRenderer : IClientRenderer
	{
		nint _offscreenDib;
		nint _hDC;
		bool _layeredRender;
		WinApi.PAINTSTRUCT _ps;
		WindowClient _client;
		Size _previousSize;
		Bitmap _offscreenBitmap;
		SkiaDrawingContext _ctx;
		SKRegion _invalidRegion = new SKRegion();
		bool _invalidUniverse = true;

		public SkiaClientRenderer()
		{
		}

		void impl_Attach()
		{
		}

		void impl_Detach()
		{
		}

		Bitmap impl_CreateOffscreenBitmap(int width, int height, double scale)
		{
			var bi = new WinApi.BITMAPINFOHEADER();
			bi.Init();
			bi.biBitCount = 32;
			// A negative height makes the DIB top-down, matching Skia's row order.
			bi.biHeight = -height;
			bi.biWidth = width;
			bi.biPlanes = 1;
			bi.biCompression = 0;
			_offscreenDib = WinApi.CreateDIBSection(IntPtr.Zero, ref bi, 0, out var pixels, IntPtr.Zero, 0);
			// The bitmap is sized in logical units: 200 pixels at scale 2 gives 100.
			var bmp = new Bitmap(width / scale, height / scale, scale);
			bmp.SKBitmap.SetPixels(pixels);
			return bmp;
		}

		void impl_ReleaseOffscreenBitmap()
		{
			WinApi.DeleteObject(_offscreenDib);
		}

		void impl_OnWillRender(object osContext)
		{
			// An osContext of 1 selects layered rendering, where the DIB is handed to the layered
			// window instead of going through BeginPaint.
			_layeredRender = (int)osContext == 1;
			if (_layeredRender)
			{
				_hDC = IntPtr.Zero;
			}
			else
			{
				_hDC = WinApi.BeginPaint(_client.Handle, out _ps);
			}
		}

		void impl_OnDidRender(object osContext)
		{
			WinApi.GetClientRect(_client.Handle, out var rect);
			if (_layeredRender)
			{
				((ILayeredWindow)_client.WindowCore).UpdateLayeredContent(_offscreenDib);
			}
			else
			{
				var hMemoryDC = WinApi.CreateCompatibleDC(_hDC);
				var hOldBitmap = WinApi.SelectObject(hMemoryDC, _offscreenDib);
				// SRCCOPY
				WinApi.BitBlt(_hDC, 0, 0, rect.Width, rect.Height, hMemoryDC, 0, 0, 0x00CC0020);
				// The previous bitmap is selected back before the memory DC is deleted.
				WinApi.SelectObject(hMemoryDC, hOldBitmap);
				WinApi.DeleteDC(hMemoryDC);
				WinApi.EndPaint(_client.Handle, ref _ps);
			}
			_hDC = IntPtr.Zero;
		}

		void IClientRenderer.Attach(WindowClient client)
		{
			_client = client;
			impl_Attach();
		}

		void IClientRenderer.Detach(WindowClient client)
		{
			impl_Detach();
			_client = null;
			ReleaseOffscreenBitmap(true);
		}

		void IClientRenderer.Dispose(bool disposing)
		{
			ReleaseOffscreenBitmap(disposing);
		}

		void IClientRenderer.WindowDidChangeScale()
		{
			ReleaseOffscreenBitmap(true);
		}

		void IClientRenderer.Invalidate(Rectangle? rect)
		{
			// Already completely invalid?
			if (_invalidUniverse)
				return;

			if (_client == null)
			{
				_invalidUniverse = true;
				return;
			}

			if (rect.HasValue)
			{
				// Logical rectangles are converted to pixels and merged into the region; a null
				// rectangle marks everything.
				_invalidRegion.Op(_client.DpiScale.ToPixels(rect.Value).ToSK(), SKRegionOperation.Union);
			}
			else
			{
				_invalidUniverse = true;
			}

			_client.impl_InvalidateRect(rect);
		}

		bool IClientRenderer.IsRectDirty(Rectangle rect)
		{
			if (_invalidUniverse)
				return true;
			return _invalidRegion.Intersects(_client.DpiScale.ToPixels(rect).ToSK());
		}

		void IClientRenderer.Redraw()
		{
			_client.Invalidate();
		}

		void CreateOffscreenBitmap(int width, int height)
		{
			_offscreenBitmap = impl_CreateOffscreenBitmap(width, height, (double)_client.DpiScale);
		}

		void ReleaseOffscreenBitmap(bool disposing)
		{
			if (_offscreenBitmap == null)
				return;

			// With disposing false, only the native DIB is freed and the managed bitmap is left
			// alone.
			if (disposing)
				_offscreenBitmap.Dispose();
			_offscreenBitmap = null;
			impl_ReleaseOffscreenBitmap();
		}

		void IClientRenderer.OnWillRender(object osContext)
		{
			_ctx = null;

			// Work out the pixel size
			var pixelSize = (_client.Size * (double)_client.DpiScale).Snap((double)_client.DpiScale);
			// A size change forces a full repaint.
			if (_previousSize != pixelSize)
			{
				_invalidUniverse = true;
				_previousSize = pixelSize;
			}

			// Release the offscreen bitmap if it's too small
			if (_offscreenBitmap != null)
			{
				// The bitmap is only replaced when it is too small; it is never shrunk.
				if (_offscreenBitmap.PixelWidth < pixelSize.Width || _offscreenBitmap.PixelHeight < pixelSize.Height)
					ReleaseOffscreenBitmap(true);
			}

			// Create a new offscreen bitmap
			if (_offscreenBitmap == null)
			{
				int width = (int)pixelSize.Width + 10;
				int height = (int)pixelSize.Height + 10;
				// Padding by 10 and then rounding down to a multiple of 4 keeps the bitmap at
				// least 7 pixels larger than needed: 1001 becomes 1011, then 1008.
				CreateOffscreenBitmap(width - width % 4, height - height % 4);
				_invalidUniverse = true;
			}

			impl_OnWillRender(osContext);
		}

		void IClientRenderer.OnDidRender(object osContext)
		{
			_ctx?.Surface.Canvas.Flush();
			impl_OnDidRender(osContext);
			_ctx?.Surface.Dispose();
			_ctx = null;
			_invalidUniverse = false;
			// After presenting, the next frame starts with nothing invalid until Invalidate is
			// called again.
			_invalidRegion.SetRect(SKRectI.Empty);
		}

		DrawingContext IClientRenderer.GetDrawingContext()
		{
			if (_ctx == null)
			{
				_ctx = new SkiaDrawingContext(_offscreenBitmap.CreateSurface());
				if (!_invalidUniverse)
				{
					// Clipping to the invalid region means Clear and drawing touch only those
					// pixels, so the rest of the previous frame stays.
					_ctx.Canvas.ClipRegion(_invalidRegion, SKClipOperation.Intersect);
				}
				_ctx.Canvas.Clear();
			}
			return _ctx;
		}
	}
}
