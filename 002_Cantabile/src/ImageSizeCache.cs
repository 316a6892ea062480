/*
 * Keeps two process-wide caches. One maps file paths to random Guid ids in both directions, so a
 * file can later be served over HTTP by its id. The other holds image pixel sizes keyed by path
 * and becomes stale when the file's last write time changes. ToStableId hands out the id text that
 * ExecuteAsync later resolves back to a path, and GetImageSize loads a bitmap only on a miss or
 * when the file has changed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;
using Microsoft.Win32;
using Topten.GuiKit.Primitives;
using System.Security.Cryptography;
using System.Threading.Tasks;

internal sealed class ImageSizeCache : IAsyncCommand, IEventSource
{
	public ImageSizeCache()
	{
	}

	private static Dictionary<Guid, string> _pathsById = new Dictionary<Guid, string>();

	private static Dictionary<string, Guid> _idsByPath = new Dictionary<string, Guid>();

	public static string ToStableId(string p)
	{
		if (string.IsNullOrWhiteSpace(p))
			return null;

		// A path seen before gets its stored id back, and a new path gets a fresh Guid recorded in
		// both dictionaries.
		if (!_idsByPath.TryGetValue(p, out var id))
		{
			lock (_pathsById)
			{
				id = Guid.NewGuid();
				_idsByPath.Add(p, id);
				_pathsById.Add(id, p);
			}
		}

		return $"{StringDecoder.GetString(1409971896)}{id}";
	}

	public async System.Threading.Tasks.Task ExecuteAsync(HttpExchange request)
	{
		if (request.Path.StartsWith(StringDecoder.GetString(1410052225)))
		{
			// Substring(1) drops only the first character of the request path before the rest is
			// parsed as a Guid. Requests that don't match, or whose id is unknown, return without
			// writing anything.
			if (Guid.TryParse(request.Path.Substring(1), out Guid id))
			{
				string fullpath;
				bool found;
				lock (_pathsById)
				{
					found = ImageSizeCache._pathsById.TryGetValue(id, out fullpath);
				}

				if (found)
				{
					await StaticFileExtensions.WriteFileAsync(request, fullpath, true);
					return;
				}
			}
		}
	}

	private sealed class CachedImageInfo
	{
		public Topten.GuiKit.SizeI Size;
		public DateTime ModifiedTime;
	}

	private static System.Collections.Generic.Dictionary<string, CachedImageInfo> _imageSizes = new System.Collections.Generic.Dictionary<string, CachedImageInfo>();

	public static Topten.GuiKit.SizeI GetImageSize(string p)
	{
		if (string.IsNullOrWhiteSpace(p))
			return Topten.GuiKit.SizeI.Empty;

		try
		{
			var modTime = System.IO.File.GetLastWriteTimeUtc(p);

			// An entry is reused only when the file's current UTC write time equals the cached
			// one, otherwise the bitmap is reloaded and its size stored again.
			if (!_imageSizes.TryGetValue(p, out var entry) || entry.ModifiedTime != modTime)
			{
				_imageSizes.Remove(p);

				entry = new CachedImageInfo();
				entry.ModifiedTime = modTime;

				using (var bitmap = new Topten.GuiKit.Bitmap(p, 1))
				{
					entry.Size = new Topten.GuiKit.SizeI(bitmap.PixelWidth, bitmap.PixelHeight);
				}

				_imageSizes[p] = entry;
			}

			return entry.Size;
		}
		catch
		{
			// Any exception, whether from reading the write time or from loading the bitmap, drops
			// the cached entry and yields SizeI.Empty.
			_imageSizes.Remove(p);
			return Topten.GuiKit.SizeI.Empty;
		}
	}
}
