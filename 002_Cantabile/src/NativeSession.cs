/*
 * Wraps a native object created with construct selector 69. Each method forwards to InvokeNative
 * with a numeric selector. The path, gap and cell-size setters cache the value in a field and also
 * send it to native code, and their getters return only the cached field. Two 32-bit values are
 * packed into one long, low half first, when a call needs both.
 */
using System;
using System.Collections.Generic;

internal sealed class NativeSession : NativeHandleObject, ISessionDocument, IDisposable
{
	public NativeSession() : base(NativeInterop.Interop_Construct((NativeFunction)69, 0))
	{
	}

	/// <summary>
	/// Returns a default value without calling native code.
	/// </summary>
	public NativeCallback GetContext()
	{
		return default;
	}

	public string GetCurrentPath()
	{
		return _currentPath;
	}

	public void SetCurrentPath(string path)
	{
		// The field is updated before the call, so it still holds the new path when a zero result
		// raises the exception.
		if (InvokeNative(22, _currentPath = path) == IntPtr.Zero)
			throw new ArgumentException(StringDecoder.GetString(1410013858) + path + StringDecoder.GetString(1410061592));
	}

	public long GetNativeValue(int index)
	{
		return InvokeNative(20, index);
	}

	public void SetCoordinates(int x, int y)
	{
		// For x=3, y=5 this sends 0x0000000500000003. The cast to uint stops a negative x from
		// sign-extending into y's half.
		InvokeNative(21, (uint)x | (long)(uint)y << 32);
	}

	public long SetFloatValue(int index, float value)
	{
		// The index goes in the low 32 bits and the float's raw bit pattern in the high 32.
		return InvokeNative(19, (uint)index | (long)BitConverter.SingleToUInt32Bits(value) << 32);
	}

	public float GetCellMetric(int row, int column)
	{
		// Row and column are combined into one index, e.g. row 2, column 7 gives 8199; a column of
		// 4096 or more overlaps the next row.
		return (float)GetDoubleValue(17, row * 4096 + column);
	}

	public int GetStatus()
	{
		return (int)InvokeNative(18);
	}

	public string GetVersionString()
	{
		return GetStringValue(14, 0);
	}

	public int GetErrorCode()
	{
		return (int)InvokeNative(15);
	}

	public void SetFlag2(bool value)
	{
		InvokeNative(16, value);
	}

	public string ReadLine()
	{
		string line = GetStringValue(0, 0);
		// An empty string is treated as the end of the data, so callers see null instead.
		if (line == string.Empty)
			return null;
		return line;
	}

	public string[] GetNames()
	{
		var lines = new List<string>();
		string line;
		// Reads until the first empty line, so an empty entry cannot be told apart from the end.
		while ((line = ReadLine()) != null)
		{
			lines.Add(line);
		}
		return lines.ToArray();
	}

	public unsafe ParameterRange GetBoundingBox()
	{
		ParameterRange range;
		// The native side fills this stack struct through the pointer, which stays valid only for
		// the duration of this call.
		InvokeNative(6, (nint)(&range));
		return range;
	}

	public int GetGapX()
	{
		return _gapX;
	}

	public void SetGapX(int value)
	{
		InvokeNative(1, _gapX = value);
	}

	public int GetGapY()
	{
		return _gapY;
	}

	public void SetGapY(int value)
	{
		InvokeNative(2, _gapY = value);
	}

	public int GetCellWidth()
	{
		return _cellWidth;
	}

	public void SetCellWidth(int value)
	{
		InvokeNative(3, _cellWidth = value);
	}

	public int GetCellHeight()
	{
		return _cellHeight;
	}

	public void SetCellHeight(int value)
	{
		InvokeNative(4, _cellHeight = value);
	}

	public string GetPath()
	{
		return _path;
	}

	public void SetPath(string value)
	{
		InvokeNative(5, _path = value);
	}

	public void SetColor(byte red, byte green, byte blue = 0)
	{
		// Red goes in the low byte: (1, 2, 3) is sent as 0x030201.
		InvokeNative(7, red | green << 8 | blue << 16);
	}

	public void SetColor(MidiMessage message)
	{
		// Uses the same selector 7 as the RGB overload, with all four message bytes packed, Status
		// lowest.
		InvokeNative(7, message.Status | message.Data1 << 8 | message.Data2 << 16 | message.Data3 << 24);
	}

	public MidiMessage[] GetItems()
	{
		int count = (int)InvokeNative(8);
		var items = new MidiMessage[count];
		for (int i = 0; i < count; i++)
		{
			// Unpacks the four bytes in the order SetColor(MidiMessage) packs them.
			uint value = (uint)InvokeNative(9, i).ToInt64();
			items[i] = new MidiMessage(0u, (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24));
		}
		return items;
	}

	public void SetEnabled(bool value)
	{
		InvokeNative(10, value);
	}

	public int GetCount()
	{
		return (int)InvokeNative(11);
	}

	public double[] GetWeights()
	{
		// Asks for the count first, then fetches each weight by index from 0 to count-1.
		int count = (int)InvokeNative(12);
		var weights = new double[count];
		for (int i = 0; i < count; i++)
		{
			weights[i] = GetDoubleValue(13, i);
		}
		return weights;
	}

	string _currentPath;
	/// <summary>
	/// The getters return these defaults until the matching setter is called.
	/// </summary>
	int _gapX = 2;
	int _gapY = 2;
	int _cellWidth = 16;
	int _cellHeight = 16;
	string _path = string.Empty;
}
