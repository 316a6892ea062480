/*
 * Undoable insertion of one coloured item into a playlist's song list. Redo inserts at the stored
 * index and Undo removes whatever sits at that index, so both assume the list is in the state it
 * had when the action ran.
 */
using System.Text;
using Topten.GuiKit;

internal sealed class InsertItemAction : UndoableAction<Playlist>
{
    int _index;
    ColoredItem _item;

    public InsertItemAction(int index, ColoredItem item)
    {
        _index = index;
        _item = item;
        SetName(Localizer.Translate(StringDecoder.GetString(1409996505), null));
    }

    public override void Redo(Playlist playlist)
    {
        playlist.GetSongs().Insert(_index, _item);
    }

    public override void Undo(Playlist playlist)
    {
        playlist.GetSongs().RemoveAt(_index);
    }
}
