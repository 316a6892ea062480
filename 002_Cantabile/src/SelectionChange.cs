/// <summary>
/// Undoable change to a song's banked program number. The constructor records the current number as
/// the old one. Redo applies the new number and Undo restores the old one, and each then tells the
/// playlist the current song changed.
/// </summary>
internal sealed class SelectionChange : UndoableAction<Playlist>
{
    private SongPerformance _song;
    private int _newNumber;
    private int _oldNumber;

    public SelectionChange(SongPerformance song, int programNumber)
    {
        this.SetName(StringDecoder.GetString(1409916031));
        this._song = song;
        this._newNumber = programNumber;
        this._oldNumber = this._song.GetBankedProgramNumber();
    }

    public override void Redo(Playlist playlist)
    {
        this._song.SetBankedProgramNumber(this._newNumber);
        playlist.OnSongChanged(LoadTarget.Current, this._song);
    }

    public override void Undo(Playlist playlist)
    {
        this._song.SetBankedProgramNumber(this._oldNumber);
        playlist.OnSongChanged(LoadTarget.Current, this._song);
    }
}
