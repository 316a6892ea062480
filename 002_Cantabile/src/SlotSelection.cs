using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

// Parameter host that selects a rack and a plugin, either by index or by name
internal sealed partial class SlotSelection : ParameterHostBase, IValueLookup
{
	private IPluginEditor _editor;

	public SlotSelection() : base(StringDecoder.GetString(1410070482), Localizer.Translate(StringDecoder.GetString(1410047143), null))
	{
	}

	/// <summary>
	/// Subscribes to app events so the dropdowns and the description follow document changes; Refresh
	/// removes this subscription, so each instance built here must be refreshed or it stays
	/// subscribed.
	/// </summary>
	public SlotSelection(IPluginEditor editor) : this()
	{
		_editor = editor;
		// UpdateState runs on every event, so it must tolerate being called before any selection
		// is made.
		AppHost.GetInstance().songLoadedEvent.AddAction(UpdateState, 0);
		UpdateState();
	}

	public override IAliasable WithOptions(IPluginEditor editor, bool flag)
	{
		return new SlotSelection(editor);
	}

	public override void Refresh()
	{
		// Unsubscribe comes before base.Refresh so no event can reach UpdateState while the base
		// is being reset.
		AppHost.GetInstance().songLoadedEvent.RemoveAction(UpdateState);
		base.Refresh();
	}

	[Json("rackIndex")]
	[SourceLine("Rack", 71, Scope = ParameterEditorKind.SpecialString)]
	public object RackIndex
	{
		get => _rackIndex;
		set
		{
			// If someone (such as the JSON decoder) tries to set the value to anything other than a string
			// convert it to an int
			if (value!=null && !(value is string))
			{
				// Non-string values, such as a JSON number decoded as long or double, are coerced
				// to int; strings are kept as names. A value of 2.0 becomes 2; a value that cannot
				// convert throws here.
				value = Convert.ChangeType(value, typeof(int));
			}

			// Assign
			_rackIndex = value;
			// The editor is told first, then state is recomputed; with no editor, as with the
			// parameterless constructor, only the state updates.
			_editor?.SetValue(this, true);
			UpdateState();
		}
	}
	/// <summary>
	/// Starts at index 0 rather than null, so a fresh host selects by index.
	/// </summary>
	object _rackIndex = 0;

	// Same for plugins
	[Json("pluginIndex")]
	[SourceLine("Plugin", 90, Scope = ParameterEditorKind.SpecialString)]
	public object PluginIndex
	{
		get => _pluginIndex;
		set
		{
			if (value != null && !(value is string))
			{
				value = Convert.ChangeType(value, typeof(int));
			}
			_pluginIndex = value;
			_editor?.SetValue(this, true);
			UpdateState();
		}
	}
	object _pluginIndex = 0;

	/// <summary>
	/// The rack the selection points at in the current song: 0 is the song itself, a number the
	/// embedded rack at that position (from 1), a name the embedded rack of that name.
	/// </summary>
	internal RackDocument GetTargetRack()
	{
		var song = AppHost.GetInstance().GetCurrentSong();
		if (song == null)
			return null;

		var hosts = song.GetObjects().OfType<RackHost2>().ToList();
		if (_rackIndex is string name)
			return hosts.FirstOrDefault(x => x.GetDisplayName() == name)?.GetHostedRack();

		if (_rackIndex is int index)
		{
			if (index == 0)
				return song;
			if (index <= hosts.Count)
				return hosts[index - 1].GetHostedRack();
		}
		return null;
	}

	/// <summary>
	/// Resolves the target again from the rack and plugin settings: a name picks the plugin of that
	/// name, a number the plugin at that position (from 0) in the rack; with none, no target.
	/// </summary>
	void UpdateState()
	{
		PluginHost target = null;
		var rack = GetTargetRack();
		if (rack != null)
		{
			var plugins = rack.GetObjects().OfType<PluginHost>().ToList();
			if (_pluginIndex is string name)
				target = plugins.FirstOrDefault(x => x.GetDisplayName() == name);
			else if (_pluginIndex is int index && index >= 0 && index < plugins.Count)
				target = plugins[index];
		}
		SetTarget(target);
	}

