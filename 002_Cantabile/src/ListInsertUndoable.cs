/// <summary>
/// Records a removal at a fixed song index: Redo removes the entry at _index and Undo reinserts the
/// stored item there, so the list must be unchanged in between.
/// </summary>
internal sealed class ListInsertUndoable : UndoableAction<Playlist>
{
    int _index;
    ColoredItem _item;

    public ListInsertUndoable(int index, ColoredItem toremove)
    {
        _index = index;
        _item = toremove;

        SetName(Localizer.Translate("Cleanup Association", null));
    }

    public override void Redo(Playlist project)
    {
        project.GetSongs().RemoveAt(_index);
    }

    public override void Undo(Playlist project)
    {
        project.GetSongs().Insert(_index, _item);
    }
}
