/*
 * Implements the drawing context on OpenGL by batching textured, colored vertices into one vertex
 * buffer and sending them to the GPU in a single triangle-strip draw per texture. Each draw call
 * first maps its geometry through the current affine transform, clips it against the device-space
 * clip rectangle and skips it entirely once the state is fully clipped. Bitmaps, images and
 * rendered text sprites are packed into shared atlas textures, keyed by their unique id and
 * re-uploaded when their revision changes; orphaned regions are reclaimed when space runs out.
 * Reset must start every frame, Flush must end it, and Save/Restore bracket changes to transform
 * and clip.
 */
using System;
using SkiaSharp;
using System.Linq;
using System.Collections.Generic;
using Size = Topten.GuiKit.Size;
using Matrix = Topten.GuiKit.Primitives.Matrix4;
using Rectangle = Topten.GuiKit.Rectangle;
using Point = Topten.GuiKit.Vector;
using Polygon = Topten.GuiKit.Primitives.Polygon;
using Affine = Topten.GuiKit.Primitives.Affine;
using Topten.GuiKit.Primitives;
using System.Diagnostics;

namespace Topten.GuiKit.OpenGL
{
	/// <summary>
	/// A batch is drawn whenever the buffer fills, the bound texture must change, or Flush is
	/// called directly, so draw order is kept within one context.
	/// </summary>
	public class OpenGLDrawingContext : DrawingContext
	{
		/// <summary>
		/// The constructor creates the first atlas texture through InitTextureManager, which
		/// NullTexture depends on.
		/// </summary>
		public OpenGLDrawingContext()
		{
			_shader = new BasicShader();
			// The buffer holds 8192 vertices; draw calls check CanAppend and flush before it would
			// overflow.
			_vertexBuffer = new VertexBuffer<BasicShader.Vertex>(8192);
			_currentTextureInfo = null;

			InitTextureManager();
		}

		/// <summary>
		/// GPU objects are released before base.Dispose, and each is nulled so a second Dispose
		/// skips it.
		/// </summary>
		public override void Dispose()
		{
			if (_shader!=null)
			{ 
				_shader.Dispose(); 
				_shader=null;
			}

			if (_vertexBuffer!=null)
			{
				_vertexBuffer.Dispose();
				_vertexBuffer=null;
			}

			// Disposes every cached text sprite and every atlas texture.
			DisposeTextureManager();

			base.Dispose();
		}

		/// <summary>
		/// Must be called at the start of each frame before any drawing. It resets GL blend state,
		/// the vertex batch, the clip, the transform and the projection.
		/// </summary>
		public void Reset(Size clientSize, double pixelScale, SizeI viewportSize)
		{
            _clientSize = clientSize;

			_dpiScale = pixelScale;
            // The render cycle counter stamps sub-textures so AllocSubTexture can tell which
            // orphaned regions are old enough to free.
            _renderCycle++;

			Gl.Viewport(0, 0, viewportSize.Width, viewportSize.Height);
			Gl.Enable(EnableCap.Blend);
			// One and OneMinusSrcAlpha is the standard blend for premultiplied-alpha sources.
			Gl.BlendFunc(BlendingFactor.One, BlendingFactor.OneMinusSrcAlpha);

			_vertexBuffer.Reset();
			// Any Save without a matching Restore from the last frame is dropped here.
			_savedStates.Clear();
			// The clip starts as the whole client area in device pixels. For example, an 800x600
			// client at scale 2 gives a 1600x1200 clip.
			_currentState.rcClip = new Rectangle(Point.Zero, clientSize * pixelScale);
			_currentState.fullyClipped = _currentState.rcClip.IsEmpty;
			_currentState.transform = Affine.Identity;
			_transformChanged = true;

			// The transform is reset to identity and then scaled, so callers draw in points while
			// vertices come out in pixels.
			Scale(pixelScale);
			// The orthographic projection spans the same pixel extent as the initial clip, so
			// device-space vertex coordinates map onto the viewport.
			_projection = Matrix4.CreateOrthoProjection(0, 0, clientSize.Width * pixelScale, clientSize.Height * pixelScale, -1.0, 1.0);

			_currentTextureInfo = null;

            // Periodically purge any unused text sprites
            _frameNumber++;
            // Masking with 63 runs the purge on one frame in every 64.
            if ((_frameNumber & 63) == 0)
            {
                foreach (var i in _textSprites)
                {
                    if (_frameNumber - i.Value.LastUsedFrame > 63)
                    {
                        i.Value.Dispose();
                        _textSprites.Remove(i.Key);
                    }
                }
            }
		}

		/// <summary>
		/// Draws every vertex appended since the last flush as one triangle strip with one texture
		/// bound. A batch holding only solid fills has no texture set, so it binds NullTexture.
		/// </summary>
		public void Flush()
		{
			if (_vertexBuffer.IsEmpty)
			{
				// Clearing the texture here lets the next batch pick any texture without forcing
				// another flush.
				_currentTextureInfo = null;
				return;
			}

			if (_currentTextureInfo == null)
			{
				_currentTextureInfo = NullTexture;
			}

			_currentTextureInfo._texture.Bind(0);
			_vertexBuffer.Bind();

			_shader.UseProgram();
			_shader.TextureUnit = 0;
			_shader.Transform = _projection;

			Gl.DrawArrays(PrimitiveType.TriangleStrip, 0, _vertexBuffer.Length);
			_vertexBuffer.Reset();
			// After a draw the buffer is empty and unbound to a texture, so the next DrawBitmap
			// takes whatever texture it needs.
			_currentTextureInfo = null;
		}

		/// <summary>
		/// Reports the largest scale in the current transform. After Reset(…, 2.0) it is 2, and a
		/// further Scale(1.5) makes it 3.
		/// </summary>
		public override ScaleFactor PixelScale
		{
			get
			{
				return (ScaleFactor)_currentState.transform.MaxScaleFactor;
			}
		}

		/// <summary>
		/// Narrows the device-space clip to the bounds of r after transformation. Once the
		/// intersection is empty the state stays fully clipped until Restore or Reset.
		/// </summary>
		public override void ClipRect(Rectangle r)
		{
			if (_currentState.fullyClipped)
				return;

			if (!_currentState.rcClip.Intersect(r.Transform(_currentState.transform)))
			{
				_currentState.fullyClipped = true;
			}
		}

