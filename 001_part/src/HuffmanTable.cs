/// <summary>
/// Decodes one Huffman code of a deflate block, built from the code length of each symbol.
/// </summary>
internal sealed class HuffmanTable
{
	/// <summary>
	/// The fixed literal/length table of block type 1.
	/// </summary>
	public static readonly HuffmanTable FixedLiteralTable;

	/// <summary>
	/// The fixed distance table of block type 1.
	/// </summary>
	public static readonly HuffmanTable FixedDistanceTable;

	// Each entry holds symbol << 4 | code length; 0 where no code leads.
	private readonly int[] table;
	private readonly int maxLength;

	static HuffmanTable()
	{
		byte[] lengths = new byte[288];
		for (int i = 0; i < 288; i++)
		{
			lengths[i] = (byte)(i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8);
		}
		FixedLiteralTable = new HuffmanTable(lengths);
		lengths = new byte[32];
		for (int i = 0; i < 32; i++)
		{
			lengths[i] = 5;
		}
		FixedDistanceTable = new HuffmanTable(lengths);
	}

	public HuffmanTable(byte[] codeLengths)
	{
		int[] lengthCount = new int[16];
		foreach (byte length in codeLengths)
		{
			lengthCount[length]++;
			if (length > maxLength)
			{
				maxLength = length;
			}
		}
		// Canonical codes: shorter codes first, and within one length in symbol order; symbols of
		// length 0 have no code.
		lengthCount[0] = 0;
		int[] nextCode = new int[16];
		int code = 0;
		for (int length = 1; length < 16; length++)
		{
			code = (code + lengthCount[length - 1]) << 1;
			nextCode[length] = code;
		}
		table = new int[1 << maxLength];
		for (int symbol = 0; symbol < codeLengths.Length; symbol++)
		{
			int length = codeLengths[symbol];
			if (length == 0)
			{
				continue;
			}
			code = nextCode[length]++;
			if (code >= 1 << length)
			{
				throw new InflateException("invalid Huffman code lengths");
			}
			// The stream sends a code's first bit first, so the table is indexed by the code
			// reversed.
			int reversed = 0;
			for (int i = 0; i < length; i++)
			{
				reversed |= ((code >> i) & 1) << (length - 1 - i);
			}
			for (int i = reversed; i < table.Length; i += 1 << length)
			{
				table[i] = symbol << 4 | length;
			}
		}
	}

	/// <summary>
	/// Reads the next symbol, or gives -1 (consuming nothing) if the input ends inside its code.
	/// </summary>
	public int ReadSymbol(BitReader input)
	{
		int bits = input.PeekBits(maxLength);
		if (bits >= 0)
		{
			int entry = table[bits];
			if (entry == 0)
			{
				throw new InflateException("invalid Huffman code");
			}
			input.DropBits(entry & 15);
			return entry >> 4;
		}
		// Near the end of the input the last code may be shorter than the longest.
		int available = input.AvailableBits;
		bits = input.PeekBits(available);
		int last = table[bits];
		if (last == 0 || (last & 15) > available)
		{
			return -1;
		}
		input.DropBits(last & 15);
		return last >> 4;
	}
}
