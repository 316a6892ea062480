/*
 * Implements the GuiKit drawing context on a SkiaSharp surface, forwarding each call to the
 * surface's canvas after converting GuiKit primitives with the ToSK extensions. The DPI scale is
 * read from the canvas matrix at construction, and CreateOptimizedBitmap uses it when no scale is
 * given. Bitmap drawing asks the image for a variant that matches the current pixel scale. Text
 * drawing lays out through RichTextKit, either with the RichString passed in or with a text block
 * and styles shared through FontExtensions. Methods that change the matrix or clip only for their
 * own drawing wrap that work in Save and Restore, so the caller's canvas state comes back
 * unchanged.
 */
using System;
using System.Linq;

using SkiaSharp;
using Topten.GuiKit.Primitives;
using Topten.RichTextKit;


namespace Topten.GuiKit
{
	public class SkiaDrawingContext : DrawingContext
	{
		public SkiaDrawingContext(SkiaSharp.SKSurface surface)
		{
			_surface = surface;
			_canvas = _surface.Canvas;
			// The horizontal scale of the canvas matrix at construction is stored as the DPI
			// scale, for CreateOptimizedBitmap to use when it is passed a scale of 0.
			_dpiScale = _canvas.TotalMatrix.ScaleX;
		}

		double _dpiScale;
		SkiaSharp.SKSurface _surface;
		SkiaSharp.SKCanvas _canvas;

		/// <summary>
		/// Flushes pending canvas commands and then drops both references, so a second Dispose
		/// skips the flush.
		/// </summary>
		public override void Dispose()
		{
			if (_surface != null)
			{
				this.Canvas.Flush();
				_canvas = null;
				_surface = null;
			}
			base.Dispose();
		}

		public SkiaSharp.SKSurface Surface => _surface;

		/// <summary>
		/// Builds one closed path and draws it up to twice: the fill only if the fill color has
		/// nonzero alpha, and the stroke only if the stroke color has nonzero alpha and the width
		/// is positive. When both are drawn, the fill is not antialiased and the antialiased stroke
		/// is drawn over its edge.
		/// </summary>
		public void DrawPolygon(Polygon poly, Color fillColor, Color strokeColor, double strokeWidth)
		{
			if (poly.IsEmpty)
				return;

			using (var path = new SkiaSharp.SKPath())
			{
				path.AddPoly(poly.Points.Select(x => x.ToSK()).ToArray(), true);

				var fill = fillColor.A > 0;
				var stroke = strokeColor.A > 0 && strokeWidth > 0;

				if (fill)
				{
					Canvas.DrawPath(path, new SkiaSharp.SKPaint()
					{
						IsStroke = false,
						Color = fillColor.ToSK(),
						IsAntialias = !stroke,
					});
				}

				if (stroke)
				{
					Canvas.DrawPath(path, new SkiaSharp.SKPaint()
					{
						IsStroke = true,
						StrokeWidth = (float)strokeWidth,
						Color = strokeColor.ToSK(),
						IsAntialias = true,
					});
				}
			}
		}

		public override void ClipRect(Rectangle r)
		{
			Canvas.ClipRect(r.ToSK());
		}

		public override void Scale(double scale)
		{
			Canvas.Scale((float)scale);
		}

		public override void Translate(Vector offset)
		{
			Canvas.Translate(offset.ToSK());
		}

		public override void Transform(Affine affine)
		{
			var t = affine.ToSK();
			Canvas.Concat(ref t);
		}

		public override void Save()
		{
			Canvas.Save();
		}

		public override void Restore()
		{
			Canvas.Restore();
		}

		public override void Clear(Color color)
		{
			Canvas.Clear(color.ToSK());
		}