		public override void Scale(double scale)
		{
			// The new scale is multiplied on the left, so it applies to coordinates before the
			// existing transform. Translate and Transform compose the same way.
			_currentState.transform = Affine.MakeScale(scale)*_currentState.transform;
			// Marks the cached inverse as stale for InverseTransform.
			_transformChanged = true;
		}

		public override void Translate(Point offset)
		{
			_currentState.transform = Affine.MakeTranslate(offset.X, offset.Y) * _currentState.transform;
			_transformChanged = true;
		}

		public override void Transform(Affine affine)
		{
			_currentState.transform = affine * _currentState.transform;
			_transformChanged = true;
		}

		/// <summary>
		/// State is a struct, so pushing it stores a copy that later calls cannot change.
		/// </summary>
		public override void Save()
		{
			_savedStates.Push(_currentState);
		}

		public override void Restore()
		{
			// Popping an empty stack throws InvalidOperationException, so each Restore needs a
			// matching Save.
			_currentState = _savedStates.Pop();
			// Restore always marks the cached inverse as stale, because the restored transform may
			// differ from the current one.
			_transformChanged = true;
		}

		public override void Clear(Color color)
		{
			// The clip rectangle is in device space. Mapping it back through the inverse gives
			// user coordinates that FillRectangle transforms forward onto the clip again.
			FillRectangle(_currentState.rcClip.Transform(InverseTransform), color);
		}

		/// <summary>
		/// Solid rectangles are clipped in device space and appended as a four-vertex quad whose
		/// UVs point at the solid region of the null texture.
		/// </summary>
		public override void FillRectangle(Rectangle rect, Color color)
		{
			if (_currentState.fullyClipped)
				return;

			// Clip
			var rcClip = rect.Transform(_currentState.transform);
			var rcFinal = rcClip;
			// Intersect trims rcFinal in place and returns false when nothing is left.
			if (!rcFinal.Intersect(_currentState.rcClip))
				return;

			// Flush vertex buffer?
			if (!_vertexBuffer.CanAppend(4))
			{
				Flush();
			}

			// Append
			BasicShader.MakeStripQuad(_vertexBuffer, rcFinal, _rcNullTexture, color.Value);
		}

		/// <summary>
		/// The polygon is transformed into device space and clipped against the clip rectangle as a
		/// polygon, so rotated shapes keep their exact edges.
		/// </summary>
		public override void FillPolygon(Polygon poly, Color color)
		{
			if (_currentState.fullyClipped)
				return;

			// Clip
			var finalPoly = poly.Transform(_currentState.transform).Clip(new Polygon(_currentState.rcClip));
			if (finalPoly.IsEmpty)
				return;

			// A convex result can be appended as one strip; a concave one is broken into triangles
			// first.
			if (finalPoly.IsConvex)
			{
				// Flush vertex buffer?
				if (!_vertexBuffer.CanAppend(finalPoly.Points.Length))
				{
					Flush();
				}

				// Append
				BasicShader.MakeStripPoly(_vertexBuffer, finalPoly, _rcNullTexture, color.Value);
			}
			else
			{
				// Tesselate.Process fills this list with three points per triangle; when it
				// returns false nothing is drawn.
				var tris = new List<Point>();
				// Concave polygons are split into separate triangles. Three vertices are appended
				// per triangle, and capacity is checked for each triangle.
				if (Tesselate.Process(finalPoly.Points.ToList(), tris))
				{
					// Output triangles
					for (int i = 0; i < tris.Count; i += 3)
					{
						// Flush vertex buffer?
						if (!_vertexBuffer.CanAppend(3))
						{
							Flush();
						}

						// Each vertex uses the top-left of the null-texture UV rectangle, so the
						// fill color comes from the vertex color.
						_vertexBuffer.Append(
							new BasicShader.Vertex((float)tris[i + 0].X, (float)tris[i + 0].Y, (float)(_rcNullTexture.Left), (float)(_rcNullTexture.Top), color.Value),
							new BasicShader.Vertex((float)tris[i + 1].X, (float)tris[i + 1].Y, (float)(_rcNullTexture.Left), (float)(_rcNullTexture.Top), color.Value),
							new BasicShader.Vertex((float)tris[i + 2].X, (float)tris[i + 2].Y, (float)(_rcNullTexture.Left), (float)(_rcNullTexture.Top), color.Value)
						);
					}
				}
			}
		}

		/// <summary>
		/// The colors for the clipped edges are interpolated from the unclipped extent, so clipping
		/// does not stretch the gradient.
		/// </summary>
		public override void FillGradient(Rectangle rect, Color colorA, Color colorB, bool vertical = true)
		{
			if (_currentState.fullyClipped)
				return;

			// Clip
			var rcClip = rect.Transform(_currentState.transform);
			var rcFinal = rcClip;
			if (!rcFinal.Intersect(_currentState.rcClip))
				return;

			// Flush vertex buffer?
			if (!_vertexBuffer.CanAppend(4))
			{
				Flush();
			}

			// Append
			if (vertical)
			{
				// Example: rcClip has top 0 and height 100, and rcFinal spans 20 to 60. The quad
				// then runs from the color at 0.2 to the color at 0.6.
				var c1 = Color.Interpolate(colorA, colorB, (rcFinal.Top - rcClip.Top) / rcClip.Height);
				var c2 = Color.Interpolate(colorA, colorB, (rcFinal.Bottom - rcClip.Top) / rcClip.Height);
				BasicShader.MakeVerticalGradientQuad(_vertexBuffer, rcFinal, _rcNullTexture, c1.Value, c2.Value);
			}
			else
			{
				var c1 = Color.Interpolate(colorA, colorB, (rcFinal.Left - rcClip.Left) / rcClip.Width);
				var c2 = Color.Interpolate(colorA, colorB, (rcFinal.Right - rcClip.Left) / rcClip.Width);
				BasicShader.MakeHorizontalGradientQuad(_vertexBuffer, rcFinal, _rcNullTexture, c1.Value, c2.Value);
			}
		}

