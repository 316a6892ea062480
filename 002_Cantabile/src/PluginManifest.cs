/*
 * A JSON shape pairing a plugin string with a list of text lines under the attribute keys.
 */
using System.Collections.Generic;
using Topten.JsonKit;

internal sealed class PluginManifest
{
	[Json("plugin")]
	public string Plugin;

	[Json("lines")]
	public List<string> Lines;
}
