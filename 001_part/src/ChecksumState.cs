internal sealed class ChecksumState
{
	private long position=0;
	private long length=0;
	private long crc = 0;

	/// <summary>
	/// Returns the length.
	/// </summary>
	/// <returns></returns>
	public long Length() {return length;}

	/// <summary>
	/// Sets the length specified by the argument
	/// </summary>
	public void Length(long value) {length=value;}

	/// <summary>
	/// Returns the position.
	/// </summary>
	/// <returns></returns>
	public long Position() {return position;}
	/// <summary>
	/// Sets the position specified by the argument
	/// </summary>
	public void Position(long value) {position = value;}

	/// <summary>
	/// Returns the checksum value.
	/// </summary>
	/// <returns></returns>
	public long Crc() { return crc;}
	/// <summary>
	/// Sets the checksum value, keeping its lower 32 bits.
	/// </summary>
	public void Crc(long value) {
	  // Only the low 32 bits are kept, so a sign-extended int is stored as unsigned. -1 becomes
	  // 0xFFFFFFFF (4294967295).
	  crc = value & 0xFFFFFFFF;
	}	
}
