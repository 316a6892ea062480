// Moves a slot from its current owner to another container
internal sealed class TransferCommand : UndoableAction<RackDocument>
{
    /// <summary>
    /// The source owner and index are captured here, so the command must be built while the slot is
    /// still in its original container.
    /// </summary>
    public TransferCommand(BindingSlot slot, ConfigurableNode target, int targetIndex)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1410044392), null));
        _slot = slot;
        _target = target;
        _targetIndex = targetIndex;
        _source = slot.GetOwner();
        _sourceIndex = _source.IndexOfItem(slot);
    }

    public override void Redo(RackDocument doc)
    {
        // Redo removes before inserting and Undo reverses both steps in the opposite order, so
        // alternating them restores the same positions.
        _source.RemoveItemAt(_sourceIndex);
        _target.InsertItem(_targetIndex, _slot);
    }

    public override void Undo(RackDocument doc)
    {
        _target.RemoveItemAt(_targetIndex);
        _source.InsertItem(_sourceIndex, _slot);
    }

    BindingSlot _slot;
    ConfigurableNode _target;
    int _targetIndex;
    ConfigurableNode _source;
    int _sourceIndex;
}
