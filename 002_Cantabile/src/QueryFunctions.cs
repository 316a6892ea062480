/*
 * Turns lists of plugin descriptors into query results: a plain projection to WindowInfo, a
 * filtered lookup that returns one or all matching ControlInfo values, and a rendered tree. Ids
 * are parsed with ConfigNode2.Parse and applied with Filter. An empty match raises an HTTP 404
 * built by CreateError.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;
using Microsoft.Win32;
using Topten.GuiKit.Primitives;
using System.Security.Cryptography;

internal static class QueryFunctions
{
	public static System.Collections.Generic.List<WindowInfo> ConvertToItems(System.Collections.Generic.IEnumerable<IPluginDescriptor> paths)
	{
		return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(paths, WindowInfo.FromWindow));
	}

	public static object SelectValues(System.Collections.Generic.IReadOnlyList<IPluginDescriptor> paths, object idRaw, object objectsOnlyRaw)
	{
		var idKey = ConfigNode2.Parse(StringDecoder.GetString(1409908604), idRaw);

		// objectsOnly defaults to false when omitted, and any value that is not a bool throws a
		// parameter error that describes the value received.
		var objectsOnly = objectsOnlyRaw switch
		{
			null => false,
			bool value => value,
			_ => throw ParameterChecks.CreateError(StringDecoder.GetString(1409908604), StringDecoder.GetString(1409908622) + ParameterChecks.DescribeValue(objectsOnlyRaw) + StringDecoder.GetString(1410061852))
		};

		var lookups = idKey.Filter(paths);

		if (objectsOnly)
		{
			return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(lookups, ControlInfo.FromControl));
		}
		else
		{
			// When a single result is wanted, no match is a 404. Otherwise the first match is
			// returned and any further matches are ignored.
			if (lookups.Count == 0)
				throw CreateError(idKey);

			return ControlInfo.FromControl(lookups[0]);
		}
	}

	public static TreeState SelectEntries(System.Collections.Generic.IReadOnlyList<IPluginDescriptor> paths, object idRaw, object sizeRaw)
	{
		var idKey = idRaw == null ? null : ConfigNode2.Parse(StringDecoder.GetString(1409908662), idRaw);
		// Size defaults to 32 and must lie between 0 and 1000. Both renderers also receive a fixed
		// 2000 as a third argument.
		var size = sizeRaw == null ? 32 : ParameterChecks.ParseIntInRange(StringDecoder.GetString(1409908662), StringDecoder.GetString(1409908672), sizeRaw, 0, 1000);

		// Without an id, every descriptor is summarized. With an id, only the matches are
		// rendered, and no match is a 404.
		if (idKey == null)
		{
			return new TreeState
			{
				Tree = TreeRenderer.RenderSummary(paths, size, 2000),
			};
		}
		else
		{
			var lookups = idKey.Filter(paths);
			if (lookups.Count == 0)
				throw CreateError(idKey);

			return new TreeState
			{
				Tree = TreeRenderer.RenderTree(lookups, size, 2000),
			};
		}
	}

	internal static HttpException CreateError(ConfigNode2 key)
	{
		return new HttpException(404, $"{StringDecoder.GetString(1409908684)}{key}");
	}
}
