/// <summary>
/// Undoable insertion of a node into a track collection. Redo inserts the node at the stored index
/// and raises a channel-state change there, and Undo removes whatever sits at that same index.
/// </summary>
sealed class InsertItemCommand : UndoableAction<RackDocument>
{
    private TrackCollection _collection;
    private ConfigurableNode _item;
    private int _index;

    public InsertItemCommand(TrackCollection collection, int index, ConfigurableNode item)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1410044371), null));
        _collection = collection;
        _item = item;
        _index = index;
    }

    public override void Redo(RackDocument document)
    {
        _collection.GetTracks().Insert(_index, _item);
        _collection.RaiseChannelStateChanged(_index, true);
    }

    public override void Undo(RackDocument document)
    {
        _collection.GetTracks().RemoveAt(_index);
    }
}
