/// <summary>
/// Undoable action that, on Redo, inserts the given binding slot into the node at the stored index
/// and, on Undo, removes whatever item sits at that same index.
/// </summary>
sealed class ItemObserver : UndoableAction<RackDocument>
{
    public ItemObserver(ConfigurableNode node, int index, BindingSlot slot)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1410044344), null));
        _node = node;
        _index = index;
        _slot = slot;
    }

    ConfigurableNode _node;
    int _index;
    BindingSlot _slot;

    public override void Redo(RackDocument document)
    {
        _node.InsertItem(_index, _slot);
    }

    public override void Undo(RackDocument document)
    {
        _node.RemoveItemAt(_index);
    }
}