		/// <summary>
		/// Reuses the previous GPU bitmap when its scale and pixel size still match. Otherwise it
		/// disposes the previous bitmap and creates a new one.
		/// </summary>
		public override BitmapBase CreateOptimizedBitmap(BitmapBase previous, double width, double height, double scale, bool clearContents)
		{
			// A scale of zero means the context's own DPI scale.
			if (scale == 0)
				scale = _dpiScale;

			GpuBitmap previousImage = previous as GpuBitmap;
			// Sizes are compared in rounded pixels, so small point-size differences that round to
			// the same pixels still reuse the bitmap.
			if (previousImage != null && previousImage.Scale == scale && previousImage.PixelWidth == BitmapBase.RoundPointsToPixels(width, scale) && previousImage.PixelHeight == BitmapBase.RoundPointsToPixels(height, scale))
			{
				previousImage.AutoClear = clearContents;
				return previous;
			}
			else
			{
				if (previous != null)
					previous.Dispose();

				return new GpuBitmap(width, height, scale) { AutoClear = clearContents };
			}
		}

		/// <summary>
		/// Uploads the bitmap to an atlas ahead of time at the context's DPI scale.
		/// </summary>
		public override void PrepareBitmap(IBitmap bitmap)
		{
			PrepareTexture(bitmap, _dpiScale);
		}

		/// <summary>
		/// Draws rcSrc of the bitmap through an arbitrary affine transform, using a clipped polygon
		/// instead of an axis-aligned quad.
		/// </summary>
		public override void DrawBitmap(IBitmap bitmapOrImage, Rectangle rcSrc, Affine transform, float alpha)
		{
			if (_currentState.fullyClipped || bitmapOrImage==null || rcSrc.IsEmpty)
				return;

			// The matrix moves the source rectangle to the origin, applies the caller's transform,
			// and then applies the context transform, in that order.
			var final_matrix = Affine.MakeTranslate(-rcSrc.Left, -rcSrc.Top) * transform * _currentState.transform;

			// Clip
			var clipped_rects = new Polygon(rcSrc).Transform(final_matrix).Clip(new Polygon(_currentState.rcClip));
			if (clipped_rects.IsEmpty)
				return;

			// Mapping the clipped polygon back through the inverse gives the source coordinates
			// for each clipped vertex, and these become its texture coordinates.
			var clipped_rects_src = clipped_rects.Transform(final_matrix.Inverse());

			// The texture is prepared at the final on-screen scale, so scalable images rasterize
			// at the resolution they will be displayed at.
			var t = PrepareTexture(bitmapOrImage, (double)(PixelScale * transform.MaxScaleFactor));
			// A null result means the atlas could not hold the image, and the draw is skipped.
			if (t==null)
				return;

			// Flush vertex buffer?
			if (!_vertexBuffer.CanAppend(clipped_rects_src.Points.Length) ||
				(_currentTextureInfo != null && _currentTextureInfo != t.TextureInfo))
			{
				Flush();
			}

			_currentTextureInfo = t.TextureInfo;

			BasicShader.MakeStripPoly(_vertexBuffer, clipped_rects, clipped_rects_src, new Rectangle(Point.Zero, bitmapOrImage.PointSize), t.TextureUV, 0, alpha);
        }



		/// <summary>
		/// Draws rcSrc of the bitmap into rcDest as an axis-aligned quad, adjusting the UVs for
		/// both the source rectangle and the clipping.
		/// </summary>
		public override void DrawBitmap(IBitmap bitmapOrImage, Rectangle rcDest, Rectangle rcSrc, float alpha = 1)
		{
			if (_currentState.fullyClipped || bitmapOrImage == null || rcSrc.IsEmpty || rcDest.IsEmpty)
				return;

			// Clip
			var rcClip = rcDest.Transform(_currentState.transform);
			var rcFinal = rcClip;
			if (!rcFinal.Intersect(_currentState.rcClip))
				return;

			// What scale is the bitmap being drawn at
			var scale = Math.Max(rcDest.Width / rcSrc.Width, rcDest.Height / rcSrc.Height);

			var t = PrepareTexture(bitmapOrImage, (double)(PixelScale*scale));
			if (t==null)
				return;

			// Flush vertex buffer?
			if (!_vertexBuffer.CanAppend(4) ||
				(_currentTextureInfo != null && _currentTextureInfo != t.TextureInfo))
			{
				Flush();
			}

			_currentTextureInfo = t.TextureInfo;

			// Work out UV coords
			var uv1 = CalculateUV(t.TextureUV, new Rectangle(Point.Zero, bitmapOrImage.PointSize), rcSrc);
			// Then narrows those UVs again by the fraction of the destination the clip removed.
			var uv2 = CalculateUV(uv1, rcClip, rcFinal);

			// Output it
			BasicShader.MakeStripQuad(_vertexBuffer, rcFinal, uv2, 0, alpha);
		}

		/// <summary>
		/// Flushes pending work, then writes the current clip rectangle into the depth buffer with
		/// color writes masked off, so a later depth-tested draw can be limited to it.
		/// </summary>
		public void ClipToDepthBuffer()
		{
			// Flush vertex buffer?
			Flush();

			// Get a clear depth buffer
			Gl.Enable(EnableCap.DepthTest);
			Gl.ClearDepthf(5.0f);
			Gl.Clear(ClearBufferMask.DepthBufferBit);

			// Draw quad into depth buffer
			Gl.ColorMask(false, false, false, false);
			Gl.Enable(EnableCap.DepthTest);
			// DepthFunc Always makes the quad write its depth no matter what the buffer already
			// holds.
			Gl.DepthFunc(DepthFunction.Always);
			BasicShader.MakeStripQuad(_vertexBuffer, _currentState.rcClip, _rcNullTexture, Color.Red.Value);
			Flush();

			// Reset
			Gl.ColorMask(true, true, true, true);
		}

