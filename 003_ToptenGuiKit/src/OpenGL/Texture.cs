using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace Topten.GuiKit.OpenGL
{
	/// <summary>
	/// Wraps and OpenGL texture.
	/// </summary>
	public class Texture : GlContextObject
	{
		private uint _textureHandle;
		internal int textureWidth;
		internal int textureHeight;
		/// <summary>
		/// A zero-filled scratch buffer shared by every texture for Clear. It is replaced by a
		/// larger one when needed and never written with other data.
		/// </summary>
		private static uint[] _zeroBuffer = new uint[1024];

		/// <summary>
		/// Creates and OpenGL texture.
		/// </summary>
		public Texture()
		{
			_textureHandle = Gl.GenTexture();
			Bind();
			// Filtering and wrap modes are stored in the texture object, so setting them once here
			// covers every later bind.
			Gl.TexParameter(TextureTarget.Texture2d, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
			Gl.TexParameter(TextureTarget.Texture2d, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
			Gl.TexParameter(TextureTarget.Texture2d, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);
			Gl.TexParameter(TextureTarget.Texture2d, TextureParameterName.TextureWrapT, (int)TextureWrapMode.Repeat);
			Unbind();
		}

		/// <summary>
		/// Frees any underlying resources
		/// </summary>
		public override void Dispose()
		{
			if (_textureHandle != 0)
			{
				Gl.DeleteTextures(_textureHandle);
				_textureHandle = 0;
			}
			base.Dispose();
		}

		/// <summary>
		/// Reserves space for a texture of specified size
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public void ReserveBits(int width, int height)
		{
			// A null data pointer makes OpenGL allocate storage without defining its contents.
			AllocateTexture(width, height, PixelFormat.Bgra, IntPtr.Zero);
		}

		public unsafe void ReserveZero(int width, int height)
		{
			// Unlike ReserveBits, this uploads a freshly zeroed array so the texture starts as
			// transparent black. At 4 bytes per pixel, 256x256 needs 65,536 uints, which is 256
			// KiB.
			width = Math.Max(textureWidth, width);
			height = Math.Max(textureHeight, height);
			fixed (uint* p = new uint[width * height])
			{
				AllocateTexture(width, height, PixelFormat.Bgra, (nint)p);
			}
		}

		/// <summary>
		/// Fills a sub-range of an array with a specified value.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="arr">The array</param>
		/// <param name="from">The offset to the first element to be filled</param>
		/// <param name="length">The number of elements to be filled</param>
		/// <param name="value">The value to be written</param>
		/// <remarks>
		/// This method was copied from
		/// https://referencesource.microsoft.com/#mscorlib/system/array.cs,86a474ae1101c8a3,references
		/// </remarks>
		private static void ArrayFill<T>(T[] arr, int from, int length, T value)
		{
			// Copy initial few values manually.
			int copyLength = Math.Min(length, 16);
			for (int i = 0; i < copyLength; ++i)
				arr[i + from] = value;

			while (copyLength < length)
			{
				// Copy twice the values that we have now on each iteration.
				int newCopyLength = Math.Min(length - copyLength, copyLength);
				Array.Copy(arr, from, arr, from + copyLength, newCopyLength);
				copyLength += newCopyLength;
			}
		}

		/// <summary>
		/// Sets the bitmap data of the texture
		/// </summary>
		/// <param name="x">The location on the texture to write the bits to</param>
		/// <param name="y">The location on the texture to write the bits to</param>
		/// <param name="width">Width of the bitmap</param>
		/// <param name="height">Height of the bitmap</param>
		/// <param name="bits">The bitmap bits</param>
		/// <param name="pixelFormat">Pixel format of the bitmap</param>
		public void SetBits(int x, int y, int width, int height, IntPtr bits, PixelFormat pixelFormat)
		{
			UpdateTexture(x, y, width, height, 0, pixelFormat, bits);
		}

		/// <summary>
		/// Sets the bitmap data of the texture
		/// </summary>
		/// <param name="x">The location on the texture to write the bits to</param>
		/// <param name="y">The location on the texture to write the bits to</param>
		/// <param name="width">Width of the bitmap</param>
		/// <param name="height">Height of the bitmap</param>
		/// <param name="pixbufHandle">The pixel buffer holding the bitmap bits</param>
		/// <param name="pixelFormat">Pixel format of the bitmap</param>
		public void SetBitsFromPixbuf(int x, int y, int width, int height, uint pixbufHandle, PixelFormat pixelFormat)
		{
			UpdateTexture(x, y, width, height, pixbufHandle, pixelFormat, IntPtr.Zero);
		}

		/// <summary>
		/// Sets the bitmap data of the texture
		/// </summary>
		/// <param name="x">The location on the texture to write the bits to</param>
		/// <param name="y">The location on the texture to write the bits to</param>
		/// <param name="width">Width of the bitmap</param>
		/// <param name="height">Height of the bitmap</param>
		/// <param name="bits">The bitmap bits</param>
		/// <param name="stridePixels"></param>
		/// <param name="pixelFormat">Pixel format of the bitmap</param>
		public void SetBits(int x, int y, int width, int height, IntPtr bits, int stridePixels, PixelFormat pixelFormat)
		{
			// The row length tells GL that source rows are stridePixels wide, so a sub-rectangle
			// of a wider image uploads without copying. It is global unpack state, so it is reset
			// to 0 for later uploads.
			Gl.PixelStore(PixelStoreParameter.UnpackRowLength, stridePixels);
			UpdateTexture(x, y, width, height, 0, pixelFormat, bits);
			Gl.PixelStore(PixelStoreParameter.UnpackRowLength, 0);
		}

		/// <summary>
		/// Sets the texture data.
		/// </summary>
		/// <param name="width">Width of the data to write to the texture</param>
		/// <param name="height">Height of the data to write to the texture</param>
		/// <param name="data">Pixels to be written to the texture</param>
		/// <param name="pixelFormat">The pixel format of the data.</param>
		public void SetBits(int width, int height, IntPtr data, PixelFormat pixelFormat)
		{
			AllocateTexture(width, height, pixelFormat, data);
		}

		/// <summary>
		/// Clears a region of the texture to transparent black
		/// </summary>
		/// <param name="x">The destination X coordinate</param>
		/// <param name="y">The destination Y coordinate</param>
		/// <param name="w">The width to clear</param>
		/// <param name="h">The height to clear</param>
		public unsafe void Clear(int x, int y, int w, int h)
		{
			var zero = _zeroBuffer;
			// The larger buffer replaces the shared one so later clears of that size don't
			// reallocate. For example, 64x64 needs 4096 elements, more than the initial 1024.
			if (zero.Length < w * h)
			{
				zero = new uint[w * h];
				_zeroBuffer = zero;
			}
			fixed (uint* p = zero)
			{
				// All-zero pixels are transparent black in any 4-byte format, so the platform
				// format suffices.
				UpdateTexture(x, y, w, h, 0, Gl.PlatformPixelFormat, (nint)p);
			}
		}

		/// <summary>
		/// Fills a region of the texture with a solid colour
		/// </summary>
		/// <param name="x">The destination X coordinate</param>
		/// <param name="y">The destination Y coordinate</param>
		/// <param name="w">The width to fill</param>
		/// <param name="h">The height to fill</param>
		/// <param name="color">The colour, in the platform pixel format</param>
		public unsafe void Fill(int x, int y, int w, int h, uint color)
		{
			var buf = new uint[w * h];
			ArrayFill(buf, 0, buf.Length, color);
			fixed (uint* p = buf)
			{
				UpdateTexture(x, y, w, h, 0, Gl.PlatformPixelFormat, (nint)p);
			}
		}

		/// <summary>
		/// A name for the texture shown when debugging (eg: the resource it was loaded from)
		/// </summary>
		public string DebugName { get; set; }

		/// <summary>
		/// Allocates a new texture
		/// </summary>
		/// <param name="w"></param>
		/// <param name="h"></param>
		/// <param name="pixelFormat"></param>
		/// <param name="p"></param>
		internal void AllocateTexture(int w, int h, PixelFormat pixelFormat, IntPtr p)
		{
			// Widen texture if needed
			int srcW = w, srcH = h;
			w = Math.Max(textureWidth, w);
			h = Math.Max(textureHeight, h);

			// With no pixel unpack buffer bound, GL reads p as client memory, or allocates only
			// when p is null.
			Gl.BindBuffer(BufferTarget.PixelUnpackBuffer, 0);
			Bind();
			bool widened = p != IntPtr.Zero && (w != srcW || h != srcH);
			Gl.TexImage2D(TextureTarget.Texture2d, 0, InternalFormat.Rgba, w, h, 0, pixelFormat, PixelType.UnsignedByte, widened ? IntPtr.Zero : p);
			if (widened)
				Gl.TexSubImage2D(TextureTarget.Texture2d, 0, 0, 0, srcW, srcH, pixelFormat, PixelType.UnsignedByte, p);
			Unbind();
			textureWidth = w;
			textureHeight = h;
		}

		/// <summary>
		/// Updates a sub-texture
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="w"></param>
		/// <param name="h"></param>
		/// <param name="pboHandle"></param>
		/// <param name="pixelFormat"></param>
		/// <param name="p"></param>
		internal void UpdateTexture(int x, int y, int w, int h, uint pboHandle, PixelFormat pixelFormat, IntPtr p)
		{
			Bind();
			// With a nonzero pboHandle, GL reads pixels from that buffer and p is an offset into
			// it. Rebinding 0 afterwards keeps later uploads reading client memory.
			Gl.BindBuffer(BufferTarget.PixelUnpackBuffer, pboHandle);
			Gl.TexSubImage2D(TextureTarget.Texture2d, 0, x, y, w, h, pixelFormat, PixelType.UnsignedByte, p);
			Gl.BindBuffer(BufferTarget.PixelUnpackBuffer, 0);
			Unbind();
		}

		/// <summary>
		/// Binds the texture
		/// </summary>
		public void Bind()
		{
			Gl.BindTexture(TextureTarget.Texture2d, Handle);
		}

		/// <summary>
		/// Unbinds the texture
		/// </summary>
		public void Unbind()
		{
			Gl.BindTexture(TextureTarget.Texture2d, 0);
		}

		/// <summary>
		/// Activates the texture unit and binds the texture.
		/// </summary>
		/// <param name="textureUnit">The texture unit number to activate.</param>
		public void Bind(int textureUnit)
		{
			// Texture unit enums are consecutive, so unit n is Texture0 + n. That unit stays
			// active afterwards.
			Gl.ActiveTexture(TextureUnit.Texture0 + textureUnit);
			Gl.BindTexture(TextureTarget.Texture2d, Handle);
		}

		/// <summary>
		/// Gets the underlying OpenGL handle.
		/// </summary>
		public uint Handle
		{
			get { return _textureHandle; }
		}

		/// <summary>
		/// Loads a resource as a bitmap image into the texture
		/// </summary>
		/// <param name="resourceName"></param>
		public void LoadResource(string resourceName)
		{
			using (var stream = Application.DefaultResourceProvider.TryOpenStream(resourceName))
			using (var bitmap = new Bitmap(stream, 1.0))
			{
				SetBits(bitmap);
				DebugName = resourceName;
			}
		}

		/// <summary>
		/// Retrieves the texture as a bitmap
		/// </summary>
		/// <returns>A bitmap.</returns>
		public Bitmap GetBitmap()
		{
			Bind();
			// Queries GL for the real level-0 size rather than trusting
			// textureWidth/textureHeight.
			Gl.GetTexLevelParameter(TextureTarget.Texture2d, 0, GetTextureParameter.TextureWidth, out var width);
			Gl.GetTexLevelParameter(TextureTarget.Texture2d, 0, GetTextureParameter.TextureHeight, out var height);

			var bitmap = new Bitmap(width, height, ColorFormat.Platform, SKAlphaType.Premul);

			var pixels = bitmap.SKBitmap.GetPixels();
			// Reads level 0 straight into the bitmap's pixel memory in the platform format.
			Gl.GetTexImage(TextureTarget.Texture2d, 0, Gl.PlatformPixelFormat, PixelType.UnsignedByte, pixels);
			Unbind();

			return bitmap;
		}

		/// <summary>
		/// Rgb888x has the same 4-byte RGBA layout with an ignored fourth byte. Other colour types
		/// fall back to the platform format without conversion.
		/// </summary>
		private PixelFormat PixelFormatFromSKBitmap(SKBitmap bitmap)
		{
			switch (bitmap.ColorType)
			{
				case SKColorType.Rgba8888:
				case SKColorType.Rgb888x:
					return PixelFormat.Rgba;

				case SKColorType.Bgra8888:
					return PixelFormat.Bgra;

				default:
					return Gl.PlatformPixelFormat;
			}
		}

		public void SetBits(int xDest, int yDest, SKBitmap bitmap, int xSrc, int ySrc, int width, int height)
		{
			var pixels = bitmap.GetPixels(out var _);
			// Assumes 4 bytes per pixel and rows exactly bitmap.Width pixels long. For xSrc 10,
			// ySrc 2 and width 100, the offset is (10 + 200) * 4 = 840 bytes.
			var pixels2 = pixels + (xSrc + ySrc * bitmap.Width) * 4;
			SetBits(xDest, yDest, width, height, pixels2, bitmap.Width, PixelFormatFromSKBitmap(bitmap));
		}

		public void SetBits(int xDest, int yDest, SKBitmap bitmap)
		{
			var pixels = bitmap.GetPixels(out var _);
			SetBits(xDest, yDest, bitmap.Width, bitmap.Height, pixels, PixelFormatFromSKBitmap(bitmap));
		}

		public void SetBits(SKBitmap bitmap)
		{
			var pixels = bitmap.GetPixels(out var _);
			// This overload reallocates storage and may widen the texture, whereas the xDest/yDest
			// overloads write into existing storage.
			SetBits(bitmap.Width, bitmap.Height, pixels, PixelFormatFromSKBitmap(bitmap));
		}

		public void SetBits(int xDest, int yDest, Bitmap bitmap)
		{
			SetBits(xDest, yDest, bitmap.SKBitmap);
		}

		public void SetBits(Bitmap bitmap)
		{
			SetBits(bitmap.SKBitmap);
		}


	}

}
