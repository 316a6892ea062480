/*
 * Dialog page that lets the user edit a rack's MIDI ports in a RoutingListPanel, acting as that
 * panel's routing host. The constructor builds the page view around the panel's view and loads the
 * panel. GetAllItems gives the panel the rack's ports after passing them through Json.Clone. Apply
 * writes the edited list back to the rack only when the panel reports changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class InputParametersPanel : PagedDialog.DialogPage, RoutingListPanel.IRoutingHost
{
    private AudioMidiRack _rack;
    private RoutingListPanel _list;

    public InputParametersPanel(AudioMidiRack Rack, ChannelStrip Channel)
        : base(null, null)
    {
        _rack = Rack;
        _list = new RoutingListPanel();
        SetName(Localizer.Translate(StringDecoder.GetString(1410065927), null));

        SetView(new LinearLayout(Orientation.Vertical)
        {
            MinWidth = 540,
            MinHeight = 300,
            Spacing = 10,
            InitSubViews = new View[]
            {
                _list.BuildView(this),
            },
        });

        _list.Load(null, Channel);
        SetDefault(Channel != null);
    }

    public override void Apply()
    {
        if (_list.IsDirty())
        {
            // The items are cast to ChannelStrip, so every list item must be one; CreateItem and
            // GetItemType keep the list to that type.
            _rack.SetMidiPorts(_list.GetItems().Cast<ChannelStrip>().ToList());
        }
        base.Apply();
    }

    /// <summary>
    /// Adding is refused when the rack is also a BoundedList.
    /// </summary>
    public bool CanAdd() => !(_rack is BoundedList);

    public bool CanAddBlank() => !(_rack is MetronomePlugin);

    public bool SupportsDefault(bool isInput)
    {
        return false;
    }

    public bool ShowAliases() => true;

    public bool SupportsMultiValue() => false;

    public bool ShowEnabled() => false;

    public bool SupportsLoopback() => true;

    public IEnumerable<IAliasedChannel> GetAllItems()
    {
        return Json.Clone<List<ChannelStrip>>(_rack.GetMidiPorts());
    }

    public IAliasedChannel CreateItem(bool isInput)
    {
        return new ChannelStrip() { IsInput = isInput };
    }

    // Without multiple values there are no pads to map to, so the list offers no pad menu.
    public IEnumerable<string> GetPadNames(bool isOutput) => Enumerable.Empty<string>();

    public string GetAliasLabel(bool isOutput, string alias) => alias;

    public string ClipboardFormat() => StringDecoder.GetString(1409995733);

    public Type GetItemType() => typeof(ChannelStrip);
}
