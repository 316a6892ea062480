/*
 * Shows a rack's MIDI port list in a dialog page and writes renames back to the rack on apply. The
 * RoutingListPanel drives the list and calls back into this page as its routing host. GetAllItems
 * supplies the rack's ports, and CreateItem makes blank entries. The capability answers switch off
 * adding, defaults, aliases, multiple values, the enabled column and loopback, so adding a blank
 * entry is the only way to add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

public sealed class ItemSelectionDialog4 : PagedDialog.DialogPage, RoutingListPanel.IRoutingHost
{
	private MediaPlayerRack _rack;
	private RoutingListPanel _panel;

	public ItemSelectionDialog4(MediaPlayerRack rack, MidiPortSettings2 settings) : base(null, null)
	{
		_rack = rack;
		_panel = new RoutingListPanel();
		SetName(Localizer.Translate(StringDecoder.GetString(1410065927), null));

		SetView(new LinearLayout(Orientation.Vertical)
		{
			MinWidth = 540,
			MinHeight = 300,
			InitSubViews = new View[]
			{
				_panel.BuildView(this),
			},
		});

		_panel.Load(null, settings);
		SetDefault(settings != null);
	}

	public override void Apply()
	{
		if (_panel.IsDirty())
		{
			// Cast throws if any panel item is not a MidiPortSettings2, and an unchanged list
			// skips the rename step entirely.
			_rack.RenameMidiPortReferences(_panel.GetItems().Cast<MidiPortSettings2>().ToList());
		}
		base.Apply();
	}

	public bool CanAdd() => false;

	public bool CanAddBlank() => true;

	public bool SupportsDefault(bool value)
	{
		return false;
	}

	public bool ShowAliases() => false;

	public bool SupportsMultiValue() => false;

	public bool ShowEnabled() => false;

	public bool SupportsLoopback() => false;

	public IEnumerable<IAliasedChannel> GetAllItems()
	{
		return _rack.CloneMidiPorts();
	}

	public IAliasedChannel CreateItem(bool value)
	{
		return new MidiPortSettings2();
	}

	// Without multiple values there are no pads to map to, so the list offers no pad menu.
	public IEnumerable<string> GetPadNames(bool isOutput) => Enumerable.Empty<string>();

	public string GetAliasLabel(bool isOutput, string alias) => alias;

	public string ClipboardFormat() => StringDecoder.GetString(1410019339);

	public Type GetItemType() => typeof(MidiPortSettings2);
}
