/// <summary>
/// An undoable reorder of a track collection. Redo moves the entry at index from to index to, and
/// Undo moves it back from to to from; neither uses the document argument.
/// </summary>
sealed class MoveCommand : UndoableAction<RackDocument>
{
    public MoveCommand(TrackCollection tracks, int from, int to)
    {
        this.SetName(Localizer.Translate("Move Column", null));
        this.tracks = tracks;
        this.from = from;
        this.to = to;
    }

    public override void Redo(RackDocument document)
    {
        tracks.GetTracks().Move(from, to);
    }

    public override void Undo(RackDocument document)
    {
        tracks.GetTracks().Move(to, from);
    }

    private TrackCollection tracks;
    private int from;
    private int to;
}
