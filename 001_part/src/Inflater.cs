using System;

/// <summary>
/// Decompresses zlib streams, or raw deflate streams when created without a header,
/// from input that may be supplied in several parts.
/// </summary>
internal sealed class Inflater {

	/// <summary>
	/// The mode constants are the states of a resumable decoder: each step saves its state here and
	/// returns false when input runs out, then continues from that state on the next call.
	/// </summary>
	private const int Z_METHOD = 0;   // reading the zlib header
	private const int Y_DICT = 1;     // reading the dictionary checksum
	private const int Z_BLOCKS = 2;   // reading a block header
	private const int Z_LENS = 3;     // reading the stored block length
	private const int Z_STORED = 4;   // reading the complement of the stored block length
	private const int Z_STORED2 = 5;  // copying a stored block
	private const int Z_TREE = 6;     // reading dynamic huffman tables
	private const int Z_CODES = 7;    // reading literal/length codes
	private const int Z_LEN = 8;      // reading extra length bits
	private const int Z_DIST = 9;     // reading a distance code
	private const int Z_DIST_2 = 10;  // reading extra distance bits
	private const int Z_CHECK = 11;   // reading the trailing checksum
	private const int Z_DONE = 12;    // finished

	private const int DEFLATED = 8;

	// Base lengths for the length codes 257..285
	private static readonly int[] LengthBase = 
	{
		3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
		35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
	};
	// Extra bits for the length codes 257..285
	private static readonly int[] LengthExtraBits = 
	{
		0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2,
		3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0
	};
	// Base distances for the distance codes 0..29
	private static readonly int[] DistanceBase = 
	{
		1, 2, 3, 4, 5, 7, 9, 13, 17, 25,
		33, 49, 65, 97, 129, 193, 257, 385, 513, 769,
		1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
	};
	// Extra bits for the distance codes 0..29
	private static readonly int[] DistanceExtraBits = 
	{
		0, 0, 0, 0, 1, 1, 2, 2, 3, 3,
		4, 4, 5, 5, 6, 6, 7, 7, 8, 8,
		9, 9, 10, 10, 11, 11, 12, 12, 13, 13
	};

	private int mode;
	private int readAdler;
	private int neededBits;

	private int repLength;
	private int repDist;
	private int storedLength;

	private bool isLastBlock;

	private long totalOut;

	private long totalIn;

	private bool noHeader; // true if the stream has no zlib header
	private BitReader input;
	private OutputWindow outputWindow;
	private DynamicTableReader dynamicHeader;
	private HuffmanTable literalTree; // literal/length table
	private HuffmanTable distanceTree; // distance table

	private Adler32 adler;

	public Inflater() : this(false) {
	}

	/// <summary>
	/// When nowrap is true, the stream is raw deflate: there is no zlib header to read and no
	/// Adler-32 trailer to check.
	/// </summary>
	public Inflater(bool nowrap) {
		this.noHeader=nowrap;
		adler= new Adler32();
		input=new BitReader();
		outputWindow = new OutputWindow();
		mode = nowrap?Z_BLOCKS:Z_METHOD;
	}

	/// <summary>
	/// Resets the inflater so that a new stream can be decompressed.
	/// </summary>
	public void Reset() {
		mode = noHeader ? Z_BLOCKS : Z_METHOD;
		totalIn = 0;
		totalOut = 0;
		input.Reset();
		outputWindow.Reset();
		dynamicHeader=null;
		literalTree=null;
		distanceTree=null;
		isLastBlock=false;
		adler.Reset();
	}

	/// <summary>
	/// Reads and parses two-byte zlib header. The zlib stream must start
	/// with this header.
	/// </summary>
	/// <returns></returns>
	private bool DecodeHeader() {
		// Fewer than 16 bits available returns a negative value, and nothing is consumed.
		int header=input.PeekBits(16);
		if(header<0) {
			// Not enough data yet; the decompression process should wait
			// until more data is available
			return false;
		}
		input.DropBits(16);
		// The swap puts the first stream byte in the high half. The zlib check needs that order:
		// first byte * 256 + second byte must be a multiple of 31.
		header=((header<<8)|(header>>8)) & 0xffff;

		if(header%31!=0) {
			throw new InflateException("incorrect header check");
		}
		// Check the compression method
		if((header & 0xf00)!=(DEFLATED<<8)) {
			throw new InflateException("unknown compression method");
		}
		// Bit 0x20 of the flag byte is the preset-dictionary flag.
		if((header&0x20)==0) { // No preset dictionary
			mode=Z_BLOCKS;
		} else {			// Preset dictionary is expected, read its checksum
			mode=Y_DICT;
			neededBits=32;
		}
		return true;
	}

