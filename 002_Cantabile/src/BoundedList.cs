/// <summary>
/// Node that sets its view index to int.MaxValue - 1 and reports PluginOrder.Last.
/// </summary>
public sealed class BoundedList : NodeBase
{
    public BoundedList()
    {
        SetViewIndex(int.MaxValue - 1);
    }

    public override string GetDisplayName() => Localizer.Translate("Bounded List", null);

    public override PluginOrder CreateSessionHandle() => PluginOrder.Last;
}