		/// <summary>
		/// Draws a whole texture immediately with caller-supplied UV and screen coordinates,
		/// outside the atlas batching. It throws ArgumentException when the two arrays differ in
		/// length.
		/// </summary>
		public void DrawTexture(Texture texture, Point[] uv_coords, Point[] screen_coords, float alpha = 1)
		{
			int vertCount = uv_coords.Length;
			if (vertCount != screen_coords.Length)
			{
				throw new ArgumentException("coordinate count mismatch");
			}

			// This also flushes, leaving the vertex buffer empty, so the DrawArrays below draws
			// only these vertices.
			ClipToDepthBuffer();

			// Screen coordinates go through the current transform; the UVs are used as given.
			var transformed_coords = screen_coords.Select(x=>_currentState.transform.Transform(x)).ToArray();

			var verts = _vertexBuffer.Append(vertCount);
			for (int i = 0; i < vertCount; i++)
			{
				verts[i] = new BasicShader.Vertex((float)transformed_coords[i].X, (float)transformed_coords[i].Y, (float)uv_coords[i].X, (float)uv_coords[i].Y, 0, alpha);
			}

			texture.Bind(0);
			_vertexBuffer.Bind();

			_shader.UseProgram();
			_shader.TextureUnit = 0;
			_shader.Transform = _projection;

			// Equal passes only fragments that match the depth written by the clip quad.
			Gl.DepthFunc(DepthFunction.Equal);
			Gl.DrawArrays(PrimitiveType.TriangleStrip, 0, _vertexBuffer.Length);

			Gl.Disable(EnableCap.DepthTest);
			_vertexBuffer.Reset();
			// The batch texture is cleared because the bound texture here is not an atlas texture.
			_currentTextureInfo = null;

			texture.Unbind();
		}

		/// <summary>
		/// Splits the image into a 3x3 grid using the fixed insets. Corners keep their size, edge
		/// pieces stretch along one axis, and the center stretches along both.
		/// </summary>
		public override void DrawNineSlice(IBitmap bitmapOrImage, Rectangle rcDest, EdgeInsets fixedEdgesIn, float alpha = 1)
		{
			if (_currentState.fullyClipped || bitmapOrImage == null || rcDest.IsEmpty)
				return;

			// Clip
			var rcClip = rcDest.Transform(_currentState.transform);
			var rcFinal = rcClip;
			if (!rcFinal.Intersect(_currentState.rcClip))
				return;

			// Nine slices of GpuBitmaps aren't supported
			if (bitmapOrImage is GpuBitmap)
			{
				// GPU bitmaps are rejected here with NotImplementedException.
				throw new NotImplementedException("GpuImages nine slices not currently supported");
			}

			// Get the raster texture
			var image = bitmapOrImage.GetBitmap(PixelScale);

			// Calculate the 9 rectangles to draw...
			//
			//  (1)-(2)-(3)
			//   |   |   |
			//  (4)-(5)-(6)
			//   |   |   |
			//  (7)-(8)-(9)

			// First calculate some useful rectangles..
			var rcPixelDest = rcDest;

			var rcPixelDest_Inner = rcPixelDest.ApplyInsets(fixedEdgesIn);

			var rcSrc = new Rectangle(Point.Zero, image.PointSize);
			var rcSrc_Inner = rcSrc.ApplyInsets(fixedEdgesIn);

			// Now calculate the 9 rectangles...
			// (1)
			DrawBitmap(image, new Rectangle(rcPixelDest.Left, rcPixelDest.Top, rcPixelDest_Inner.Left - rcPixelDest.Left, rcPixelDest_Inner.Top - rcPixelDest.Top), 
							  new Rectangle(rcSrc.Left, rcSrc.Top, rcSrc_Inner.Left - rcSrc.Left, rcSrc_Inner.Top - rcSrc.Top), alpha);

			// (2)
			DrawBitmap(image, new Rectangle(rcPixelDest_Inner.Left, rcPixelDest.Top, rcPixelDest_Inner.Width, rcPixelDest_Inner.Top - rcPixelDest.Top),
							  new Rectangle(rcSrc_Inner.Left, rcSrc.Top, rcSrc_Inner.Width, rcSrc_Inner.Top - rcSrc.Top), alpha);

			// (3)
			DrawBitmap(image, new Rectangle(rcPixelDest_Inner.Right, rcPixelDest.Top, rcPixelDest.Right - rcPixelDest_Inner.Right, rcPixelDest_Inner.Top - rcPixelDest.Top),
							  new Rectangle(rcSrc_Inner.Right, rcSrc.Top, rcSrc.Right - rcSrc_Inner.Right, rcSrc_Inner.Top - rcSrc.Top), alpha);

			// (4)
			DrawBitmap(image, new Rectangle(rcPixelDest.Left, rcPixelDest_Inner.Top, rcPixelDest_Inner.Left - rcPixelDest.Left, rcPixelDest_Inner.Height),
							  new Rectangle(rcSrc.Left, rcSrc_Inner.Top, rcSrc_Inner.Left - rcSrc.Left, rcSrc_Inner.Height), alpha);

			// (5)
			DrawBitmap(image, new Rectangle(rcPixelDest_Inner.Left, rcPixelDest_Inner.Top, rcPixelDest_Inner.Width, rcPixelDest_Inner.Height),
							  new Rectangle(rcSrc_Inner.Left, rcSrc_Inner.Top, rcSrc_Inner.Width, rcSrc_Inner.Height), alpha);

			// (6)
			DrawBitmap(image, new Rectangle(rcPixelDest_Inner.Right, rcPixelDest_Inner.Top, rcPixelDest.Right - rcPixelDest_Inner.Right, rcPixelDest_Inner.Height),
							  new Rectangle(rcSrc_Inner.Right, rcSrc_Inner.Top, rcSrc.Right - rcSrc_Inner.Right, rcSrc_Inner.Height), alpha);

			// (7)
			DrawBitmap(image, new Rectangle(rcPixelDest.Left, rcPixelDest_Inner.Bottom, rcPixelDest_Inner.Left - rcPixelDest.Left, rcPixelDest.Bottom - rcPixelDest_Inner.Bottom),
							  new Rectangle(rcSrc.Left, rcSrc_Inner.Bottom, rcSrc_Inner.Left - rcSrc.Left, rcSrc.Bottom - rcSrc_Inner.Bottom), alpha);

			// (8)
			DrawBitmap(image, new Rectangle(rcPixelDest_Inner.Left, rcPixelDest_Inner.Bottom, rcPixelDest_Inner.Width, rcPixelDest.Bottom - rcPixelDest_Inner.Bottom),
							  new Rectangle(rcSrc_Inner.Left, rcSrc_Inner.Bottom, rcSrc_Inner.Width, rcSrc.Bottom - rcSrc_Inner.Bottom), alpha);

			// (9)
			DrawBitmap(image, new Rectangle(rcPixelDest_Inner.Right, rcPixelDest_Inner.Bottom, rcPixelDest.Right - rcPixelDest_Inner.Right, rcPixelDest.Bottom - rcPixelDest_Inner.Bottom), 
							  new Rectangle(rcSrc_Inner.Right, rcSrc_Inner.Bottom, rcSrc.Right - rcSrc_Inner.Right, rcSrc.Bottom - rcSrc_Inner.Bottom), alpha);
		}


