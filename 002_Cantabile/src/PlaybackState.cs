/*
 * Holds the playback state as two 64-bit words plus 32-bit flags, which Serialize and Deserialize
 * write and read as twenty binary bytes.
 */
using System.IO;

/// <summary>
/// Structure containing the current playback state.
/// </summary>
public struct PlaybackState
{
	public ulong FirstWord;

	public ulong SecondWord;

	public uint Flags;

	public void Serialize(BinaryWriter w)
	{
		w.Write(FirstWord);
		w.Write(SecondWord);
		w.Write(Flags);
	}

	public void Deserialize(BinaryReader r, int version)
	{
		// The read order must match Serialize exactly, or each field picks up shifted bytes.
		FirstWord = r.ReadUInt64();
		SecondWord = r.ReadUInt64();
		Flags = r.ReadUInt32();
	}
}
