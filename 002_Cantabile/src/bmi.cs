using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

public sealed class ChannelSet : IndicatorDefinition, INodeTree, IAudioDevice
{
    string vom;
    MediaPlayerRack von;
    /// <summary>
    /// Only this field carries a Json key, so the label and source rack are not saved with the
    /// channels.
    /// </summary>
    [Json("channels")]
    List<ChannelItem> voo = new List<ChannelItem>();

    public string GetLabel()
    {
        return vom;
    }

    public void SetLabel(string name)
    {
        vom = name;
    }

    public MediaPlayerRack GetSource()
    {
        return von;
    }

    public void SetSource(MediaPlayerRack collection)
    {
        von = collection;
    }

    public List<ChannelItem> GetChannels()
    {
        return voo;
    }

    public override bool IsActive() => false;

    public override bool IsInput() => false;

    bool IAudioDevice.ConnectToMetronome
    {
        // A media player's port carries no metronome sound.
        get => false;
        set { }
    }

    public INamedNode GetRootNode()
    {
        // Returns a new empty ChannelItem on every call, not a stored root.
        return new ChannelItem();
    }

    IEnumerable<INamedNode> INodeTree.GetNodes()
    {
        return voo;
    }

    void INodeTree.SetNodes(IEnumerable<INamedNode> value)
    {
        voo.Clear();
        // Clear runs before the cast, so a node that is not a ChannelItem throws midway and leaves
        // the list empty or partly filled. Passing the list's own enumeration here would also
        // clear it first, leaving it empty.
        voo.AddRange(value.Cast<ChannelItem>());
    }
}

public sealed class MenuProvider : CommandTarget
{
    AudioMidiRack vow;

    protected override AudioMidiRack GetRack() => vow;

    public void SetConfig(AudioMidiRack patch)
    {
        vow = patch;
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
