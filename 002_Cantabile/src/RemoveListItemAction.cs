/// <summary>
/// Undo entry for removing a show note: Redo takes the note at the index out of the list, Undo
/// puts it back there.
/// </summary>
internal sealed class RemoveListItemAction : UndoableAction<RackDocument>
{
    INoteList _list;
    int _index;
    ShowNote _note;

    public RemoveListItemAction(INoteList list, int index)
    {
        SetName(Localizer.Translate("Remove", null));
        _list = list;
        _index = index;
        _note = list[index];
    }

    public override void Redo(RackDocument document)
    {
        _list.RemoveAt(_index);
    }

    public override void Undo(RackDocument document)
    {
        _list.Insert(_index, _note);
    }
}
