/// <summary>
/// Reads the header of a dynamic Huffman block (block type 2) from input that may arrive in
/// parts, then gives its literal/length and distance tables.
/// </summary>
internal sealed class DynamicTableReader
{
	// The order in which the code length code lengths are sent.
	private static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

	private const int LiteralCount = 0;
	private const int DistanceCount = 1;
	private const int CodeLengthCount = 2;
	private const int CodeLengthLengths = 3;
	private const int Lengths = 4;
	private const int Repeat = 5;

	private int state;
	private int literalCount;
	private int distanceCount;
	private int codeLengthCount;
	private int index;
	private byte[] codeLengthLengths = new byte[19];
	private HuffmanTable codeLengthTable;
	private byte[] lengths;
	private int repeatSymbol;

	/// <summary>
	/// Reads as much of the header as the input holds; true once it is complete.
	/// </summary>
	public bool Decode(BitReader input)
	{
		while (true)
		{
			switch (state)
			{
				case LiteralCount:
					literalCount = input.PeekBits(5);
					if (literalCount < 0)
					{
						return false;
					}
					input.DropBits(5);
					literalCount += 257;
					state = DistanceCount;
					goto case DistanceCount;
				case DistanceCount:
					distanceCount = input.PeekBits(5);
					if (distanceCount < 0)
					{
						return false;
					}
					input.DropBits(5);
					distanceCount += 1;
					state = CodeLengthCount;
					goto case CodeLengthCount;
				case CodeLengthCount:
					codeLengthCount = input.PeekBits(4);
					if (codeLengthCount < 0)
					{
						return false;
					}
					input.DropBits(4);
					codeLengthCount += 4;
					index = 0;
					state = CodeLengthLengths;
					goto case CodeLengthLengths;
				case CodeLengthLengths:
					while (index < codeLengthCount)
					{
						int length = input.PeekBits(3);
						if (length < 0)
						{
							return false;
						}
						input.DropBits(3);
						codeLengthLengths[CodeLengthOrder[index++]] = (byte)length;
					}
					codeLengthTable = new HuffmanTable(codeLengthLengths);
					lengths = new byte[literalCount + distanceCount];
					index = 0;
					state = Lengths;
					goto case Lengths;
				case Lengths:
					while (index < lengths.Length)
					{
						int symbol = codeLengthTable.ReadSymbol(input);
						if (symbol < 0)
						{
							return false;
						}
						if (symbol < 16)
						{
							lengths[index++] = (byte)symbol;
							continue;
						}
						if (symbol == 16 && index == 0)
						{
							throw new InflateException("repeat with no previous length");
						}
						repeatSymbol = symbol;
						state = Repeat;
						goto case Repeat;
					}
					return true;
				case Repeat:
					// 16 repeats the previous length 3-6 times, 17 gives 3-10 zeros, 18 gives 11-138.
					int extraBits = repeatSymbol == 16 ? 2 : repeatSymbol == 17 ? 3 : 7;
					int extra = input.PeekBits(extraBits);
					if (extra < 0)
					{
						return false;
					}
					input.DropBits(extraBits);
					int count = extra + (repeatSymbol == 18 ? 11 : 3);
					if (index + count > lengths.Length)
					{
						throw new InflateException("too many code lengths");
					}
					byte value = repeatSymbol == 16 ? lengths[index - 1] : (byte)0;
					while (count-- > 0)
					{
						lengths[index++] = value;
					}
					state = Lengths;
					break;
			}
		}
	}

	/// <summary>
	/// The literal/length table of a complete header.
	/// </summary>
	public HuffmanTable BuildLiteralTable()
	{
		return new HuffmanTable(lengths[..literalCount]);
	}

	/// <summary>
	/// The distance table of a complete header.
	/// </summary>
	public HuffmanTable BuildDistanceTable()
	{
		return new HuffmanTable(lengths[literalCount..]);
	}
}
