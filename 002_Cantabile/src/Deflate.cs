/*
 * Compresses a byte array into raw deflate data and expands it again using DeflateStream.
 * Decompress reads 256-byte chunks into a list and then joins them into one array whose size is
 * the total of all reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.IO;

static class Deflate
{
	const int CHUNK = 256;

	public static byte[] Compress(byte[] data)
	{
		MemoryStream r = new MemoryStream();
		var ds = new DeflateStream(r, CompressionMode.Compress);
		ds.Write(data, 0, data.Length);
		ds.Flush();
		ds.Close();
		return r.ToArray();
	}

	public static byte[] Decompress(byte[] data)
	{
		byte[] chunk = new byte[CHUNK];
		List<byte[]> chunks = new List<byte[]>();
		int numRead = 0;
		int total = 0;
		var ds = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress);
		while ((numRead = ds.Read(chunk, 0, CHUNK)) > 0)
		{
			// A full chunk is stored as is, and a fresh buffer is made, because reusing it would
			// overwrite stored data. A short read is copied into an array of exactly its size, so
			// the copy loop can use c.Length.
			if (numRead == CHUNK)
			{
				chunks.Add(chunk);
				chunk = new byte[CHUNK];
			}
			else
			{
				var tmp = new byte[numRead];
				Array.Copy(chunk, 0, tmp, 0, numRead);
				chunks.Add(tmp);
			}

			total += numRead;
		}

		var r = new byte[total];
		numRead = 0;
		foreach (var c in chunks)
		{
			Array.Copy(c, 0, r, numRead, c.Length);
			numRead += c.Length;
		}

		return r;
	}
}
