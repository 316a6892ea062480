/*
 * Holds raw MIDI bytes for a named port, with an optional time stamp and the number of messages
 * found in the bytes. Create is the entry path: it rejects a blank port, turns any enumerable of
 * numbers into bytes with ToBytes, splits the bytes with SplitChunks only to count messages, and
 * parses the time. The rest gives value-style behaviour: field-by-field equality and hashing,
 * cloning, deconstruction and a brace-wrapped ToString. Each validation failure becomes an
 * HttpException built by ParameterChecks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class BinaryToken : IEquatable<BinaryToken>
{
	private string _port;

	private byte[] _data;

	private long? _time;

	private int _chunkCount;

	/// <summary>
	/// Equals and GetHashCode both use this, so a token only equals another of exactly the same
	/// runtime type.
	/// </summary>
	private Type EqualityContract => GetType();

	public BinaryToken(string port, byte[] data, long? time, int chunkCount)
	{
		_port = port;
		_data = data;
		_time = time;
		_chunkCount = chunkCount;
	}

	/// <summary>
	/// Used by Clone, this copies the array reference, not the bytes, so both tokens share one
	/// payload array.
	/// </summary>
	private BinaryToken(BinaryToken other)
	{
		_port = other._port;
		_data = other._data;
		_time = other._time;
		_chunkCount = other._chunkCount;
	}

	public string GetText()
	{
		return _port;
	}

	public void SetText(string value)
	{
		_port = value;
	}

	public byte[] GetPayload()
	{
		return _data;
	}

	public void SetPayload(byte[] value)
	{
		_data = value;
	}

	public long? GetStamp()
	{
		return _time;
	}

	public void SetStamp(long? value)
	{
		_time = value;
	}

	public int GetChunkCount()
	{
		return _chunkCount;
	}

	public void SetChunkCount(int value)
	{
		_chunkCount = value;
	}

	/// <summary>
	/// Only the whole byte array is stored and the chunk list is discarded after counting.
	/// Malformed bytes therefore fail here, before any token exists.
	/// </summary>
	public static BinaryToken Create(string port, object data, object time, object track)
	{
		if (string.IsNullOrWhiteSpace(port))
		{
			throw Err(StringDecoder.GetString(1409895551));
		}
		byte[] bytes = ToBytes(StringDecoder.GetString(1409895616), data);
		List<byte[]> list = SplitChunks(bytes);
		int chunkCount = list.Count;
		long? parsedTime = ParameterChecks.ParseNullableLong(StringDecoder.GetString(1409895616), time, track);
		return new BinaryToken(port, bytes, parsedTime, chunkCount);
	}

	public static List<byte[]> SplitChunks(byte[] data)
	{
		return SplitChunks(StringDecoder.GetString(1409895616), data);
	}

	/// <summary>
	/// Walks the bytes once and cuts them into whole messages, with name used only in error text. A
	/// 240 byte opens a system-exclusive block that runs to the first byte of 128 or more, which
	/// must be 247. For example, [240, 1, 2, 247] stops at end 3 and gives one four-byte chunk. Any
	/// other byte must have a non-zero length from MidiMessage, and the bytes after it must all be
	/// below 128.
	/// </summary>
	public static List<byte[]> SplitChunks(string name, byte[] data)
	{
		List<byte[]> list = new List<byte[]>();
		for (int i = 0; i < data.Length; i++)
		{
			byte b = data[i];
			if (b == 240)
			{
				int end;
				for (end = i + 1; end < data.Length && data[end] < 128; end++)
				{
				}
				if (end >= data.Length)
				{
					throw Err(StringDecoder.GetString(1409895638) + i + StringDecoder.GetString(1409896203));
				}
				if (data[end] != 247)
				{
					throw Err(StringDecoder.GetString(1409896212) + data[end].ToString(StringDecoder.GetString(1410057075)) + StringDecoder.GetString(1409896251) + i);
				}
				list.Add(data[i..(end + 1)]);
				// The loop's increment then steps past the 247 terminator.
				i = end;
				continue;
			}
			int length = MidiMessage.GetMessageLength(b);
			if (length == 0)
			{
				throw Err(StringDecoder.GetString(1409896280) + i + StringDecoder.GetString(1409896331) + b.ToString(StringDecoder.GetString(1410057075)) + StringDecoder.GetString(1409896342));
			}
			if (i + length > data.Length)
			{
				throw Err(StringDecoder.GetString(1409896382) + i + StringDecoder.GetString(1410057319) + b.ToString(StringDecoder.GetString(1410057075)) + StringDecoder.GetString(1409896437) + length + StringDecoder.GetString(1409895943));
			}
			for (int j = i + 1; j < i + length; j++)
			{
				if (data[j] >= 128)
				{
					throw Err(StringDecoder.GetString(1409895953) + data[j].ToString(StringDecoder.GetString(1410057075)) + StringDecoder.GetString(1409895974) + i + StringDecoder.GetString(1409896010));
				}
			}
			list.Add(data[i..(i + length)]);
			// This is length - 1 because the for loop adds the final step.
			i += length - 1;
		}
		return list;

		// This local Err hides the static one, so errors carry the caller's parameter name.
		HttpException Err(string message) => ParameterChecks.CreateError(name, message);
	}

	public static byte[] ToBytes(string name, object data)
	{
		// Strings and dictionaries are enumerable but are refused, so only sequences of numbers
		// reach the loop.
		if (!(data is IEnumerable enumerable) || data is string || data is IDictionary)
		{
			throw Err(StringDecoder.GetString(1409896033) + ParameterChecks.DescribeValue(data) + StringDecoder.GetString(1410061852));
		}
		List<byte> list = new List<byte>();
		foreach (object item in enumerable)
		{
			if (!ParameterChecks.TryConvertToLong(item, out var v) || v < 0 || v > 255)
			{
				// list.Count is the index of the failing item, because one byte is added for each
				// accepted item.
				throw Err(StringDecoder.GetString(1409896087) + ParameterChecks.DescribeValue(item) + StringDecoder.GetString(1409896133) + list.Count + StringDecoder.GetString(1410061852));
			}
			list.Add((byte)v);
		}
		// An empty sequence passes the loop but is refused here.
		if (list.Count == 0)
		{
			throw Err(StringDecoder.GetString(1409896148));
		}
		return list.ToArray();

		HttpException Err(string message) => ParameterChecks.CreateError(name, message);
	}

	private static HttpException Err(string message)
	{
		return ParameterChecks.CreateError(StringDecoder.GetString(1409895616), message);
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder(StringDecoder.GetString(1409896173));
		stringBuilder.Append(StringDecoder.GetString(1410030241));
		if (PrintMembers(stringBuilder))
		{
			stringBuilder.Append(' ');
		}
		stringBuilder.Append('}');
		return stringBuilder.ToString();
	}

	private bool PrintMembers(StringBuilder builder)
	{
		RuntimeHelpers.EnsureSufficientExecutionStack();
		builder.Append(StringDecoder.GetString(1409892613));
		builder.Append(GetText());
		builder.Append(StringDecoder.GetString(1409892631));
		// The array goes through Append(object), so this writes the array's type name, not its
		// bytes.
		builder.Append(GetPayload());
		builder.Append(StringDecoder.GetString(1409897325));
		builder.Append(GetStamp().ToString());
		builder.Append(StringDecoder.GetString(1409892646));
		builder.Append(GetChunkCount().ToString());
		return true;
	}

	public static bool operator !=(BinaryToken left, BinaryToken right)
	{
		return !(left == right);
	}

	public static bool operator ==(BinaryToken left, BinaryToken right)
	{
		object obj = left;
		// The reference test covers two nulls and the same instance. Otherwise a null left side
		// gives false.
		if (obj != right)
		{
			return obj?.Equals(right) == true;
		}
		return true;
	}

	public override int GetHashCode()
	{
		// Each field's hash is mixed in with the multiplier -1521134295. The array hashes by
		// reference, matching Equals.
		return (((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_port)) * -1521134295 + EqualityComparer<byte[]>.Default.GetHashCode(_data)) * -1521134295 + EqualityComparer<long?>.Default.GetHashCode(_time)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(_chunkCount);
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as BinaryToken);
	}

	public bool Equals(BinaryToken other)
	{
		if ((object)this != other)
		{
			// The payload is compared by reference, so tokens holding equal bytes in different
			// arrays are unequal. A clone is equal because it shares the array.
			if (other != null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(_port, other._port) && EqualityComparer<byte[]>.Default.Equals(_data, other._data) && EqualityComparer<long?>.Default.Equals(_time, other._time))
			{
				return EqualityComparer<int>.Default.Equals(_chunkCount, other._chunkCount);
			}
			return false;
		}
		return true;
	}

	public BinaryToken Clone()
	{
		return new BinaryToken(this);
	}

	public void Deconstruct(out string port, out byte[] data, out long? time, out int chunkCount)
	{
		port = GetText();
		data = GetPayload();
		time = GetStamp();
		chunkCount = GetChunkCount();
	}
}
