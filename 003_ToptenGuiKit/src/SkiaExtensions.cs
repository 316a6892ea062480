/*
 * Extension methods that convert GuiKit primitives (affine transforms, regions, rectangles,
 * vectors, sizes and colors) to SkiaSharp types, plus ToGK methods for converting Skia rectangles
 * back.
 */
using SkiaSharp;
using Topten.GuiKit.Primitives;
using System;
using Topten.RichTextKit;


namespace Topten.GuiKit
{
	public static class SkiaExtensions
	{
		/// <summary>
		/// Fills the row-major 3x3 Skia matrix with M11, M21, M31 as the first row, M12, M22, M32
		/// as the second, and 0, 0, 1 as the last.
		/// </summary>
		public static SKMatrix ToSK(this Affine This)
		{
			return new SKMatrix()
			{
				Values = new float[] { (float)This.M11, (float)This.M21, (float)This.M31, (float)This.M12, (float)This.M22, (float)This.M32, 0, 0, 1 }
			};
		}

		/// <summary>
		/// Each rectangle is offset, then scaled, then unioned in. Edges round outward (floor for
		/// left and top, ceiling for right and bottom), so partly covered pixels are included; a
		/// left edge of 0.3 at scale 2 gives floor(0.6) = 0.
		/// </summary>
		public static SKRegion ToSK(this Region This, double scale, Vector offset)
		{
			var ret = new SkiaSharp.SKRegion();
			foreach (var r in This.Rectangles)
			{
				ret.Op(
					(int)Math.Floor((r.Left + offset.X) * scale),
					(int)Math.Floor((r.Top + offset.Y) * scale),
					(int)Math.Ceiling((r.Right + offset.X) * scale),
					(int)Math.Ceiling((r.Bottom + offset.Y) * scale),
					SKRegionOperation.Union);
			}
			return ret;
		}

		public static SKRect ToSK(this Rectangle This)
		{
			return new SKRect((float)This.Left, (float)This.Top, (float)This.Right, (float)This.Bottom);
		}

		public static SKRectI ToSK(this RectangleI This)
		{
			return new SKRectI(This.Left, This.Top, This.Right, This.Bottom);
		}

		/// <summary>
		/// Each edge is truncated toward zero, unlike the Region conversion, which rounds outward.
		/// </summary>
		public static SKRectI ToSKI(this Rectangle This)
		{
			return new SKRectI((int)This.Left, (int)This.Top, (int)This.Right, (int)This.Bottom);
		}

		public static SKPoint ToSK(this Vector This)
		{
			return new SKPoint((float)This.X, (float)This.Y);
		}

		public static SKSize ToSK(this Size This)
		{
			return new SKSize((float)This.Width, (float)This.Height);
		}

		public static SKColor ToSK(this Color This)
		{
			return new SKColor(This.ARGB);
		}

		/// <summary>
		/// The GuiKit rectangle is built from left, top, width and height, while Skia rectangles
		/// store edges.
		/// </summary>
		public static Rectangle ToGK(this SKRectI This)
		{
			return new Rectangle(This.Left, This.Top, This.Width, This.Height);
		}

		public static Rectangle ToGK(this SKRect This)
		{
			return new Rectangle(This.Left, This.Top, This.Width, This.Height);
		}
	}
}
