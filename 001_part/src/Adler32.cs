/// <summary>
/// The Adler-32 checksum of a zlib stream's data.
/// </summary>
internal sealed class Adler32
{
	private const uint Base = 65521;
	private uint a = 1;
	private uint b;

	/// <summary>
	/// The checksum of the data so far.
	/// </summary>
	public long GetValue()
	{
		return b << 16 | a;
	}

	public void Update(byte[] data, int offset, int count)
	{
		for (int i = offset; i < offset + count; i++)
		{
			a = (a + data[i]) % Base;
			b = (b + a) % Base;
		}
	}

	public void Reset()
	{
		a = 1;
		b = 0;
	}
}