		/// <summary>
		/// Measures the string and lays it out top-left in a rectangle of exactly that size.
		/// </summary>
		public override void DrawText(string text, Point point, Font font, Color color)
		{
			if (string.IsNullOrEmpty(text))
				return;

			DrawText(text, new Rectangle(point, font.MeasureString(text)), font, color, Gravity.Left | Gravity.Top, 0, MnemonicTextStyle.None);
		}

		/// <summary>
		/// Renders text into a cached GPU sprite, then positions the sprite within rect using the
		/// alignment.
		/// </summary>
		public override void DrawText(string text, Rectangle rect, Font font, Color color, Gravity align, int maxLines = 0, MnemonicTextStyle mnemonicStyle = MnemonicTextStyle.None)
		{
			if (rect.Width < 1 || rect.Height < 1 || string.IsNullOrEmpty(text))
				return;

			// Pads the sprite horizontally so glyphs that overhang their measured width are not
			// cut off. Example: font size 13 gives ceil(6.5)·2 = 14, which is 7 pixels on each
			// side.
			double sprite_border = Math.Ceiling(font.Size / 2) * 2;

			// Every input that changes the rendered pixels is part of the key, including the pixel
			// scale and the paint options. Changing any of them creates a new sprite instead of
			// reusing a stale one.
			var key = new TextSpriteKey()
			{
				text = text,
				size = rect.Size,
				font = font,
				color = color.Value,
				maxLines = maxLines,
				align = align,
				pixelScale = (double)PixelScale,
				mnemonicStyle = mnemonicStyle,
				revision = 0,
				hinting = TextPaintOptions.Hinting,
				edging = TextPaintOptions.Edging,
				subpixelPositioning = TextPaintOptions.SubpixelPositioning,
			};

			if (!_textSprites.TryGetValue(key, out BitmapBase bitmap))
			{
                // The layout goes through shared text block and style objects, so their settings
                // come from this call alone.
                font.SetupSharedTextBlock(text, rect.Size, maxLines, mnemonicStyle);
                FontExtensions.SharedStyle.Value.TextColor = color.ToSK();
                FontExtensions.SharedStyleUnderline.Value.TextColor = color.ToSK();
                var tb = FontExtensions.SharedTextBlock.Value;

				tb.Alignment = align.ToRTK();
				// Setting MaxWidth to the measured width applies the alignment within the text's
				// own width instead of the rectangle's.
				tb.MaxWidth = tb.MeasuredWidth;

				var gpuBitmap = new GpuBitmap(tb.MeasuredWidth + sprite_border, tb.MeasuredHeight, PixelScale);
				bitmap = gpuBitmap;

				gpuBitmap.AutoClear = true;

				using (var surface = gpuBitmap.MapSurface())
				{
					// Shifts the painting right by half the border, leaving equal padding on both
					// sides.
					surface.Canvas.Translate((float)(sprite_border / 2), 0);
					tb.Paint(surface.Canvas, TextPaintOptions);
				}
				gpuBitmap.UnmapSurface();

				_textSprites.Add(key, bitmap);
			}
			// Marks the sprite as used this frame for the periodic purge in Reset.
			bitmap.LastUsedFrame = _frameNumber;

			var rc_sprite = rect.ApplyGravity(new Size(bitmap.PointSize.Width - sprite_border, bitmap.PointSize.Height), align);
			// The draw position is moved left by half the border so the glyphs land where the
			// unpadded layout put them, then snapped to whole pixels.
			DrawBitmap(bitmap, new Point((rc_sprite.Left - sprite_border / 2).Snap(PixelScale), rc_sprite.Top.Snap(PixelScale)));
		}

		/// <summary>
		/// Draws a RichString with no width, height or line limits at a point, caching the sprite
		/// under the string's revision instead of its text.
		/// </summary>
		public override void DrawText(Topten.RichTextKit.RichString text, Point point, Font font, Color color)
		{
			if (text == null)
				return;

			// These assignments change the caller's RichString, and they set its style and
			// constraints before measuring.
			text.DefaultStyle = font.ToRTK(color);
			text.MaxLines = null;
			text.MaxWidth = null;
			text.MaxHeight = null;
			text.DefaultAlignment = Topten.RichTextKit.TextAlignment.Left;

			double sprite_border = Math.Ceiling(font.Size / 2) * 2;

			var key = new TextSpriteKey()
			{
				size = new Size(text.MeasuredWidth, text.MeasuredHeight),
				font = font,
				color = color.Value,
				maxLines = 0,
				align = Gravity.Left,
				pixelScale = (double)PixelScale,
				revision = text.Revision,
				hinting = TextPaintOptions.Hinting,
				edging = TextPaintOptions.Edging,
				subpixelPositioning = TextPaintOptions.SubpixelPositioning,
			};

			if (!_textSprites.TryGetValue(key, out BitmapBase bitmap))
			{
				var gpuBitmap = new GpuBitmap(text.MeasuredWidth + sprite_border, text.MeasuredHeight, (double)PixelScale);
				bitmap = gpuBitmap;

				gpuBitmap.AutoClear = true;
				using (var surface = gpuBitmap.MapSurface())
				{
					surface.Canvas.Translate((float)(sprite_border / 2), 0);
					text.Paint(surface.Canvas, TextPaintOptions);
				}
				gpuBitmap.UnmapSurface();

				_textSprites.Add(key, bitmap);
			}
			bitmap.LastUsedFrame = _frameNumber;

			DrawBitmap(bitmap, new Point((point.X - sprite_border / 2).Snap(PixelScale), point.Y.Snap(PixelScale)));
		}