		/// <summary>
		/// Returns null, meaning no filter, for alpha 1 or more. Otherwise it builds a DstIn blend
		/// with white at that alpha, which scales each pixel's alpha; for example, 0.5 gives byte
		/// 127 because the cast truncates 127.5.
		/// </summary>
		SKColorFilter MakeOpacity(float alpha)
		{
			if (alpha >= 1)
				return null;

			return SKColorFilter.CreateBlendMode(SKColors.White.WithAlpha((byte)(255 * alpha)), SKBlendMode.DstIn);
		}

		/// <summary>
		/// A scale of 0 means the DPI scale. Previous is reused only if it is a Bitmap with the
		/// same scale and the same pixel size for the requested point size, and it is cleared first
		/// if asked. In any other case previous is disposed and a new GpuBitmap is returned.
		/// </summary>
		public override BitmapBase CreateOptimizedBitmap(BitmapBase previous, double width, double height, double scale, bool clearContents)
		{
			if (scale == 0)
				scale = _dpiScale;

			var ss = previous as Bitmap;
			if (ss != null && ss.Scale == scale && ss.PixelWidth == BitmapBase.RoundPointsToPixels(width, scale) && ss.PixelHeight == BitmapBase.RoundPointsToPixels(height, scale))
			{
				if (clearContents)
					ss.Clear();
				return previous;
			}
			else
			{
				previous?.Dispose();
				return new GpuBitmap(width, height, scale);
			}
		}

		public override void PrepareBitmap(IBitmap bitmap)
		{
			// Nothing to do
		}

		/// <summary>
		/// Draws the source rectangle into a rectangle of the same size at the origin, which the
		/// transform then maps into place. The bitmap variant is chosen for the pixel scale times
		/// the transform's largest scale factor. rcSrc is in points and is multiplied by the
		/// bitmap's own scale to address pixels.
		/// </summary>
		public override void DrawBitmap(IBitmap bitmapOrImage, Rectangle rcSrc, Affine transform, float alpha = 1)
		{
			if (bitmapOrImage == null)
				return;

			using (var f = MakeOpacity(alpha))
			{
				var p = new SKPaint();
				p.ColorFilter = f;
				p.FilterQuality = SKFilterQuality.High;
				Canvas.Save();
				var rc = new SKRect(0, 0, (float)rcSrc.Width, (float)rcSrc.Height);
				var bitmap = bitmapOrImage.GetBitmap(PixelScale * transform.MaxScaleFactor);
				var xform = transform.ToSK();
				Canvas.Concat(ref xform);
				Canvas.DrawBitmap(bitmap.SKBitmap, (rcSrc * bitmap.Scale).ToSK(), rc, p);
				Canvas.Restore();
			}
		}

		public override void DrawBitmap(IBitmap bitmapOrImage, Rectangle rcDest, Rectangle rcSrc, float alpha = 1)
		{
			if (bitmapOrImage == null)
				return;

			if (rcDest.IsEmpty || rcSrc.IsEmpty)
				return;

			using (var f = MakeOpacity(alpha))
			{
				var p = new SKPaint()
				{
					FilterQuality = SKFilterQuality.High,
					ColorFilter = f
				};

				// Takes the larger stretch of the two axes; a 10x10 source drawn into 40x20 gives
				// 4, so the variant is requested at PixelScale times 4.
				var bitmapScale = Math.Max(rcDest.Width / rcSrc.Width, rcDest.Height / rcSrc.Height);
				var bitmap = bitmapOrImage.GetBitmap(PixelScale * bitmapScale);
				Canvas.DrawBitmap(bitmap.SKBitmap, (rcSrc * bitmap.Scale).ToSK(), rcDest.ToSK(), p);
			}
		}

		/// <summary>
		/// The larger of the X and Y scale entries of the current total matrix.
		/// </summary>
		public override ScaleFactor PixelScale => Math.Max(Canvas.TotalMatrix.ScaleX, Canvas.TotalMatrix.ScaleY);

		public override void FillRectangle(Rectangle rect, Color color)
		{
			Canvas.DrawRect(rect.ToSK(), new SKPaint()
			{
				Style = SKPaintStyle.Fill,
				Color = color.ToSK(),
			});
		}

