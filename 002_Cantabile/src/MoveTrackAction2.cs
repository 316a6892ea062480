/// <summary>
/// An undoable step that moves one wire within the target's wire list from one index to another.
/// Undo makes the reverse move, so both indexes must still be valid whenever either method runs.
/// </summary>
internal sealed class MoveTrackAction2 : UndoableAction<RackDocument>
{
    RoutableObject _target;
    int _fromIndex;
    int _toIndex;

    public MoveTrackAction2(RoutableObject target, int fromIndex, int toIndex)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1409915993), null));
        _target = target;
        _fromIndex = fromIndex;
        _toIndex = toIndex;
    }

    public override void Redo(RackDocument document)
    {
        _target.GetWires().Move(_fromIndex, _toIndex);
    }

    public override void Undo(RackDocument document)
    {
        _target.GetWires().Move(_toIndex, _fromIndex);
    }
}
