/*
 * ChannelSet keeps a label, a source rack and a list of ChannelItem nodes, and exposes that list
 * through INodeTree so callers can read or replace it. MenuProvider hands the base CommandTarget
 * whatever rack was last passed to SetConfig, and builds an empty menu.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

public sealed class ChannelSet : IndicatorDefinition, INodeTree, IAudioDevice
{
    string _label;
    MediaPlayerRack _source;
    /// <summary>
    /// Only this field carries a Json attribute, so it alone is mapped to a key; it starts as an
    /// empty list, never null.
    /// </summary>
    [Json("channels")]
    List<ChannelItem> _channels = new List<ChannelItem>();

    public string GetLabel()
    {
        return _label;
    }

    public void SetLabel(string name)
    {
        _label = name;
    }

    public MediaPlayerRack GetSource()
    {
        return _source;
    }

    public void SetSource(MediaPlayerRack collection)
    {
        _source = collection;
    }

    public List<ChannelItem> GetChannels()
    {
        return _channels;
    }

    public override bool IsActive() => false;

    public override bool IsInput() => false;

    bool IAudioDevice.ConnectToMetronome
    {
        // A media player's port carries no metronome sound.
        get => false;
        set { }
    }

    /// <summary>
    /// Each call returns a new empty ChannelItem rather than a stored root.
    /// </summary>
    public INamedNode GetRootNode()
    {
        return new ChannelItem();
    }

    IEnumerable<INamedNode> INodeTree.GetNodes()
    {
        return _channels;
    }

    /// <summary>
    /// The same list instance is cleared and refilled, so a list obtained earlier from GetChannels
    /// sees the new nodes. A node that is not a ChannelItem throws during AddRange, after the list
    /// has already been cleared.
    /// </summary>
    void INodeTree.SetNodes(IEnumerable<INamedNode> value)
    {
        _channels.Clear();
        _channels.AddRange(value.Cast<ChannelItem>());
    }
}

public sealed class MenuProvider : CommandTarget
{
    AudioMidiRack _rack;

    /// <summary>
    /// Stays null until SetConfig is called.
    /// </summary>
    protected override AudioMidiRack GetRack() => _rack;

    public void SetConfig(AudioMidiRack patch)
    {
        _rack = patch;
    }

    /// <summary>
    /// This provider only dispatches the rack's commands; its menu has no items.
    /// </summary>
    public override Topten.GuiKit.Menu CreateMenu(bool forContext, object target)
    {
        return new Topten.GuiKit.Menu(null);
    }

    public override void RefreshMenu()
    {
    }
}
