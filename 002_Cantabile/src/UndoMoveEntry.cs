/// <summary>
/// Undoable song move within a playlist: Redo moves the song from the source index to the target,
/// and Undo moves it back by swapping the two indices.
/// </summary>
internal sealed class UndoMoveEntry : UndoableAction<Playlist>
{
    int m_from;
    int m_to;

    public UndoMoveEntry(int from, int to)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1409923884), null));
        m_from = from;
        m_to = to;
    }

    public override void Redo(Playlist playlist)
    {
        playlist.GetSongs().Move(m_from, m_to);
    }

    public override void Undo(Playlist playlist)
    {
        playlist.GetSongs().Move(m_to, m_from);
    }
}
