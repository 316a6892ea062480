/*
 * Compresses byte arrays into raw deflate data and expands such data back, both entirely in memory
 * and in one call each.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;

internal static class DeflateHelper
{
	/// <summary>
	/// Compresses a sequence of bytes.
	/// </summary>
	public static byte[] Compress(byte[] rawdata) {
		MemoryStream ms = new MemoryStream();
		DeflateStream def = new DeflateStream(ms, CompressionMode.Compress);
		def.Write(rawdata, 0, rawdata.Length);
		def.Flush();
		// Closing the deflate stream writes its final block; MemoryStream.ToArray still returns
		// the bytes after the stream is closed.
		def.Close();
		return ms.ToArray();
	}

	/// <summary>
	/// Decompresses a deflate sequence of bytes.
	/// </summary>
	public static byte[] Decompress(byte[] zippeddata) {
		var chunk = new byte[256];
		var chunks = new List<byte[]>();
		int read = 0;
		int length = 0;

		var mystream = new DeflateStream(new MemoryStream(zippeddata), CompressionMode.Decompress);
		while ((read = mystream.Read(chunk, 0, 256)) > 0) {
			// A full buffer is kept as it is and a fresh one is allocated, so the next read cannot
			// overwrite it; a partial read is copied to an exact-size array.
			if (read == 256) {
				chunks.Add(chunk);
				chunk = new byte[256];
			} else {
				byte[] data = new byte[read];
				Array.Copy(chunk, 0, data, 0, read);
				chunks.Add(data);
			}
			length += read;
		}

		// For example, reads of 256, 256 and 88 give a length of 600, and the pieces are copied to
		// offsets 0, 256 and 512.
		byte[] ret = new byte[length];
		read = 0;
		foreach (byte[] val in chunks) {
			Array.Copy(val, 0, ret, read, val.Length);
			read += val.Length;
		}
		return ret;
	}
}
