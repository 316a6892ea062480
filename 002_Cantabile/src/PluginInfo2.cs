/*
 * Describes one plugin for JSON storage. The path is kept expanded in memory and written in
 * root-relative form. Categories are written as one hyphen-joined string; when reading, either
 * that string or a single "category" value can fill the list. BuildDisplayText joins the non-blank
 * descriptive fields, and GetArchitectureScore penalizes a platform that does not match the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PluginInfo2
{
	[Topten.JsonKit.Json("name")]
	public string Name { get; set; }

	string m_path;
	public string GetStoredPath()
	{
		return m_path;
	}

	public void SetStoredPath(string value)
	{
		m_path = value;
	}

	[Topten.JsonKit.Json("path")]
	string StoredPath
	{
		// On write, the path is converted to root-relative form; on read, the root token is
		// expanded back into a full path.
		get { return DataDirectory.ToRootRelativePath(GetStoredPath()); }
		set { SetStoredPath(DataDirectory.ExpandRootToken(value)); }
	}

	[Topten.JsonKit.Json("vendor")]
	public string Vendor { get; set; }

	[Topten.JsonKit.Json("product")]
	public string Product { get; set; }

	[Topten.JsonKit.Json("version")]
	public string Version { get; set; }


	[Topten.JsonKit.Json("technology")]
	public string Technology { get; set; }

	[Topten.JsonKit.Json("platform")]
	public string Platform { get; set; }

	public string BuildDisplayText()
	{
		var l = new List<string>();
		l.Add(Technology);
		if (Capabilities != null)
		{
			// Capabilities are split on commas and trimmed, so " A, B" adds "A" and "B".
			l.AddRange(Capabilities.Split(',').Select(x => x.Trim()));
		}
		l.Add(Platform);
		if (!string.IsNullOrWhiteSpace(Version))
			l.Add($"v{Version}");
		// Blank entries are dropped; for example, Technology "VST3", no caps, Platform "x64" and
		// Version "1.2" give "VST3 - x64 - v1.2".
		return string.Join(" - ", l.Where(x => !string.IsNullOrWhiteSpace(x)));
	}

	[Topten.JsonKit.Json("caps")]
	public string Capabilities { get; set; }

	[Topten.JsonKit.Json("id")]
	public string Id { get; set; }

	[Topten.JsonKit.JsonAttribute("category")]
	public PluginCategory _category
	{
		// This property can only be set, so reading a single "category" replaces the list with one
		// element, but the value is never written back.
		set
		{
			SetCategories([value]);
		}
	}

	[Topten.JsonKit.JsonAttribute("categories")]
	public string _categories
	{
		get
		{
			return string.Join("-", GetCategories().Select(x => x.ToString()));
		}
		set
		{
			var l = new List<PluginCategory>();
			// Parsing ignores case, and tokens that fail to parse are dropped without error.
			foreach (var i in value.Split("-"))
			{
				if (Enum.TryParse(i, true, out PluginCategory cat))
				{
					l.Add(cat);
				}
			}
			SetCategories(l.ToArray());
		}
	}

	PluginCategory[] m_categories = [];
	public PluginCategory[] GetCategories()
	{
		return m_categories;
	}

	public void SetCategories(PluginCategory[] value)
	{
		m_categories = value;
	}

	[Topten.JsonKit.Json("modifiedTime")]
	internal DateTime ModifiedTime;

	public double GetArchitectureScore()
	{
		// In a 64-bit process any platform other than "x64", including null, scores -2; in a
		// 32-bit process only "x64" does.
		if ((Platform == "x64") != Environment.Is64BitProcess)
			return -2;
		return 0;
	}

	public double Rank;
}
