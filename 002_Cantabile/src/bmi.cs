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

    public override void RefreshMenu()
    {
    }
}