		/// <summary>
		/// Draws a RichString constrained to rect. An empty measured width, or a rect narrower or
		/// shorter than one unit, draws nothing.
		/// </summary>
		public override void DrawText(Topten.RichTextKit.RichString text, Rectangle rect, Font font, Color color, Gravity align, int maxLines = 0)
		{
			if (text == null || rect.Width < 1 || rect.Height < 1 || text.MeasuredWidth==0)
				return;

			text.DefaultStyle = font.ToRTK(color);
			text.MaxLines = maxLines != 0 ? maxLines : null;
			text.MaxWidth = (float)rect.Width;
			text.MaxHeight = (float)rect.Height;
			text.DefaultAlignment = align.ToRTK();

			double sprite_border = Math.Ceiling(font.Size / 2) * 2;

			var key = new TextSpriteKey()
			{
				size = new Size(text.MeasuredWidth, text.MeasuredHeight),
				font = font,
				color = color.Value,
				maxLines = maxLines,
				align = align & Gravity.HorzMask,
				pixelScale = (double)PixelScale,
				revision = text.Revision,
				hinting = TextPaintOptions.Hinting,
				edging = TextPaintOptions.Edging,
				subpixelPositioning = TextPaintOptions.SubpixelPositioning,
			};

			if (!_textSprites.TryGetValue(key, out BitmapBase bitmap))
			{
				var gpuBitmap = new GpuBitmap(text.MeasuredWidth + sprite_border, text.MeasuredHeight, PixelScale);
				bitmap = gpuBitmap;
				gpuBitmap.AutoClear = true;
				using (var surface = gpuBitmap.MapSurface())
				{
					if (surface!=null)
					  { 
						// The sprite is only as wide as the measured text, so right or centered
						// layout within MaxWidth must be shifted back. Example: with MaxWidth 200,
						// measured width 120 and right alignment, the offset drops by 80.
						double offscreen = (float)(sprite_border / 2);
						if (text.MaxWidth != null)
						{
							switch (align & Gravity.HorzMask)
							{
								case Gravity.Right:
									offscreen -= (text.MaxWidth.Value - text.MeasuredWidth);
									break;
								case Gravity.Center:
									offscreen -= (text.MaxWidth.Value - text.MeasuredWidth) / 2;
									break;
							}
						}
						surface.Canvas.Translate((float)offscreen, 0);
						text.Paint(surface.Canvas, TextPaintOptions);
					}
				}
				gpuBitmap.UnmapSurface();

				_textSprites.Add(key, bitmap);
			}
			bitmap.LastUsedFrame = _frameNumber;

			var rc_sprite = rect.ApplyGravity(new Size(bitmap.PointSize.Width - sprite_border, bitmap.PointSize.Height), align);
			DrawBitmap(bitmap, new Point((rc_sprite.Left - sprite_border / 2).Snap(PixelScale), rc_sprite.Top.Snap(PixelScale)));
		}

		/// <summary>
		/// Returns a Skia canvas whose drawing is composited into this context when the wrapper is
		/// disposed.
		/// </summary>
		public override DrawingCanvas GetCanvas(Rectangle bounds)
		{
			return new CanvasWrapper(this, bounds);
		}

		/// <summary>
		/// Renders through an offscreen GPU bitmap that covers the whole-pixel bounds enclosing the
		/// requested rectangle.
		/// </summary>
		class CanvasWrapper : DrawingCanvas
		{
			OpenGLDrawingContext _owner;
			SkiaDrawingContext _ctx;
			GpuBitmap _bitmap;
			RectangleI _pixelBounds;
			public CanvasWrapper(OpenGLDrawingContext owner, Rectangle bounds)
			{
				_owner = owner;
				_pixelBounds = owner.PixelScale.ToPixelsEnclosing(bounds);
				_bitmap = new GpuBitmap(owner.PixelScale, _pixelBounds.Width, _pixelBounds.Height);
				_ctx = _bitmap.CreateDrawingContext();
				// bounds is recomputed from the whole-pixel rectangle, so the translation matches
				// the bitmap's actual origin.
				bounds = owner.PixelScale.ToPoints(_pixelBounds);
				// Translating by the negated top-left lets callers draw in the owner's point
				// coordinates and land inside the bitmap.
				_ctx.Translate(-bounds.TopLeft);
			}

			public override SKCanvas Canvas
			{
				get
				{
					return _ctx.Canvas;
				}
			}

			/// <summary>
			/// The Skia context is disposed before the bitmap is drawn into the owner at the
			/// pixel-aligned top-left. The bitmap is disposed afterwards.
			/// </summary>
			public override void Dispose()
			{
				_ctx.Dispose();
				_ctx = null;
				_owner.DrawBitmap(_bitmap, _owner.PixelScale.ToPoints(_pixelBounds.TopLeft));
				_bitmap.Dispose();
			}
		}

		#region Texture Management

		/// <summary>
		/// Pairs one GPU texture with the atlas that tracks which of its regions are in use.
		/// </summary>
		class TextureInfo
		{
			public Texture _texture;
			public Atlas _atlas;
		}

		/// <summary>
		/// Atlas sizes in pixels. New textures are never smaller than the minimum and are rounded
		/// up to multiples of the granularity.
		/// </summary>
		int _minTextureSize;
		int _maxTextureSize;
		int _defaultTextureSize;
		int _textureGranularity;
		List<TextureInfo> _textures = new List<TextureInfo>();
        uint _frameNumber;

		/// <summary>
		/// Reads the GL texture size limit and creates the first atlas texture, which then serves
		/// as NullTexture.
		/// </summary>
		void InitTextureManager()
		{
			_minTextureSize = 128;
			Gl.Get(GetPName.MaxTextureSize, out _maxTextureSize);
			// The default atlas is 1024 pixels times the integer part of the system DPI scale,
			// capped at the GL maximum.
			_defaultTextureSize = Math.Min(_maxTextureSize, 1024 * (int)SystemMetrics.SystemDpiScale);
			_textureGranularity = 256;

			CreateTexture(_defaultTextureSize, _defaultTextureSize);
		}

		void DisposeTextureManager()
		{
            foreach (var i in _textSprites)
            {
                i.Value.Dispose();
            }
            _textSprites.Clear();

            foreach (var i in _textures)
			{
				i._texture.Dispose();
			}
			_textures.Clear();
		}

		/// <summary>
		/// The first texture created always holds the reserved solid region at its origin, which
		/// solid fills use.
		/// </summary>
		TextureInfo NullTexture
		{
			get
			{
				return _textures[0];
			}
		}