		public override void FillPolygon(Polygon poly, Color color)
		{
			using (var path = new SKPath())
			{
				path.AddPoly(poly.Points.Select(x => x.ToSK()).ToArray(), true);
				Canvas.DrawPath(path, new SKPaint()
				{
					Style = SKPaintStyle.Fill,
					Color = color.ToSK(),
				});
			}
		}

		public override void FillGradient(Rectangle rect, Color colorA, Color colorB, bool vertical = true)
		{
			var shader = SKShader.CreateLinearGradient(rect.TopLeft.ToSK(), vertical ? rect.BottomLeft.ToSK() : rect.TopRight.ToSK(), new SKColor[] { colorA.ToSK(), colorB.ToSK() }, null, SKShaderTileMode.Clamp);
			Canvas.DrawRect(rect.ToSK(), new SKPaint() { Shader = shader });
		}

		/// <summary>
		/// The destination corners are mapped to device space before the matrix is reset, so the
		/// lattice is drawn in device pixels. The fixed edges are multiplied by the bitmap's scale
		/// to give pixel insets. The paint stays null when alpha is 1 or more.
		/// </summary>
		public override void DrawNineSlice(IBitmap bitmapOrImage, Rectangle rect, EdgeInsets fixedEdgesIn, float alpha = 1)
		{
			if (bitmapOrImage == null)
				return;

			var ptTopLeft = this.Canvas.TotalMatrix.MapPoint(new SKPoint((float)rect.Left, (float)rect.Top));
			var ptBottomRight = this.Canvas.TotalMatrix.MapPoint(new SKPoint((float)rect.Right, (float)rect.Bottom));

			var bitmap = bitmapOrImage.GetBitmap(PixelScale);
			Canvas.Save();
			Canvas.ResetMatrix();

			using (var f = MakeOpacity(alpha))
			{
				var p = f == null ? null : new SKPaint()
				{
					ColorFilter = f
				};

				var lattice = LatticeForNinePatch(new Rectangle(0, 0, bitmap.SKBitmap.Width, bitmap.SKBitmap.Height), fixedEdgesIn * bitmap.Scale);
				Canvas.DrawBitmapLattice(bitmap.SKBitmap, lattice, new SKRect(ptTopLeft.X, ptTopLeft.Y, ptBottomRight.X, ptBottomRight.Y), p);
			}

			Canvas.Restore();
		}

		/// <summary>
		/// Sizes the rectangle to the measured text, so top-left gravity places the text at the
		/// point.
		/// </summary>
		public override void DrawText(string text, Vector point, Font font, Color color)
		{
			DrawText(text, new Rectangle(point, font.MeasureString(text)), font, color, Gravity.TopLeft);
		}

		/// <summary>
		/// Fills the shared text block and sets the text color on both shared styles, so each call
		/// replaces what the previous call left there. The block is laid out at the full rect
		/// width, and gravity then places a rect of its measured height inside rect. The clip keeps
		/// any overflow inside rect.
		/// </summary>
		public override void DrawText(string text, Rectangle rect, Font font, Color color, Gravity align, int maxLines = 0, MnemonicTextStyle mnemonicStyle = MnemonicTextStyle.None)
		{
			Canvas.Save();
			Canvas.ClipRect(rect.ToSK(), operation: SKClipOperation.Intersect, antialias: false);

			// Set up the text
			font.SetupSharedTextBlock(text, rect.Size, maxLines, mnemonicStyle);

			// Setup style colors
			FontExtensions.SharedStyle.Value.TextColor = color.ToSK();
			FontExtensions.SharedStyleUnderline.Value.TextColor = color.ToSK();

			var tb = FontExtensions.SharedTextBlock.Value;
			tb.Alignment = align.ToRTK();
			var rcLayout = rect.ApplyGravity(new Size(rect.Width, tb.MeasuredHeight), align);
			tb.Paint(this.Canvas, rcLayout.TopLeft.ToSK(), TextPaintOptions);
			Canvas.Restore();
		}

