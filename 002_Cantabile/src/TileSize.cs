/// <summary>
/// Pairs a level with a stride, packs them into one int and round-trips them through a
/// "level/stride" text form. Pack keeps the low 15 bits of each value, with the level in bits 16–30
/// and the stride in bits 0–14, so Level 4 and Stride 8 pack to 0x00040008 and Unpack restores
/// both. Log2 counts right shifts until the value reaches 1, which gives the floor for positive
/// input (6 gives 2) and 0 for 0. IsValid accepts levels from 2 to 12 with a power-of-two stride
/// from 1 to 32. TryParse returns false both for unparseable text and for a parsed value that fails
/// IsValid.
/// </summary>
public struct TileSize
{
	public TileSize(int level, int stride)
	{
		Level = level;
		Stride = stride;
	}

	public int Level;
	public int Stride;

	public int Pack()
	{
		return ((Level << 16) & 0x7fff0000) | (Stride & 0x00007fff);
	}

	public static TileSize Unpack(int value)
	{
		return new TileSize(((value >> 16) & 0x7fff), value & 0x7fff);
	}

	static public int Log2(int n)
	{
		if (n == 0)
			return 0;

		int pow = n;
		int result = 0;
		while (pow != 1)
		{
			pow >>= 1;
			result++;
		}

		return result;
	}

	public int StrideLog2()
	{
		return Log2(Stride);
	}

	public void SetStrideFromLog2(int log2)
	{
		Stride = 1 << log2;
	}

	public override string ToString()
	{
		return string.Format("{0}/{1}", Level, Stride);
	}

	public override bool Equals(object obj)
	{
		return obj is TileSize other && this == other;
	}

	public override int GetHashCode()
	{
		return Level.GetHashCode() ^ Stride.GetHashCode();
	}

	public static bool operator ==(TileSize a, TileSize b)
	{
		return a.Level == b.Level && a.Stride == b.Stride;
	}

	public static bool operator !=(TileSize a, TileSize b)
	{
		return a.Level != b.Level || a.Stride != b.Stride;
	}

	string FormatJson()
	{
		return ToString();
	}

	public bool IsValid()
	{
		if (Level<2 || Level>12)
			return false;

		switch (Stride)
		{
			case 1:
			case 2:
			case 4:
			case 8:
			case 16:
			case 32:
				return true;

			default:
				return false;
		}
	}

	public static bool TryParse(string text, out TileSize ts)
	{
		try
		{
			ts = ParseJson(text);
			if (!ts.IsValid())
				return false;
			return true;
		}
		catch
		{
			ts = new TileSize();
			return false;
		}
	}

	public static TileSize ParseJson(string literal)
	{
		try
		{
			var parts = literal.Split('/');
			if (parts.Length == 2)
			{
				return new TileSize(
					int.Parse(parts[0]),
					int.Parse(parts[1])
				);
			}
		}
		catch
		{ }

		throw new System.IO.InvalidDataException("Error parsing beat time signature JSON");
	}
}
