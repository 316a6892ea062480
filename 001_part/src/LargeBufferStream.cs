/// <summary>
/// Buffered stream whose base buffer is 65536 bytes.
/// </summary>
sealed class LargeBufferStream : BufferedStream
{
	public LargeBufferStream() : base(65536)
	{
	}
}