	/// <summary>
	/// Reads the checksum of the preset dictionary that the stream needs.
	/// </summary>
	/// <returns></returns>
	private bool DecodeDictionary() {
		while(neededBits>0) {
			int dictByte=input.PeekBits(8);
			if(dictByte<0) {
				return false;
			}
			input.DropBits(8);
			readAdler=(readAdler<<8)|dictByte;
			neededBits-=8;
		}
		return false;
	}

	private bool DecodeHuffman() {
		int symbol;
		int free=outputWindow.GetFreeSpace();
		// At least 258 free bytes are kept because 258 is the longest copy one length code can
		// produce (LengthBase's last entry). This way a whole copy always fits in the window.
		while(free>=258) {
			if(mode==Z_CODES) {
				// Symbols 0..255 are literal bytes. 256 ends the block. 257 and above are length
				// codes. A negative value means the input ran out part-way through a code.
				while(((symbol=literalTree.ReadSymbol(input)) & ~0xff)==0) {
					outputWindow.Write(symbol);
					if(--free<258) {
						return true;
					}
				}
				if(symbol<257) {
					if(symbol<0) {
						return false;
					}
					// end of block
					distanceTree=null;
					literalTree=null;
					mode=Z_BLOCKS;
					return true;
				}
				// Symbols 286 and 287 fall outside LengthBase and end up here.
				try {
					repLength=LengthBase[symbol-257];
					neededBits=LengthExtraBits[symbol-257];
				} catch(Exception) {
					throw new InflateException(StringTable.cud(-695677038));
				}
				mode=Z_LEN;
			}
			if(mode==Z_LEN) {
				if(neededBits>0) {
					int extraBits = input.PeekBits(neededBits);
					if(extraBits<0) {
						return false; // wait for more input
					}
					input.DropBits(neededBits);
					repLength+=extraBits;
				}
				mode=Z_DIST;
			}
			if(mode==Z_DIST) {
				symbol=distanceTree.ReadSymbol(input);
				if(symbol<0) {
					return false; // wait for more input
				}
				try {
					repDist=DistanceBase[symbol];
					neededBits=DistanceExtraBits[symbol];
				} catch(Exception) {
					throw new InflateException("invalid distance code");
				}
				mode=Z_DIST_2;
			}
			if(mode==Z_DIST_2) {
				if(neededBits>0) {
					int extraBits = input.PeekBits(neededBits);
					if(extraBits<0) {
						return false; // wait for more input
					}
					input.DropBits(neededBits);
					repDist+=extraBits;
				}
				// Example: length code 266 gives 13 + 1 extra bit. Distance code 4 gives 5 + 1
				// extra bit. So the copy is 13..14 bytes from 5..6 bytes back.
				outputWindow.Repeat(repLength, repDist);
				free-=repLength;
				mode=Z_CODES;
			} else {
				throw new InflateException("Internal Error for distance code");
			}
		}
		return true;
	}

	private bool DecodeChecksum() {
		while(neededBits>0) {
			int i=input.PeekBits(8);
			if(i<0) {
				return false;
			}
			input.DropBits(8);
			readAdler=(readAdler<<8)|i;
			neededBits-=8;
		}
		// The trailer is read most-significant byte first, the way zlib stores the Adler-32.
		if((int)adler.GetValue()!=readAdler) {
			throw new InflateException("incorrect data check (expected "+(int)adler.GetValue()+" but was "+readAdler);
		}
		mode=Z_DONE;
		return false; // decompression is done
	}

