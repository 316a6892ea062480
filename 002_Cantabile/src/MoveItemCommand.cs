/// <summary>
/// Moves an item within a list
/// </summary>
sealed class MoveItemCommand : UndoableAction<RackDocument>
{
    /// <summary>
    /// Undo and Redo don't use their document argument, because the list and both indices are
    /// captured here.
    /// </summary>
    public MoveItemCommand(INoteList list, int nIndexOld, int nIndexNew)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1409923834), null));
        List = list;
        OldIndex = nIndexOld;
        NewIndex = nIndexNew;
    }

    public override void Redo(RackDocument s)
    {
        List.Move(OldIndex, NewIndex);
    }

    public override void Undo(RackDocument s)
    {
        // The indices are swapped, so an item moved from 2 to 5 by Redo moves back from 5 to 2.
        List.Move(NewIndex, OldIndex);
    }

    INoteList List;
    int OldIndex;
    int NewIndex;
}