		/// <summary>
		/// Every atlas texture reserves its top-left 16x16 area, filled with 0, before any other
		/// allocation, so solid-fill UVs at (0,0) are valid in each one.
		/// </summary>
		TextureInfo CreateTexture(int width, int height)
		{
			var t = new Texture();
			t.ReserveBits(width, height);

			// Fill a 16x16 region to use as the solid fill texture
			t.Fill(0, 0, 16, 16, 0);

			// Create the atlas and reserve the region
			var a = new Atlas(width, height);
			a.Alloc(16, 16);

			var ti = new TextureInfo()
			{
				_texture = t,
				_atlas = a,
			};

			_textures.Add(ti);
			return ti;
		}

		/// <summary>
		/// Returns null when the atlas has no free region large enough.
		/// </summary>
		SubTexture AllocInTexture(TextureInfo ti, int width, int height)
		{
			var loc = ti._atlas.Alloc(width, height);
			if (loc != null)
			{
				return new SubTexture()
				{
					Region = loc,
					TextureInfo = ti,
					Texture = ti._texture
				};
			}
			return null;
		}

		/// <summary>
		/// Records where a bitmap lives in an atlas, the revision last uploaded, and the last
		/// render cycle it was used.
		/// </summary>
		class SubTexture
		{
			public TextureInfo TextureInfo;
			public Texture Texture;
			public Rectangle TextureUV;
			public UInt32 Revision;
			public Atlas.Region Region;
            public UInt32 LastUsedRenderCycle;

            /// <summary>
            /// A weak reference keeps the atlas cache from holding the bitmap alive. IsOrphaned is
            /// true once the bitmap has been collected or disposed.
            /// </summary>
            public System.WeakReference<BitmapBase> Owner;
            public bool IsOrphaned
            {
                get
                {
                    if (!Owner.TryGetTarget(out BitmapBase target))
                        return true;

                    return target.IsDisposed;
                }
            }
        }

		/// <summary>
		/// Looks for space in the current batch texture first, so drawing the new bitmap does not
		/// force a flush. It then tries the other textures, then reclaims orphaned regions, and
		/// only after that creates a new texture.
		/// </summary>
		SubTexture AllocSubTexture(int width, int height)
		{
			if (width>=_maxTextureSize || height>_maxTextureSize)
				return null;

			if (_currentTextureInfo != null)
			{
				var s = AllocInTexture(_currentTextureInfo, width, height);
				if (s != null)
					return s;
			}

			foreach (var i in _textures)
			{
				if (i != _currentTextureInfo)
				{ 
					var s = AllocInTexture(i, width, height);
					if (s != null)
						return s;
				}
			}

            // Free up unused textures
            var usedTextures=new HashSet<TextureInfo>();
            foreach (var t in _subTextureMap.Where(x=>x.Value.IsOrphaned).ToList())
            {
                // Only orphans that have not been used for more than two render cycles are freed.
                if (t.Value.LastUsedRenderCycle < _renderCycle - 2)
                {
                    usedTextures.Add(t.Value.TextureInfo);
					FreeSubTexture(t.Value);
                    _subTextureMap.Remove(t.Key);
                }
            }
			// The retry covers only textures that just gained free space.
			foreach (var t in usedTextures)
			{
				var s = AllocInTexture(t, width, height);
				if (s!=null)
					return s;
			}

			// Allocate more space
			int new_width = (width + 16 + _textureGranularity) / _textureGranularity * _textureGranularity;
			int new_height = (height + 16 + _textureGranularity) / _textureGranularity * _textureGranularity;
			if (new_width < _minTextureSize)
				new_width = _minTextureSize;
			if (new_height < _minTextureSize)
				new_height = _minTextureSize;

			// Create new texture
			var newTexture = CreateTexture(new_width, new_height);
			if (newTexture == null)
				return null;

			// Should succeed on the new texture
			return AllocInTexture(newTexture, width, height);
		}

		void FreeSubTexture(SubTexture sub)
		{
			sub.TextureInfo._atlas.Free(sub.Region);
		}


		#endregion

		#region Texture Manager

		Rectangle _rcNullTexture = new Rectangle(0, 0, 0, 0);
		Dictionary<long, SubTexture> _subTextureMap = new Dictionary<long, SubTexture>();
        uint _renderCycle;

        /// <summary>
        /// Returns the atlas region holding the bitmap's pixels at the given scale, allocating and
        /// uploading as needed. Returns null if no space can be found.
        /// </summary>
        SubTexture PrepareTexture(IBitmap bitmapOrImage, double finalScale)
		{
			if (bitmapOrImage is GpuBitmap bitmap)
			{
				// Allocate a texture?
				if (!_subTextureMap.TryGetValue(bitmap.uniqueId, out SubTexture sub))
				{
					sub = AllocSubTexture(bitmap.ActualPixelWidth, bitmap.ActualPixelHeight);
					if (sub == null)
					{
						return null;
					}

					_subTextureMap.Add(bitmap.uniqueId, sub);
					sub.Owner = new System.WeakReference<BitmapBase>(bitmap);
					// UVs begin one texel inside the region and cover the bitmap's pixel size,
					// normalized by the atlas dimensions.
					sub.TextureUV = Rectangle.FromCoords((sub.Region.x + 1) / (double)sub.TextureInfo._atlas.Width, (sub.Region.y + 1) / (double)sub.TextureInfo._atlas.Height,
                        (sub.Region.x + 1 + bitmap.PixelWidth) / (double)sub.TextureInfo._atlas.Width, (sub.Region.y + 1 + bitmap.PixelHeight) / (double)sub.TextureInfo._atlas.Height);
				}

				// The texture is re-uploaded only when the bitmap's revision differs from the one
				// last uploaded.
				if (sub.Revision != bitmap.revision)
				{
					sub.Texture.SetBitsFromPixbuf(sub.Region.x, sub.Region.y, bitmap.ActualPixelWidth, bitmap.ActualPixelHeight, bitmap.Handle, bitmap.PixelFormat);
					sub.Revision = bitmap.revision;
				}
                sub.LastUsedRenderCycle = _renderCycle;
                return sub;
			}

			// Any other image is rasterized for the requested scale, and that raster becomes the
			// cache entry.
			var img = bitmapOrImage.GetBitmap(finalScale);

			// Allocate a texture?
			if (!_subTextureMap.TryGetValue( img.uniqueId, out SubTexture imageSub))
			{
				// Two extra pixels leave a one-pixel cleared border around the image inside the
				// atlas.
				imageSub = AllocSubTexture(img.PixelWidth + 2, img.PixelHeight + 2);
				if (imageSub == null)
				{
					return null;
				}

				_subTextureMap.Add(img.uniqueId, imageSub);
				imageSub.Owner = new System.WeakReference<BitmapBase>(img);
				imageSub.TextureUV = Rectangle.FromCoords((imageSub.Region.x + 1) / (double)imageSub.TextureInfo._atlas.Width, (imageSub.Region.y + 1) / (double)imageSub.TextureInfo._atlas.Height,
                    (imageSub.Region.x + 1 + img.PixelWidth) / (double)imageSub.TextureInfo._atlas.Width, (imageSub.Region.y + 1 + img.PixelHeight) / (double)imageSub.TextureInfo._atlas.Height);
			}

			if (imageSub.Revision != img.revision)
			{
				// The whole region, border included, is cleared before the image is written one
				// pixel in from its corner.
				imageSub.Texture.Clear(imageSub.Region.x, imageSub.Region.y, imageSub.Region.w, imageSub.Region.h);
				imageSub.Texture.SetBits(imageSub.Region.x+1, imageSub.Region.y+1, img.SKBitmap);
				imageSub.Revision = img.revision;
			}
            imageSub.LastUsedRenderCycle = _renderCycle;
            return imageSub;
		}