	private bool Decode() {
		int header;
		switch(mode) {
			case Z_METHOD :return DecodeHeader();
			case Y_DICT  : return DecodeDictionary();
			case Z_CHECK : return DecodeChecksum();
			case Z_BLOCKS:
				if(isLastBlock) {
					if(noHeader) {
						mode=Z_DONE;
						return false;
					}
					// The Adler-32 trailer starts on a byte boundary after the last block.
					input.SkipToByteBoundary(); // skip to byte boundary
					neededBits=32;
					mode = Z_CHECK;
					return true;
				}
				// Bit 0 marks the last block. Bits 1-2 give the block type.
				header=input.PeekBits(3); // read the 3 bits of the block header
				if(header<0) {
					return false;
				}
				input.DropBits(3);
				if((header&1)!=0) {
					isLastBlock = true; // this is the last block of the stream
				}
				switch(header >> 1) {
					case 0: // stored block
						// The lengths of a stored block start on a byte boundary, so the bits left
						// in the current byte are dropped.
						input.SkipToByteBoundary(); // skip to byte boundary
						mode = Z_LENS;
						break;
					case 1 : // fixed huffman tables
						literalTree=HuffmanTable.FixedLiteralTable;
						distanceTree=HuffmanTable.FixedDistanceTable;
						mode=Z_CODES;
						break;
					case 2 : // dynamic huffman tables
						dynamicHeader=new DynamicTableReader();
						mode=Z_TREE;
						break;
					default :
						// Block type 3 is reserved and is always rejected.
						throw new InflateException("call type "+header);
				} 
				return true;
			case Z_LENS:
			case Z_STORED:
			case Z_STORED2:
				break;
			case Z_TREE:
				if(!dynamicHeader.Decode(input)) {
					return false;
				}
				literalTree=dynamicHeader.BuildLiteralTable();
				distanceTree=dynamicHeader.BuildDistanceTable();
				mode=Z_CODES;
				return DecodeHuffman();
			case Z_CODES:
			case Z_LEN  :
			case Z_DIST :
			case Z_DIST_2:
				return DecodeHuffman();
			case Z_DONE:
				return false;
			default: // incorrect inflate data format
				throw new InflateException("data format error");
		}
		if(mode==Z_LENS) {
			if((storedLength=input.PeekBits(16))<0) {
				return false;
			}
			input.DropBits(16);
			mode=Z_STORED;
		}
		if(mode==Z_STORED) {
			int storedComplement = input.PeekBits(16);
			if(storedComplement < 0) {
				return false;
			}
			input.DropBits(16);
			// NLEN must be the one's complement of LEN. For example, LEN 5 (0x0005) needs NLEN
			// 0xFFFA.
			if(storedComplement != (storedLength ^ 0xffff)) {
				throw new InflateException("invalid stored block lengths");
			}
			mode=Z_STORED2;
		}
		// Each call copies at most what both the input and the window space allow. A stored block
		// can therefore take several calls.
		int stored=outputWindow.CopyStored(input, storedLength);
		storedLength -= stored;
		if(storedLength==0) { // is the stored block complete ?
			mode=Z_BLOCKS;
			return true;
		}
		// more data can be copied only if input is available
		return !input.IsWindowEmpty();
	}

	/// <summary>
	/// Sets the preset dictionary that the stream needs.
	/// </summary>
	/// <param name="dict">the dictionary as a byte array</param>
	public void SetInput(byte[] dict) {
		SetInput(dict, 0, dict.Length);
	}

	/// <summary>
	/// Sets the preset dictionary that the stream needs. The checksum of the dictionary
	/// must match the one given in the stream.
	/// </summary>
	/// <param name="b"></param>
	/// <param name="off"></param>
	/// <param name="len"></param>
	public void SetInput(byte[] b, int off, int len) {
		if(b == null) {
			throw new ArgumentNullException("dict");
		}
		if(off < 0) {
			throw new ArgumentOutOfRangeException("off");
		}
		if(len < 0) {
			throw new ArgumentOutOfRangeException("len");
		}
		// This is only valid after all four dictionary checksum bytes have been read.
		if(!IsDictionaryNeeded()) {
			throw new System.InvalidOperationException("call not valid for non-compression method");
		}
		adler.Update(b, off, len);
		if((int)adler.GetValue()!=readAdler) {
			throw new InflateException(StringTable.cud(-695677748));
		}
		adler.Reset();
		// The dictionary goes into the window so that the first back-references in the stream can
		// reach into it.
		outputWindow.SetDictionary(b, off, len);
		mode=Z_BLOCKS;
	}

