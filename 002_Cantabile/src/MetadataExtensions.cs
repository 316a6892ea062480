using System.Collections.Generic;
using Topten.GuiKit;
using Topten.JsonKit;

// Extension methods for reading and writing single values of an alias list
internal static class MetadataExtensions
{
	/// <summary>
	/// Returns null when the list is absent or holds zero or several entries; only exactly one
	/// value counts.
	/// </summary>
	public static string GetSingleValue(this IAliasedChannel channel, object key)
	{
		var l = channel.GetAliasList(key);
		if (l!=null && l.Count==1)
		{
			return l[0];
		}
		return null;
	}

	public static void SetSingleValue(this IAliasedChannel channel, object key, string value)
	{
		// A null value clears the list itself rather than storing a list that holds null.
		if (value==null)
		{
			channel.SetAliasList(key, null);
		}
		else
		{
			channel.SetAliasList(key, new List<string> { value });
		}
	}
}
