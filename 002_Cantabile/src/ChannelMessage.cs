/*
 * Holds a channel number and a data string, serialized under the JSON keys "channel" and "data".
 */
using Topten.JsonKit;

internal sealed class ChannelMessage
{
	[Json("channel")]
	public int Channel;

	[Json("data")]
	public string Data;
}
