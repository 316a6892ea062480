using System;

/// <summary>
/// The Inflater's 32 KB sliding window: decoded bytes wait here until they are copied out, and
/// back-references copy from the bytes written before.
/// </summary>
internal sealed class OutputWindow
{
	private const int WindowSize = 1 << 15;
	private const int WindowMask = WindowSize - 1;

	private byte[] window = new byte[WindowSize];
	private int windowEnd;
	private int windowFilled;

	/// <summary>
	/// Writes one byte.
	/// </summary>
	public void Write(int value)
	{
		window[windowEnd++] = (byte)value;
		windowEnd &= WindowMask;
		windowFilled++;
	}

	/// <summary>
	/// Repeats length bytes that start distance bytes back.
	/// </summary>
	public void Repeat(int length, int distance)
	{
		int from = windowEnd - distance;
		for (int i = 0; i < length; i++)
		{
			window[windowEnd] = window[(from + i) & WindowMask];
			windowEnd = (windowEnd + 1) & WindowMask;
		}
		windowFilled += length;
	}

	/// <summary>
	/// Copies up to length bytes of a stored block from the input, as far as input and free space
	/// allow; gives the count copied.
	/// </summary>
	public int CopyStored(BitReader input, int length)
	{
		length = Math.Min(Math.Min(length, WindowSize - windowFilled), input.GetAvailableBytes());
		int copied;
		int tail = WindowSize - windowEnd;
		if (length > tail)
		{
			copied = input.CopyBytes(window, windowEnd, tail);
			if (copied == tail)
			{
				copied += input.CopyBytes(window, 0, length - tail);
			}
		}
		else
		{
			copied = input.CopyBytes(window, windowEnd, length);
		}
		windowEnd = (windowEnd + copied) & WindowMask;
		windowFilled += copied;
		return copied;
	}

	/// <summary>
	/// Puts a preset dictionary into the window, for back-references only.
	/// </summary>
	public void SetDictionary(byte[] dict, int offset, int length)
	{
		if (length > WindowSize)
		{
			offset += length - WindowSize;
			length = WindowSize;
		}
		Array.Copy(dict, offset, window, 0, length);
		windowEnd = length & WindowMask;
	}

	/// <summary>
	/// The free space left.
	/// </summary>
	public int GetFreeSpace()
	{
		return WindowSize - windowFilled;
	}

	/// <summary>
	/// The bytes decoded and not yet copied out.
	/// </summary>
	public int GetAvailableBytes()
	{
		return windowFilled;
	}

	/// <summary>
	/// Copies up to len decoded bytes out; gives the count copied.
	/// </summary>
	public int CopyOutput(byte[] output, int offset, int len)
	{
		len = Math.Min(len, windowFilled);
		int start = (windowEnd - windowFilled) & WindowMask;
		int first = Math.Min(len, WindowSize - start);
		Array.Copy(window, start, output, offset, first);
		Array.Copy(window, 0, output, offset + first, len - first);
		windowFilled -= len;
		return len;
	}

	public void Reset()
	{
		windowEnd = windowFilled = 0;
	}
}
