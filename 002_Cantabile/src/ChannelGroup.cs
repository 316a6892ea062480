/*
 * Holds a JSON-serialized list of channel assignment sets, a direction flag and an owner
 * reference. The list is exposed through the node-tree interface, which reads it directly or
 * replaces it as a whole.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

public sealed class ChannelGroup : IndicatorDefinition, INodeTree, IAudioDevice, IDocumentRef
{
    PluginHost _owner;
    bool _isOutput;

    [Json("channels")]
    List<AssignmentSet> _channels = new List<AssignmentSet>();

    public ChannelGroup()
    {
    }

    public ChannelGroup(bool isInput)
    {
        // _isOutput defaults to false, so the parameterless constructor yields an input group.
        _isOutput = !isInput;
    }

    public PluginHost GetDocument()
    {
        return _owner;
    }

    public void SetOwner(PluginHost owner)
    {
        _owner = owner;
    }

    public List<AssignmentSet> GetChannels()
    {
        return _channels;
    }

    [Json("connectToMetronome")]
    public bool ConnectToMetronome { get; set; }

    [Json("kind")]
    public string Kind
    {
        // The setter marks the group as output only on an exact match of the output string, so any
        // other value, including null, makes it an input.
        get
        {
            if (!_isOutput)
                return StringDecoder.GetString(1410047813);
            return StringDecoder.GetString(1410064721);
        }
        set
        {
            _isOutput = value == StringDecoder.GetString(1410064721);
        }
    }

    public override bool IsActive()
    {
        return false;
    }

    public override bool IsInput()
    {
        return !_isOutput;
    }

    /// <summary>
    /// A new empty set on every call, never one held in _channels.
    /// </summary>
    public INamedNode GetRootNode()
    {
        return new AssignmentSet();
    }

    IEnumerable<INamedNode> INodeTree.GetNodes()
    {
        return _channels;
    }

    void INodeTree.SetNodes(IEnumerable<INamedNode> nodes)
    {
        // Cast throws InvalidCastException for a node that is not an AssignmentSet, and by then
        // the list is already cleared.
        _channels.Clear();
        _channels.AddRange(nodes.Cast<AssignmentSet>());
    }
}