		/// <summary>
		/// Maps rcSrc, a part of rcImage, to the same part of the uv rectangle. Example: uv
		/// spanning 0.5 to 0.75, a 100-wide image and a source starting at 40 with width 20 give a
		/// left of 0.6 and a width of 0.05.
		/// </summary>
		Rectangle CalculateUV(Rectangle uv, Rectangle rcImage, Rectangle rcSrc)
		{
			if (rcImage == rcSrc)
				return uv;

			Rectangle result;
			result.Left = uv.Left + (rcSrc.Left - rcImage.Left) * uv.Width / rcImage.Width;
			result.Width = rcSrc.Width * uv.Width / rcImage.Width;
			result.Top = uv.Top + (rcSrc.Top - rcImage.Top) * uv.Height / rcImage.Height;
			result.Height = rcSrc.Height * uv.Height / rcImage.Height;
			return result;
		}


		#endregion

		#region Current State

		Size _clientSize;
		BasicShader _shader;
		VertexBuffer<BasicShader.Vertex> _vertexBuffer;
		TextureInfo _currentTextureInfo;

		/// <summary>
		/// Transform maps user points to device pixels. rcClip is in device pixels, and
		/// fullyClipped lets draw calls return early.
		/// </summary>
		struct State
		{
			public Affine transform;
			public bool fullyClipped;
			public Rectangle rcClip;
		}
		double _dpiScale;
		State _currentState;
		Stack<State> _savedStates = new Stack<State>();

		bool _transformChanged;
		Matrix _projection;
		Affine _inverseTransform;

		/// <summary>
		/// Caches the inverse of the current transform, recomputing it only after the transform has
		/// changed.
		/// </summary>
		Affine InverseTransform
		{
			get
			{
				if (_transformChanged)
				{
					_inverseTransform = _currentState.transform.Inverse();
					_transformChanged = false;
				}
				return _inverseTransform;
			}
		}

		public Affine CurrentTransform
		{
			get
			{
				return _currentState.transform;
			}
		}

		public Rectangle CurrentClip
		{
			get
			{
				return _currentState.rcClip;
			}
		}

		public bool FullyClipped
		{
			get
			{
				return _currentState.fullyClipped;
			}
		}

		public Matrix CurrentProjection
		{
			get
			{
				return _projection;
			}
		}

		/// <summary>
		/// Cache key for rendered text sprites, compared field by field so equal inputs reuse the
		/// same sprite.
		/// </summary>
		struct TextSpriteKey
		{
			public string text;
			public Size size;
			public Font font;
			public uint color;
			public int maxLines;
			public Gravity align;
			public double pixelScale;
			public MnemonicTextStyle mnemonicStyle;
			public uint revision;
			public SKFontHinting hinting;
			public SKFontEdging edging;
			public bool subpixelPositioning;

			public override bool Equals(object obj)
			{
				if (obj is TextSpriteKey)
				{
					var o = (TextSpriteKey)obj;
					return text == o.text &&
						   EqualityComparer<Size>.Default.Equals(size, o.size) &&
						   EqualityComparer<Font>.Default.Equals(font, o.font) &&
						   color == o.color &&
						   maxLines == o.maxLines &&
						   align == o.align &&
						   pixelScale == o.pixelScale &&
						   mnemonicStyle == o.mnemonicStyle &&
						   revision == o.revision &&
						   edging == o.edging &&
						   hinting == o.hinting &&
						   subpixelPositioning == o.subpixelPositioning;
				}
				return false;
			}

			public override int GetHashCode()
			{
				// Combines the fields with a fixed seed and multiplier, covering the same fields
				// that Equals compares.
				int hashCode = 360135089;
				hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(text);
				hashCode = hashCode * -1521134295 + size.GetHashCode();
				hashCode = hashCode * -1521134295 + EqualityComparer<Font>.Default.GetHashCode(font);
				hashCode = hashCode * -1521134295 + color.GetHashCode();
				hashCode = hashCode * -1521134295 + maxLines.GetHashCode();
				hashCode = hashCode * -1521134295 + align.GetHashCode();
				hashCode = hashCode * -1521134295 + pixelScale.GetHashCode();
				hashCode = hashCode * -1521134295 + mnemonicStyle.GetHashCode();
				hashCode = hashCode * -1521134295 + revision.GetHashCode();
				hashCode = hashCode * -1521134295 + hinting.GetHashCode();
				hashCode = hashCode * -1521134295 + edging.GetHashCode();
				hashCode = hashCode * -1521134295 + subpixelPositioning.GetHashCode();
				return hashCode;
			}
        }

        /// <summary>
        /// Rendered text sprites, disposed when the texture manager is disposed.
        /// </summary>
        Dictionary<TextSpriteKey, BitmapBase> _textSprites = new Dictionary<TextSpriteKey, BitmapBase>();
		#endregion
	}
}
