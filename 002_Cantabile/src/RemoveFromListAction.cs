/// <summary>
/// An undoable removal of an item from its owner's wire list. The index is captured when the action
/// is built, so the action must be built before the item is removed; Undo reinserts the item at
/// that index, and Redo removes it by reference.
/// </summary>
internal sealed class RemoveFromListAction : UndoableAction<RackDocument>
{
    private RoutableObject _owner;
    private RoutableObject2 _item;
    private int _index;

    public RemoveFromListAction(RoutableObject2 item)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1409916396), null));
        _owner = item.GetRoute();
        _item = item;
        _index = _owner.GetWires().IndexOf(_item);
    }

    public override void Redo(RackDocument document)
    {
        _owner.GetWires().Remove(_item);
    }

    public override void Undo(RackDocument document)
    {
        _owner.GetWires().Insert(_index, _item);
    }
}
