/// <summary>
/// Node base that derives from AudioMidiRack and adds only an empty constructor.
/// </summary>
public class NodeBase : AudioMidiRack
{
    public NodeBase()
    {
    }
}
