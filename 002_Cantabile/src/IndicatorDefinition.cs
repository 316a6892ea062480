/*
 * Abstract base for a named definition, loaded from and saved to JSON, with comma-separated
 * aliases and display flags; subclasses decide whether it is an input and whether it is active.
 * The static helpers look an item up by exact name first and fall back to a case-insensitive alias
 * match, skipping disabled items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Topten.JsonKit;

public abstract class IndicatorDefinition : Topten.JsonKit.IJsonLoading

{
	[JsonAttribute("name")]
	private string name;

	private string aliases;

	private bool enabled;

	private bool isDefault;

	private bool showInMonitor;

	private bool includeInMasterIndicator;

	private bool enableLoopback;

	[SpecialName]
	public abstract bool IsActive();

	[SpecialName]
	public abstract bool IsInput();

	public IndicatorDefinition()
	{
		// New instances start enabled and included in the monitor and master indicator; Default
		// and EnableLoopback stay false.
		Enabled = true;
		ShowInMonitor = true;
		IncludeInMasterIndicator = true;
	}

	[SpecialName]
	public IEnumerable<string> SplitAliases()
	{
		// Null aliases give an empty sequence; for example " a, ,B " yields "a" and "B", since
		// entries are trimmed and blank ones dropped.
		return ((Aliases == null) ? string.Empty : Aliases).Split(',').Select(n => n.Trim())
			.Where(n => !string.IsNullOrEmpty(n));
	}

	public string Describe()
	{
		return string.Format(StringDecoder.GetString(1410029740), IsInput() ? StringDecoder.GetString(1410047746) : StringDecoder.GetString(1410047787), IsActive() ? StringDecoder.GetString(1410047407) : StringDecoder.GetString(1409928380), GetName());
	}

	[SpecialName]
	public string GetName()
	{
		return name;
	}

	[SpecialName]
	public void SetName(string value)
	{
        name = value;
        OnNameChanged();
    }

    protected virtual void OnNameChanged()
    {
    }

    [JsonAttribute("aliases")]
	public string Aliases
	{
		get
		{
			return aliases;
		}
		set
		{
			aliases = value;
		}
	}

	[JsonAttribute("enabled")]
	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}

	[JsonAttribute("default")]
	public bool Default
	{
		get
		{
			return isDefault;
		}
		set
		{
			isDefault = value;
		}
	}

	[JsonAttribute("showInMonitor")]
	public bool ShowInMonitor
	{
		get
		{
			return showInMonitor;
		}
		set
		{
			showInMonitor = value;
		}
	}

	[JsonAttribute("includeInMasterIndicator")]
	public bool IncludeInMasterIndicator
	{
		get
		{
			return includeInMasterIndicator;
		}
		set
		{
			includeInMasterIndicator = value;
		}
	}

	[JsonAttribute("enableLoopback")]
	public bool EnableLoopback
	{
		get
		{
			return enableLoopback;
		}
		set
		{
			enableLoopback = value;
		}
	}

	public static IndicatorDefinition FindByName(IEnumerable<IndicatorDefinition> definitions, string targetName)
	{
		// An exact, case-sensitive name match among enabled items wins over any alias match, which
		// ignores case under the current culture; null when neither finds one.
		return definitions.FirstOrDefault((IndicatorDefinition n) => n.Enabled && n.GetName() == targetName) ?? definitions.FirstOrDefault((IndicatorDefinition n) => n.Enabled && n.SplitAliases().Contains(targetName, StringComparer.CurrentCultureIgnoreCase));
	}

	public static string ResolveName(IEnumerable<IAliasedChannel> channels, string targetName)
	{
		// Only when no enabled channel already has this exact name, the first enabled channel
		// listing it as an alias supplies its name; otherwise targetName comes back unchanged.
		if (!channels.Any((IAliasedChannel n) => n.Enabled && n.GetName() == targetName))
		{
			foreach (IAliasedChannel item in channels)
			{
				if (item.Enabled && item.SplitAliases().Contains(targetName, StringComparer.CurrentCultureIgnoreCase))
				{
					return item.GetName();
				}
			}
		}
		return targetName;
	}

	public void OnJsonLoading(IJsonReader reader)
	{
		// JsonKit calls this as loading begins, so loaded data gets EnableLoopback true unless the
		// JSON sets it.
		EnableLoopback = true;
	}
}