	/// <summary>
	/// Appends compressed input for decompression and advances the total input count.
	/// </summary>
	/// <param name="b">the compressed input</param>
	public void AppendInput(byte[] b) {
		AppendInput(b, 0, b.Length);
	}

	/// <summary>
	/// Appends compressed input for decompression and advances the total input count.
	/// </summary>
	/// <param name="b">where the input is placed</param>
	/// <param name="off">index of first byte to put into the input buffer</param>
	/// <param name="len">count of bytes to put into the input buffer</param>
	public void AppendInput(byte[] b, int off, int len) {
		input.AppendInput(b, off, len);
		// totalIn counts bytes that were appended, not bytes consumed. GetTotalInput subtracts the
		// part still unread.
		totalIn+=len;
	}

	/// <summary>
	/// This is the main call for decompressing data. Make sure that you have
	/// supplied the compressed input with AppendInput.
	/// </summary>
	/// <param name="output">the buffer, where you want the output to be placed</param>
	/// <returns>number of bytes decompressed</returns>
	public int Inflate(byte[] output) {
		if(output == null) {
			throw new ArgumentNullException("output");
		}
		return Inflate(output, 0, output.Length);
	}


	public int Inflate(byte[] b, int off, int len) {
		if(b == null) {
			throw new ArgumentNullException("output");
		}
		if(len < 0) {
			throw new ArgumentOutOfRangeException("len", "len should not be negative");
		}
		if(off < 0) {
			throw new ArgumentOutOfRangeException("off", "off should not be negative");
		}
		if(off + len > b.Length) {
			throw new ArgumentException("off + len out of bounds");
		}
		// With a zero-length buffer, this still runs one decoding step, so headers can be parsed
		// before any output is taken.
		if(len==0) { // no space to output
			if(IsFinished()==false) {
				Decode();
			}
			return 0;
		}
		int count=0;
		do{
			if(mode!=Z_CHECK) {
				int getBytes=outputWindow.CopyOutput(b, off, len);
				if(getBytes > 0) {
					// The checksum is updated over bytes as they leave the window. It therefore
					// covers exactly the output handed to callers.
					adler.Update(b, off, getBytes);
					off += getBytes;
					count += getBytes;
					totalOut += getBytes;

					len -= getBytes;
					if(len==0){
						return count;
					}
				}
			}
		} while(Decode() || outputWindow.GetAvailableBytes()>0 && mode!=Z_CHECK);

		return count;
	}

	/// <summary>
	/// Returns true, if the input buffer is empty and more input is needed.
	/// </summary>
	/// <returns></returns>
	public bool NeedsInput() {
		return input.IsWindowEmpty();
	}

	/// <summary>
	/// Returns true, if a preset dictionary must be set before decompression can go on.
	/// </summary>
	/// <returns></returns>
	public bool IsDictionaryNeeded() {
		// neededBits reaches 0 only once all 32 bits of the dictionary checksum are in readAdler.
		return mode==Y_DICT && neededBits==0;
	}

	/// <summary>
	/// Returns true, if the decompression is done and all output has been read.
	/// </summary>
	/// <returns></returns>
	public bool IsFinished() {
		return mode==Z_DONE && outputWindow.GetAvailableBytes()==0;
	}

	/// <summary>
	/// Returns the checksum of the needed dictionary while one is needed, otherwise
	/// the adler checksum of the output produced so far.
	/// </summary>
	/// <returns>the checksum</returns>
	public int GetAdler() {
		if(IsDictionaryNeeded()) {
			return readAdler;
		}
		return unchecked((int)adler.GetValue());
	}
	
	/// <summary>
	/// Returns the total number of bytes decompressed so far.
	/// </summary>
	/// <returns>no of bytes written so far</returns>
	public long GetTotalOutput() {
		return totalOut;
	}

	/// <summary>
	/// Returns the total number of input bytes consumed so far.
	/// </summary>
	/// <returns>no of bytes consumed so far</returns>
	public long GetTotalInput() {
		long consumed=totalIn-GetInputAvailable();
		return consumed;
	}

	/// <summary>
	/// Returns the number of input bytes that have not been consumed yet.
	/// </summary>
	/// <returns></returns>
	public int GetInputAvailable() {
		return input.GetAvailableBytes();
	}
}
