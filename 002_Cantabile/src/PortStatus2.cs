/*
 * Plain data record of a port's state, with each field serialized under the JSON name given in its
 * attribute.
 */
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;
using Microsoft.Win32;
using Topten.GuiKit.Primitives;
using System.Security.Cryptography;

internal sealed class PortStatus2
{
	public PortStatus2()
	{
	}
	[Topten.JsonKit.Json("port")]
	public string Port;

	[Topten.JsonKit.Json("inUse")]
	public bool InUse;

	[Topten.JsonKit.Json("captured")]
	public int Captured;

	[Topten.JsonKit.Json("overflow")]
	public int Overflow;
}
