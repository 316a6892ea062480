/// <summary>
/// Holds a JSON status snapshot for one port: the message count, sample position, buffer size,
/// sample rate and an optional AtSample.
/// </summary>
internal sealed class PortStatus
{
	[Topten.JsonKit.Json("port")]
	public string Port;
	[Topten.JsonKit.Json("atSample")]
	public long? AtSample;
	[Topten.JsonKit.Json("messages")]
	public int Messages;
	[Topten.JsonKit.Json("sampleIndex")]
	public long SampleIndex;
	[Topten.JsonKit.Json("bufferSize")]
	public int BufferSize;
	[Topten.JsonKit.Json("sampleRate")]
	public int SampleRate;
}