		/// <summary>
		/// Mutates the passed RichString: it clears the line, width and height limits and forces
		/// left alignment, so the text lays out unconstrained from the point.
		/// </summary>
		public override void DrawText(RichTextKit.RichString text, Vector point, Font font, Color color)
		{
			if (text == null)
				return;

			text.DefaultStyle = font.ToRTK(color);
			text.MaxLines = null;
			text.MaxWidth = null;
			text.MaxHeight = null;
			text.DefaultAlignment = RichTextKit.TextAlignment.Left;
			text.Paint(Canvas, point.ToSK(), TextPaintOptions);
		}

		/// <summary>
		/// Skips rectangles under 1 point in either dimension. A maxLines of 0 means no line limit.
		/// </summary>
		public override void DrawText(RichTextKit.RichString text, Rectangle rect, Font font, Color color, Gravity align, int maxLines = 0)
		{
			if (text == null || rect.Width < 1 || rect.Height < 1)
				return;

			text.DefaultStyle = font.ToRTK(color);
			text.MaxWidth = (float)rect.Width;
			text.MaxHeight = (float)rect.Height;
			text.MaxLines = maxLines == 0 ? null : maxLines;
			text.DefaultAlignment = align.ToRTK();

			var rcLayout = rect.ApplyGravity(new Size(rect.Width, text.MeasuredHeight), align);
			text.Paint(Canvas, rcLayout.TopLeft.ToSK(), TextPaintOptions);
		}

		/// <summary>
		/// Fetches the canvas from the surface again if it is null or its native handle is zero.
		/// After Dispose both references are null, so this returns null.
		/// </summary>
		public override SKCanvas Canvas 
		{
			get
			{
				if (_canvas == null || _canvas.Handle == IntPtr.Zero)
				{
					if (Surface != null)
						_canvas = Surface.Canvas;
				}
				return _canvas; 
			}
		}

		/// <summary>
		/// The bounds are ignored, and the wrapper shares this context's canvas.
		/// </summary>
		public override DrawingCanvas GetCanvas(Rectangle bounds)
		{
			return new CanvasWrapper(Canvas);
		}

		class CanvasWrapper : DrawingCanvas
		{
			SKCanvas _canvas;

			public CanvasWrapper(SKCanvas canvas)
			{
				_canvas = canvas;
			}

			public override SKCanvas Canvas => _canvas;

			/// <summary>
			/// Empty, so disposing the wrapper leaves the shared canvas usable.
			/// </summary>
			public override void Dispose()
			{
			}
		}

		/// <summary>
		/// Places the X divisions at the left inset and at the right edge minus the right inset; a
		/// 30-pixel-wide source with insets 10 and 8 gives {10, 22}. A right inset of 0 or less
		/// yields only the left division. Y is handled the same way with the top and bottom insets.
		/// </summary>
		static SKLattice LatticeForNinePatch(Rectangle rcSource, EdgeInsets fixedEdgesIn)
		{
			var lattice = new SKLattice();
			if (fixedEdgesIn.Right <= 0)
			{
				lattice.XDivs = new int[1] { (int)(rcSource.Left + fixedEdgesIn.Left) };
			}
			else
			{
				lattice.XDivs = new int[2] { (int)(rcSource.Left + fixedEdgesIn.Left), (int)(rcSource.Right - fixedEdgesIn.Right) };
			}

			if (fixedEdgesIn.Bottom <= 0)
			{
				lattice.YDivs = new int[1] { (int)(rcSource.Top + fixedEdgesIn.Top) };
			}
			else
			{
				lattice.YDivs = new int[2] { (int)(rcSource.Top + fixedEdgesIn.Top), (int)(rcSource.Bottom - fixedEdgesIn.Bottom) };
			}
			return lattice;
		}

	}
}
