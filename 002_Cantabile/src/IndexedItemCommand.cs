/*
 * Removes or inserts one RackState at a fixed index in a document's state list, as an undoable
 * action. The remove flag picks which operation Redo runs, and Undo runs the opposite one. Removal
 * captures binding snapshots before the list changes; insertion restores those snapshots and then
 * clears them.
 */
using System.Linq;

sealed class IndexedItemCommand : UndoableAction<RackDocument>
{
    private RackState _state;
    private int _index;
    private bool _remove;
    private object _stateSnapshot;
    private object _linkedSnapshot;

    public IndexedItemCommand(bool remove, int index, RackState state)
    {
        SetName(remove ? Localizer.Translate(StringDecoder.GetString(1409915920), null) : Localizer.Translate(StringDecoder.GetString(1409992953), null));
        _remove = remove;
        _state = state;
        _index = index;
    }

    private void RemoveState(RackDocument doc)
    {
        // The count is taken before removal. A count of 1 means this is the only state with the
        // id, so its bindings are snapshotted. A count of 2 means one partner will remain, and
        // that partner has its ids cleared afterwards.
        int count = doc.CountStatesWithId(_state.GetId());
        if (count == 1)
        {
            _stateSnapshot = doc.CaptureBindingSnapshot(_state.GetId());
        }
        if (_state.GetIdNonLinked() != 0)
        {
            _linkedSnapshot = doc.CaptureBindingSnapshot(_state.GetIdNonLinked());
        }

        doc.GetStateList().RemoveAt(_index);

        if (count == 2)
        {
            var other = doc.GetStateList().FirstOrDefault(x => x.GetId() == _state.GetId());
            doc.ClearStateIds(other);
        }
    }

    private void InsertState(RackDocument doc)
    {
        // If exactly one state already carries this id, that state gets new ids before this one
        // goes back in.
        if (doc.CountStatesWithId(_state.GetId()) == 1)
        {
            var other = doc.GetStateList().FirstOrDefault(x => x.GetId() == _state.GetId());
            doc.AssignNewStateIds(other);
        }

        doc.GetStateList().Insert(_index, _state);

        doc.RestoreBindingSnapshot(_stateSnapshot);
        doc.RestoreBindingSnapshot(_linkedSnapshot);
        // Clearing the fields means each captured snapshot is restored only once.
        _stateSnapshot = null;
        _linkedSnapshot = null;
    }

    public override void Redo(RackDocument doc)
    {
        if (_remove)
            RemoveState(doc);
        else
            InsertState(doc);
    }

    public override void Undo(RackDocument doc)
    {
        if (_remove)
            InsertState(doc);
        else
            RemoveState(doc);
    }
}
