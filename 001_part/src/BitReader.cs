using System;

/// <summary>
/// Reads the Inflater's input bit by bit, least significant bit first, from input that is
/// appended in parts. Peeking never consumes: it gives -1 until enough bits are there.
/// </summary>
internal sealed class BitReader
{
	private byte[] window = new byte[0];
	private int windowStart;
	private int windowEnd;
	private uint buffer;
	private int bitsInBuffer;

	/// <summary>
	/// Peeks the next count bits (at most 16), or -1 if the input holds fewer.
	/// </summary>
	public int PeekBits(int count)
	{
		while (bitsInBuffer < count)
		{
			if (windowStart == windowEnd)
			{
				return -1;
			}
			buffer |= (uint)window[windowStart++] << bitsInBuffer;
			bitsInBuffer += 8;
		}
		return (int)(buffer & ((1u << count) - 1));
	}

	/// <summary>
	/// Drops count bits that were peeked.
	/// </summary>
	public void DropBits(int count)
	{
		buffer >>= count;
		bitsInBuffer -= count;
	}

	/// <summary>
	/// Drops the bits left in the current byte.
	/// </summary>
	public void SkipToByteBoundary()
	{
		DropBits(bitsInBuffer & 7);
	}

	/// <summary>
	/// True when every appended byte has been taken in (bits may still wait in the buffer).
	/// </summary>
	public bool IsWindowEmpty()
	{
		return windowStart == windowEnd;
	}

	public void Reset()
	{
		windowStart = windowEnd = 0;
		buffer = 0;
		bitsInBuffer = 0;
	}

	/// <summary>
	/// Appends input; bytes not yet read are kept ahead of it.
	/// </summary>
	public void AppendInput(byte[] b, int off, int len)
	{
		int left = windowEnd - windowStart;
		byte[] joined = new byte[left + len];
		Array.Copy(window, windowStart, joined, 0, left);
		Array.Copy(b, off, joined, left, len);
		window = joined;
		windowStart = 0;
		windowEnd = joined.Length;
	}

	/// <summary>
	/// The whole bytes not yet read.
	/// </summary>
	public int GetAvailableBytes()
	{
		return windowEnd - windowStart + (bitsInBuffer >> 3);
	}

	/// <summary>
	/// The bits not yet read.
	/// </summary>
	public int AvailableBits
	{
		get { return bitsInBuffer + ((windowEnd - windowStart) << 3); }
	}

	/// <summary>
	/// Copies up to length whole bytes out, on a byte boundary; gives the count copied.
	/// </summary>
	public int CopyBytes(byte[] output, int offset, int length)
	{
		int count = 0;
		while (bitsInBuffer >= 8 && count < length)
		{
			output[offset + count++] = (byte)buffer;
			DropBits(8);
		}
		int fromWindow = Math.Min(length - count, windowEnd - windowStart);
		Array.Copy(window, windowStart, output, offset + count, fromWindow);
		windowStart += fromWindow;
		return count + fromWindow;
	}
}