	// Describe the current selection
	public override string DisplayValue
	{
		get
		{
			// Without an editor there is no selection to describe, so the base text is used.
			if (_editor != null)
			{
				return LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065984), null), _rackIndex, Localizer.Translate(StringDecoder.GetString(1410065979), null), 0, false)
					+ StringDecoder.GetString(1410068699)
					+ LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410070278), null), _pluginIndex, 1, false);
			}
			else
			{
				return base.DisplayValue;
			}
		}
	}

	// Called by the UI system to get the items for the dropdown boxes
	object IValueLookup.LookupValue(string key)
	{
		// Any key other than the two dropdown keys throws, so new dropdowns must be added here.
		if (key == StringDecoder.GetString(1410068286))
		{
			return new RackOptions(this);
		}
		if (key == StringDecoder.GetString(1410068341))
		{
			return new PluginOptions(this);
		}
		throw new NotImplementedException();
	}

	// Items for the rack dropdown box
	private sealed class RackOptions : IKeyValueStore
	{
		private SlotSelection _owner;

		public RackOptions(SlotSelection owner)
		{
			_owner = owner;
		}

		public string GetKeyName()
		{
			return LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065984), null), _owner.RackIndex, Localizer.Translate(StringDecoder.GetString(1410065979), null), 0, true);
		}

		public void SetKeyName(string name)
		{
			// The parsed result is assigned through RackIndex, so the int coercion and editor
			// notification both apply.
			_owner.RackIndex = LabelFormatter.Parse(name, Localizer.Translate(StringDecoder.GetString(1410065979), null), 0);
		}

		public IEnumerable<(string, string)> GetEntries()
		{
			yield return (Localizer.Translate(StringDecoder.GetString(1410065979), null), Localizer.Translate(StringDecoder.GetString(1410065979), null));
			yield return (StringDecoder.GetString(1410057326), StringDecoder.GetString(1410057326));

			// Named racks appear only when a document is open; the separator after them is emitted
			// only if at least one rack was listed.
			if (AppHost.GetInstance().GetCurrentSong() != null)
			{
				bool any = false;
				foreach (var rack in AppHost.GetInstance().GetCurrentSong().GetObjects().OfType<RackHost2>())
				{
					yield return (rack.GetDisplayName(), rack.GetDisplayName());
					any = true;
				}
				if (any)
				{
					yield return (StringDecoder.GetString(1410057326), StringDecoder.GetString(1410057326));
				}
			}

			// Numbered rack entries start at 1, giving 15 entries; the display form is the key and
			// the plain form the value.
			for (int i=1; i<16; i++)
			{
				yield return (LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065984), null), i, 0, true), LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065984), null), i, 0, false));
			}
		}
	}

	// Items for the plugin dropdown box
	private sealed class PluginOptions : IKeyValueStore
	{
		private SlotSelection _owner;

		public PluginOptions(SlotSelection owner)
		{
			_owner = owner;
		}

		public string GetKeyName()
		{
			return LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410070278), null), _owner.PluginIndex, 1, true);
		}

		public void SetKeyName(string name)
		{
			// Plugin names parse with base 1, matching how GetKeyName formats them.
			_owner.PluginIndex = LabelFormatter.Parse(name, 1);
		}

		public IEnumerable<(string, string)> GetEntries()
		{
			// Named plugins depend on the rack currently targeted, so this list changes whenever
			// RackIndex changes.
			RackDocument rack = _owner.GetTargetRack();
			if (rack != null)
			{
				bool any = false;
				foreach (var plugin in rack.GetObjects().OfType<PluginHost>())
				{
					yield return (plugin.GetDisplayName(), plugin.GetDisplayName());
					any = true;
				}
				if (any)
				{
					yield return (StringDecoder.GetString(1410057326), StringDecoder.GetString(1410057326));
				}
			}

			// Numbered plugin entries start at 0, giving 16 entries formatted with base 1.
			for (int i=0; i<16; i++)
			{
				yield return (LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410070278), null), i, 1, true), LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410070278), null), i, 1, false));
			}
		}
	}
}

// Display data for an information card
public sealed class CardInfo
{
	public CardInfo()
	{
	}

	[Json("icon")]
	public string Icon { get; set; }

	[Json("iconColor")]
	public string IconColor { get; set; }

	[Json("title")]
	public string Title { get; set; }

	[Json("subTitle")]
	public string SubTitle { get; set; }

	[Json("ctaText")]
	public string ctaText { get; set; }

	[Json("ctaLink")]
	public string ctaLink { get; set; }

	// Compare two cards, treating two nulls as equal
	public static bool AreEquivalent(CardInfo a, CardInfo b)
	{
		// Two nulls compare equal; a single null never does.
		if (a == null && b == null)
			return true;
		if (a == null || b == null)
			return false;
		// String fields compare by value with ordinal, case-sensitive equality.
		if (a.Icon != b.Icon)
			return false;
		if (a.IconColor != b.IconColor)
			return false;
		if (a.Title != b.Title)
			return false;
		if (a.SubTitle != b.SubTitle)
			return false;
		if (a.ctaText != b.ctaText)
			return false;
		if (a.ctaLink != b.ctaLink)
			return false;
		return true;
	}
}
