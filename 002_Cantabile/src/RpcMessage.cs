using System.Collections.Generic;
using Topten.JsonKit;

// Represents any request made by a client
public sealed class RpcMessage
{
	/// <summary>
	/// These short JSON keys are the wire names, so renaming one changes the message format that
	/// clients send.
	/// </summary>
	[Json("rid")]
	public int RequestId;

	[Json("ep")]
	public string Endpoint;

	[Json("epid")]
	public int EndpointId;


	[Json("data")]
	public Dictionary<string, object> Data;

	[Json("method")]
	public string Method;
}
